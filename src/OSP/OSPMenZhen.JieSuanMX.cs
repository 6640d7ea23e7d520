/*
 * Prices the outstanding outpatient charges of one visit and returns them as a JSON result.
 * JieSuanMX checks the card and visit ids and maps the card number. It then loads the patient and
 * rejects fee categories that are not configured. Next it reads unbilled medical-technical rows
 * and prescription rows, optionally narrowed to a comma list of PKIDs, and groups them by
 * accounting code. Finally it rounds and totals the amounts. MenZhenYuJieSuan runs YuJieSuanMX and
 * passes on only the charge amount, or passes any negative error result through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.ORM;
using MediMCP.Entity.General.Entity;
using MediMCP.Entity.General;
using Brivivia.CSPAdapter.Entity.Entity;

namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    public partial class OSPMenZhen : OSPBase
    {
        /// <summary>
        /// Returns code 1 with an I_TranJieSuan_Rep as JSON, or a negative code with a message.
        /// When inType is 0, ChuFangID limits both the medical-technical and the prescription
        /// queries; any other inType limits only the medical-technical query.
        /// </summary>
        public virtual OSPResult JieSuanMX(string inData, int inType = 0)
        {
            LogUnitOSP.Info("结算前费用验证入参：" + inData);


            I_TranYuJieSuan_Req_Ex input_Req = inData.ToEntity<I_TranYuJieSuan_Req_Ex>();
            I_TranJieSuan_Rep Rep = new I_TranJieSuan_Rep();

            //1.0 验证入参
            try
            {
                //验证门诊卡号、就诊号是否为空
                ToolMethod.VerifyNullValue("JiuZhenKH", input_Req.JiuZhenKH);
                ToolMethod.VerifyNullValue("JiuZhenJLID", input_Req.JiuZhenJLID);
            }
            catch (Exception ex)
            {
                // Any exception from either check turns into error -1001, carrying the exception
                // message.
                return ToolMethod.PackResult(-1001, null, ex.Message);
            }


            //2.0 取出所有状态正常的医技和处方
            LogUtils.Info("结算前获取明细");
            string mcpWJZKH = string.Empty;
            if (!string.IsNullOrEmpty(input_Req.JiuZhenKH))
            {
                // If the mapping returns an empty value, the card number from the request is used
                // as given. If the request card is empty, mcpWJZKH stays empty and the patient
                // lookup below runs with an empty parameter.
                mcpWJZKH = ChangeJiuZhenKH(input_Req.JiuZhenKH, "0");
                if (string.IsNullOrEmpty(mcpWJZKH))
                {
                    mcpWJZKH = input_Req.JiuZhenKH; //没有查询到卡号，保持入参的卡号
                }
            }

            using (AdapterContext_HisDb dbContext = new AdapterContext_HisDb())
            {
                DateTime deliverTime = System.DateTime.Now;
                List<DbParameter> parms = new List<DbParameter>();
                string sql = "SELECT * FROM V_BINGRENXX_MCP A WHERE A.JIUZHENKH=:PARM_JIUZHENKH ";
                parms.Add(dbContext.CreateParameter(dbContext, ":PARM_JIUZHENKH", System.Data.DbType.AnsiString, mcpWJZKH, System.Data.ParameterDirection.Input));
                // Only the first matching row is used. With no row the method stops with -3002
                // before any detail is read.
                Db_BingRenXX patientInfo = DbAccess.ExecuteList<Db_BingRenXX>(sql, parms.ToArray()).FirstOrDefault();
                if (patientInfo == null)
                {
                    return ToolMethod.PackResult(-3002, null, "门诊预结算操作：根据传入的就诊卡号未找到相关病人信息");
                }
                else
                {
                    // The '#' around the category makes the match exact: with the default "#01#",
                    // category "01" is accepted, but "1" becomes "#1#" and is rejected with -2002.
                    if (!ToolMethod.ConfigValue("McpSupportPatientCategorys", "#01#").Contains("#" + patientInfo.FEIYONGLB + "#"))
                    {
                        return ToolMethod.PackResult(-2002, null, string.Format("门诊结算操作：暂不支持[{0}]此类病人的结算", patientInfo.FEIYONGLBMC));
                    }
                }

                int i_mcpBefore = 0;
                int i_mcpAfter = 0;

                DateTime m_datetime = deliverTime;
                // Both offsets are 0, so m_dtBegin and m_dtEnd both equal the date part of
                // deliverTime.
                DateTime m_dtBegin = m_datetime.AddDays(-i_mcpBefore).Date;
                DateTime m_dtEnd = m_datetime.AddDays(-i_mcpAfter).Date;

                //取医技明细

                decimal iZiDongJine = 0;
                // {0} is filled by string.Format below. The text has no other braces, so Format
                // only replaces this placeholder.
                sql = @"SELECT * 
                        FROM V_BINGRENMZYJXX_MCP A 
                        WHERE shoufeibz = 0 and xiugaibz = 0 
                            AND JIUZHENKH=:PARM_JIUZHENKH 
                            AND (SHOUFEIID IS NULL or SHOUFEIID='0') 
                            AND JIUZHENXH=:PARM_JIUZHENXH  
                            AND {0} and a.yijiid = a.yuanyijid";

                parms.Clear();
                parms.Add(dbContext.CreateParameter(dbContext, ":PARM_JIUZHENKH", System.Data.DbType.AnsiString, mcpWJZKH, System.Data.ParameterDirection.Input));
                parms.Add(dbContext.CreateParameter(dbContext, ":PARM_JIUZHENXH", System.Data.DbType.AnsiString, input_Req.JiuZhenJLID, System.Data.ParameterDirection.Input));

                string str_idlist = string.Empty;
                string[] part_pk = new string[0];
                // The rejection needs all three conditions: inType 0, a blank ChuFangID and config
                // CFIDPD equal to "1". Otherwise an empty ChuFangID means no PKID filter.
                if (inType == 0 && string.IsNullOrWhiteSpace(input_Req.ChuFangID) && ToolMethod.ConfigValue("CFIDPD", "0") == "1")
                {
                    return ToolMethod.PackResult(-2002, null, "门诊结算操作：结算操作中费用主键为空，无法结算！");
                }
                else
                {
                    //分单结算
                    if (!string.IsNullOrWhiteSpace(input_Req.ChuFangID))
                    {
                        // Each id gets its own bind name. For "A,,B", part_pk is ["A","B"],
                        // str_idlist is ":PARM_PKID0,:PARM_PKID1", and two parameters are added.
                        part_pk = input_Req.ChuFangID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        if (part_pk.Length == 0)
                        {
                            // A ChuFangID made only of commas splits into nothing. One empty id
                            // keeps the IN list from being empty, so the SQL stays valid.
                            part_pk = new string[] { string.Empty };
                        }
                        str_idlist = string.Join(",", part_pk.Select((p, idx) => ":PARM_PKID" + idx));
                        for (int idx = 0; idx < part_pk.Length; idx++)
                        {
                            parms.Add(dbContext.CreateParameter(dbContext, ":PARM_PKID" + idx, System.Data.DbType.AnsiString, part_pk[idx], System.Data.ParameterDirection.Input));
                        }
                        sql = string.Format(sql, " PKID IN (" + str_idlist + ")");
                    }
                    else
                    {
                        // Without ids the placeholder becomes a condition that is always true, so
                        // every qualifying row of the visit is read.
                        sql = string.Format(sql, " 1 = 1 ");
                    }
                    
                }

                List<Db_BingRenMZYJXX> dt_MedicalDetails = DbAccess.ExecuteList<Db_BingRenMZYJXX>(sql, parms.ToArray()).ToList();
                Brivivia.CSPAdapter.ORM.LogUtils.Info("取结算医技明细：sql = [" + sql + "]执行Sql条件：\r\n" + input_Req.JiuZhenKH + "#" + input_Req.JiuZhenJLID + " 取出数量：" + dt_MedicalDetails.Count.ToString());


                if (dt_MedicalDetails.Count > 0)
                {
                    Rep.MenZhenYJList = BasicMethod.DbToI_Details_Medicals(Rep.MenZhenYJList, dt_MedicalDetails);

                    // Only rows flagged ZiDongZJ == 1 are summed. GetValueOrDefault turns a null
                    // JinE total into 0.
                    if (Rep.MenZhenYJList.Where(w => w.ZiDongZJ == 1).Count() > 0)
                    {
                        iZiDongJine = Rep.MenZhenYJList.Where(w => w.ZiDongZJ == 1).Sum(s => s.JinE).GetValueOrDefault();
                    }
                    Brivivia.CSPAdapter.ORM.LogUtils.Info("自增费用计算金额：" + iZiDongJine.ToString());
                }

                //取处方明细

                sql = @"SELECT * FROM V_BINGRENMZCFXX_MCP A WHERE shoufeibz = 0 and xiugaibz = 0 AND JIUZHENKH=:PARM_JIUZHENKH 
                        AND (SHOUFEIID IS NULL or SHOUFEIID='0') AND JIUZHENXH=:PARM_JIUZHENXH AND {0} AND FAYAOPB >= 0 and  a.chufangid = a.yuanchufangid ";
                parms.Clear();
                parms.Add(dbContext.CreateParameter(dbContext, ":PARM_JIUZHENKH", System.Data.DbType.AnsiString, mcpWJZKH, System.Data.ParameterDirection.Input));
                parms.Add(dbContext.CreateParameter(dbContext, ":PARM_JIUZHENXH", System.Data.DbType.AnsiString, input_Req.JiuZhenJLID, System.Data.ParameterDirection.Input));

                // parms was cleared, so the PKID parameters must be added again under the same
                // names that str_idlist already uses.
                if (inType == 0 && !string.IsNullOrWhiteSpace(str_idlist))
                {
                    for (int idx = 0; idx < part_pk.Length; idx++)
                    {
                        parms.Add(dbContext.CreateParameter(dbContext, ":PARM_PKID" + idx, System.Data.DbType.AnsiString, part_pk[idx], System.Data.ParameterDirection.Input));
                    }
                    sql = string.Format(sql, " PKID IN (" + str_idlist + ")");
                }
                else
                {
                    sql = string.Format(sql, " 1 = 1 ");
                }

                List<Db_BingRenMZCFXX> dt_drugsDetails = DbAccess.ExecuteList<Db_BingRenMZCFXX>(sql, parms.ToArray()).ToList();
                Brivivia.CSPAdapter.ORM.LogUtils.Info("取结算处方明细：sql = [" + sql + "]执行Sql条件：\r\n" + input_Req.JiuZhenKH + "#" + input_Req.JiuZhenJLID + " 取出数量：" + dt_drugsDetails.Count.ToString());

                if (dt_drugsDetails.Count > 0)
                {
                    Rep.MenZhenCFList = BasicMethod.DbToI_Details_Drugs(Rep.MenZhenCFList, dt_drugsDetails);
                }

                if (Rep.MenZhenSFMXList != null && Rep.MenZhenSFMXList.Count > 0)
                {
                    return ToolMethod.PackResult(-1011, null, "门诊预结算操作：传入非空的MenZhenSFMXList，拒绝交易请求");
                }

                if (Rep.MenZhenYJList != null && Rep.MenZhenYJList.Count > 0)
                {
                    // Rows with the same code and name pair merge into one line: two rows of code
                    // A at 10 and 5.5 give one line of 15.5.
                    var yiJiGroups = //按核算大类分组（替代汇总，执行还有效率）
                    (from p in Rep.MenZhenYJList
                     group p by new { p.ZhenLiaoGLDM, p.ZhenLiaoGLMC } into r
                     select new { clinicLargeProCode = r.Key.ZhenLiaoGLDM, clinicLargeProName = r.Key.ZhenLiaoGLMC, clinicAmount = r.Sum(x => x.JinE) });

                    Brivivia.CSPAdapter.ORM.LogUtils.Info("汇总出核算项目金额：flag6");

                    Rep.MenZhenSFMXList = yiJiGroups.Select(s => new I_MenZhenSFMX
                    {
                        JiuZhenKH = patientInfo.JIUZHENKH, //采用his自己的就诊卡号，确保显示的是wjzkh
                        JiuZhenJLID = Rep.MenZhenYJList.FirstOrDefault().JiuZhenJLID,
                        BingRenXM = patientInfo.XINGMING,
                        HeSuanDM = s.clinicLargeProCode,
                        HeSuanMC = s.clinicLargeProName,
                        JieSuanJE = s.clinicAmount
                    }).ToList();
                }

                if (Rep.MenZhenCFList != null && Rep.MenZhenCFList.Count > 0)
                {
                    var chuFangGroups = //按核算大类分组(替代汇总，执行还有效率)
                               (from p in Rep.MenZhenCFList
                                group p by new { p.YaoPinGLDM, p.YaoPinGLMC } into r
                                select new { drugsLargeProCode = r.Key.YaoPinGLDM, drugsLargeProName = r.Key.YaoPinGLMC, drugsAmount = r.Sum(x => x.JinE) });

                    // The ?? keeps the prescription lines when there were no medical-technical
                    // items, so the list was never built above.
                    Rep.MenZhenSFMXList = (Rep.MenZhenSFMXList ?? new List<I_MenZhenSFMX>()).Concat(chuFangGroups.Select(s => new I_MenZhenSFMX
                    {
                        JiuZhenKH = patientInfo.JIUZHENKH, //采用his自己的就诊卡号，确保显示的是wjzkh
                        JiuZhenJLID = Rep.MenZhenCFList.FirstOrDefault().JiuZhenJLID,
                        BingRenXM = patientInfo.XINGMING,
                        HeSuanDM = s.drugsLargeProCode,
                        HeSuanMC = s.drugsLargeProName,
                        JieSuanJE = s.drugsAmount
                    })).ToList();
                }

                //3.0 合计明细金额
                string sqlPart = @"select to_char(canshuzhi) as clum5 from gy_canshu where canshuid='门诊收费_门诊收费实收金额精度' and yingyongid='23' ";//门诊实收四舍五入
                List<DbParameter> part = new List<DbParameter>();
                // Reads the precision parameter with no bind parameters; its first row decides the
                // rounding further down.
                var pubParameter = DbAccess.ExecuteList<DB_PUBLIC>(sqlPart, part.ToArray());
                decimal YiJiJE = 0;
                // Each row is rounded to 2 places, halves away from zero, before summing: 1.005
                // and 2.004 give 1.01 + 2.00 = 3.01.
                YiJiJE = dt_MedicalDetails.Sum(s => Math.Round(s.JINE, 2, MidpointRounding.AwayFromZero));
                LogUtils.Debug(string.Format("病人卡号{0},就诊ID{1}预结算计算出的医技金额是{2}", input_Req.JiuZhenKH, input_Req.JiuZhenJLID, YiJiJE));
                decimal CFJE = dt_drugsDetails.Sum(s => Math.Round(s.JINE, 2, MidpointRounding.AwayFromZero));
                LogUtils.Debug(string.Format("病人卡号{0},就诊ID{1}预结算计算出的处方金额是{2}", input_Req.JiuZhenKH, input_Req.JiuZhenJLID, CFJE));

                // The total is the rounded medical-technical sum, plus the rounded prescription
                // sum, plus iZiDongJine. For example, 30.00 + 12.25 + 1.50 gives 43.75.
                YiJiJE += dt_drugsDetails.Sum(s => Math.Round(s.JINE, 2, MidpointRounding.AwayFromZero));
                LogUtils.Debug(string.Format("病人卡号{0},就诊ID{1}预结算计算出的附加材料费用金额是{2}", input_Req.JiuZhenKH, input_Req.JiuZhenJLID, iZiDongJine));
                //计算自增费用
                YiJiJE += iZiDongJine;
                LogUtils.Debug(string.Format("病人卡号{0},就诊ID{1}预结算经过四舍五入计算出的总金额是{2}", input_Req.JiuZhenKH, input_Req.JiuZhenJLID, YiJiJE));

                // Stays 0 in this method, so YouHuiJE is always 0.
                decimal mMianFeiJE = 0;
                //肯定有总合计

                Rep.FeiYongLBDM = patientInfo.FEIYONGLB;
                Rep.FeiYongLBMC = patientInfo.FEIYONGLBMC;
                Rep.FeiYongXZDM = patientInfo.FEIYONGXZ;
                Rep.FeiYongXZMC = patientInfo.FEIYONGXZMC;
                Rep.BingRenXM = patientInfo.XINGMING;
                Rep.JiuZhenKH = patientInfo.JIUZHENKH;
                // One-place rounding applies only when the parameter row exists and its first
                // value is "1". Otherwise the two-place total is kept for both ShouFeiJE and
                // FeiYongZE.
                if (pubParameter.Any())
                {
                    if (pubParameter.FirstOrDefault().clum5 == "1")
                    {
                        // One digit, halves away from zero, as the quote in YuJieSuanMX: 12.25
                        // becomes 12.3.
                        Rep.ShouFeiJE = Math.Round(YiJiJE, 1, MidpointRounding.AwayFromZero);
                        Rep.FeiYongZE = Math.Round(YiJiJE, 1, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        Rep.ShouFeiJE = YiJiJE;
                        Rep.FeiYongZE = YiJiJE;
                    }
                }
                else
                {
                    Rep.ShouFeiJE = YiJiJE;
                    Rep.FeiYongZE = YiJiJE;
                }

                Rep.YouHuiJE = mMianFeiJE;
                // The charge date is the time taken when the database context opened, not when the
                // result is returned.
                Rep.ShouFeiRQ = deliverTime;
            }

            return ToolMethod.PackResult(1, Rep.ToJson());
        }

        /// <summary>
        /// Returns an I_TranYuJieSuan_Rep JSON that carries only ShouFeiJE from the full result.
        /// </summary>
        public virtual OSPResult MenZhenYuJieSuan(string inData)
        {
            LogUtils.Info("预结算开始");
            OSPResult ospRep = YuJieSuanMX(inData);
            // A negative ErrorCode is passed through unchanged, so callers see the original code
            // and message.
            if (ospRep.ErrorCode < 0)
            {
                return ospRep;
            }
            I_TranJieSuan_Rep realResult = ospRep.OutMsg.ToEntity<I_TranJieSuan_Rep>();
            I_TranYuJieSuan_Rep rep = new I_TranYuJieSuan_Rep();
            rep.ShouFeiJE = realResult.ShouFeiJE;

            return ToolMethod.PackResult(1, rep.ToJson());
        }
    }
}
