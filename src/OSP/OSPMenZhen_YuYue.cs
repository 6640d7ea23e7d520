/*
 * Takes a number for an existing outpatient appointment. The request is checked first, then the
 * patient and the appointment are checked against hospital views, and finally the visit is
 * registered through a stored procedure inside a transaction. YuYueQH reads, in order, the patient
 * by card number, the appointment by QuHaoMM, the weekly schedule and, once the appointment time
 * has come, the day's schedule. It returns a distinct negative code at the first check that fails.
 * Once the request is parsed, every failure path sends the same '#'-joined order record to
 * ToolMethod.TuiFEi before packing the error. On success the procedure's output gives the
 * registration id, which tags the account rows and builds the fee list returned as JSON.
 */
namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    using Brivivia.CSPAdapter.BizHandler;
    using Brivivia.CSPAdapter.Common;
    using Brivivia.CSPAdapter.ORM;
    using MediMCP.Entity.General;
    using SWSoft.Framework;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Linq;

    public partial class OSPMenZhen : OSPBase
    {
        public virtual OSPResult YuYueQH(string inData)
        {
            // Parsing happens outside every try block, so an exception from ToEntity goes straight
            // to the caller instead of being packed as an error code.
            I_TranYuYueQH_Req req = inData.ToEntity<I_TranYuYueQH_Req>();
            try
            {
                //入参验证
                ToolMethod.VerifyNullValue("JiuZhenKH", req.JiuZhenKH);
                // Any exception from these checks is caught below and reported as -1001, with the
                // check's message as the text.
                ToolMethod.VerifyNullValue("QuHaoMM", req.QuHaoMM);
            }
            catch (Exception ex)
            {
                // The record is the current time as yyyyMMddHHmmss, the merchant order number, the
                // order number, a literal 1, the amount and the source, joined with '#'. Every
                // later failure branch sends this same string before returning.
                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                return ToolMethod.PackResult(-1001, null, ex.Message);
            }
            string chuLiJiuZhenKH = string.Empty;
            if (!string.IsNullOrEmpty(req.JiuZhenKH))
            {
                // The card number is converted with mode "0". If the conversion yields nothing,
                // the raw card number is used as it was given.
                chuLiJiuZhenKH = ChangeJiuZhenKH(req.JiuZhenKH, "0");
                if (string.IsNullOrEmpty(chuLiJiuZhenKH))
                {
                    chuLiJiuZhenKH = req.JiuZhenKH;
                }
            }
            try
            {
                string sql = " SELECT * FROM V_BINGRENXX_MCP  A    where A.JIUZHENKH=:PARM_JIUZHENKH ";
                List<System.Data.Common.DbParameter> parms = new List<System.Data.Common.DbParameter>();
                // The patient lookup is parameterized on the converted card number, not on the raw
                // request value.
                parms.Add(DbAccess.CreateParameter(":PARM_JIUZHENKH", System.Data.DbType.AnsiString, chuLiJiuZhenKH, System.Data.ParameterDirection.Input));


                IList<Db_BingRenXX> brxx = DbAccess.ExecuteList<Db_BingRenXX>(sql, parms.ToArray());
                // An empty result means the card is unknown (-3002). Otherwise only the first row
                // is used from here on.
                if (brxx.Count == 0)
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    return ToolMethod.PackResult(-3002, null, "取号操作：根据传入的就诊卡号未找到相关病人信息");
                }
                // The name check is an exact, case-sensitive string comparison, so any difference
                // in spacing or characters fails it with -2002.
                if (brxx.FirstOrDefault().XINGMING != req.BingRenXM)
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    return ToolMethod.PackResult(-2002, null, "取号操作：根据传入的病人姓名与医院病人姓名不一致");
                }

                parms.Clear();
                // The appointment is looked up with QuHaoMM as YUYUEHAO. Single quotes are
                // doubled, and a null value becomes an empty string.
                sql = "SELECT * FROM V_BINGRENMZGHYYXX_MCP WHERE YUYUEHAO ='" + (req.QuHaoMM ?? string.Empty).Replace("'", "''") + "' ";

                LogUnitOSP.Info("取号操作：取挂号预约信息" + sql);

                IList<Db_BingRenGHYYXX> ghyyxx = ModelConvertHelper<Db_BingRenGHYYXX>.ConvertToModel(sql);
                if (ghyyxx.Count == 0)
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    return ToolMethod.PackResult(-3001, null, "取号操作：未找到需要取号的预约信息");
                }
                // The appointment's name must also match the request name exactly, which ties the
                // appointment to the same patient as the card.
                if (ghyyxx.FirstOrDefault().XINGMING != req.BingRenXM)
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    return ToolMethod.PackResult(-2002, null, "取号操作：预约姓名与就诊卡号登记姓名不符");
                }
                // Per the returned messages, status "1" means the number was already taken and
                // "-1" means the appointment was cancelled. Any other status continues.
                if (ghyyxx.FirstOrDefault().ZHUANGTAI == "1")
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    return ToolMethod.PackResult(-2007, null, "取号操作：需要取号的预约信息已被取号");
                }
                if (ghyyxx.FirstOrDefault().ZHUANGTAI == "-1")
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    return ToolMethod.PackResult(-2008, null, "取号操作：需要取号预约的信息已被取消");
                }
                // The config value is a '#'-separated list. The deadline checks below apply only
                // when the string form of resChanel appears in it.
                List<string> resControl = ToolMethod.ConfigValue("ResControlType").Split('#').ToList();

                // Only the time of day of the config value is used. It is added to the appointment
                // date. Example: an appointment of category "1" on a given day with the default
                // "08:00" is rejected with -2010 from 08:00 on that day onward.
                if (resControl.Contains(resChanel.ToString()) && ghyyxx.FirstOrDefault().YUYUELB == "1"
                    && DateTime.Now > Convert.ToDateTime(ghyyxx.FirstOrDefault().YUYUERQ1).Date.Add(Convert.ToDateTime(ToolMethod.ConfigValue("ResAMDeadline", "08:00")).TimeOfDay))
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    return ToolMethod.PackResult(-2010, null, string.Format("取号操作：该预约信息在就诊日上午{0}已截止取号", ToolMethod.ConfigValue("ResAMDeadline", "08:00")));
                }
                // Same rule for appointments of category "2", with the afternoon deadline (default
                // "14:00") and code -2011.
                if (resControl.Contains(resChanel.ToString()) && ghyyxx.FirstOrDefault().YUYUELB == "2"
                    && DateTime.Now > Convert.ToDateTime(ghyyxx.FirstOrDefault().YUYUERQ1).Date.Add(Convert.ToDateTime(ToolMethod.ConfigValue("ResPMDeadline", "14:00")).TimeOfDay))
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    return ToolMethod.PackResult(-2011, null, string.Format("取号操作：该预约信息在就诊日下午{0}已截止取号", ToolMethod.ConfigValue("ResPMDeadline", "14:00")));
                }
                LogUnitOSP.Info("取号操作：取一周排班记录");
                // The weekly schedule row is found by the appointment's PAIBANXH, with single
                // quotes doubled. If none is found, the result is -3005.
                IList<Db_YiYuanYZPBXX> yyyzpbxx = ModelConvertHelper<Db_YiYuanYZPBXX>.ConvertToModel("SELECT * FROM V_YIYUANYZPBXX_MCP WHERE YIZHOUPBID='"+ Convert.ToString(ghyyxx.FirstOrDefault().PAIBANXH).Replace("'", "''") + "'");
                if (yyyzpbxx.Count == 0)
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    return ToolMethod.PackResult(-3005, null, "取号操作：根据一周Id未找到一周排班数据");
                }

                // The day-schedule, suspension and age checks run only when the appointment time
                // is not later than now. Appointments still in the future skip straight to
                // registration.
                if (!(ghyyxx.FirstOrDefault().YUYUERQ1 > DateTime.Now))
                {
                    // JiuZhenRQ must have a value here. If it is null, Value throws and the outer
                    // catch returns -1001.
                    DateTime startTime = req.JiuZhenRQ.Value.Date;
                    // The midnight date is formatted and its "00:00:00" is replaced with
                    // "23:59:59". A visit date at 15:30 gives a range from 00:00:00 to 23:59:59 of
                    // that same day.
                    DateTime endTime = Convert.ToDateTime(startTime.ToString("yyyy-MM-dd HH:mm:ss").Replace("00:00:00", "23:59:59"));
                    sql = " SELECT * FROM V_YIYUANDTPBXX_MCP  WHERE YIZHOUPBID=:PARM_YIZHOUPBID AND TO_DATE(DANGTIANPBRQ,'yyyy-mm-dd hh24:mi:ss') BETWEEN TO_DATE(:PARM_STARTDATE,'yyyy-mm-dd hh24:mi:ss') AND TO_DATE(:PARM_ENDDATE,'yyyy-mm-dd hh24:mi:ss')";
                    parms.Clear();
                    parms.Add(DbAccess.CreateParameter(":PARM_YIZHOUPBID", System.Data.DbType.AnsiString, ghyyxx.FirstOrDefault().PAIBANXH, System.Data.ParameterDirection.Input));
                    parms.Add(DbAccess.CreateParameter(":PARM_STARTDATE", System.Data.DbType.AnsiString, startTime, System.Data.ParameterDirection.Input));
                    parms.Add(DbAccess.CreateParameter(":PARM_ENDDATE", System.Data.DbType.AnsiString, endTime, System.Data.ParameterDirection.Input));

                    LogUnitOSP.Info("取号操作：取当天排班记录" + sql + " 入参：" + ghyyxx.FirstOrDefault().PAIBANXH + "、" + startTime.ToString() + "、" + endTime.ToString());

                    IList<Db_YiYuanDTPBXX> dtpbxx = DbAccess.ExecuteList<Db_YiYuanDTPBXX>(sql, parms.ToArray());
                    if (dtpbxx.Count == 0)
                    {
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                        return ToolMethod.PackResult(-3005, null, "取号操作：根据当天Id未找到当天排班数据");
                    }
                    // A day-schedule field equal to -1 marks that session as suspended. GuaHaoBC
                    // "1" checks the morning field and "2" checks the afternoon field.
                    if (req.GuaHaoBC == "1" && dtpbxx.FirstOrDefault().DANGTIANSWXH == -1)
                    {
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                        return ToolMethod.PackResult(-2022, null, "取号操作：该日期上午已停诊");
                    }
                    if (req.GuaHaoBC == "2" && dtpbxx.FirstOrDefault().DANGTIANXWXH == -1)
                    {
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                        return ToolMethod.PackResult(-2022, null, "取号操作：该日期下午已停诊");
                    }
                    // GetAge returns text. Only the number before "岁" is used, so "35岁" gives 35.
                    // Text without "岁" gives 0, which counts as a child.
                    string age = BasicMethod.GetAge(brxx.FirstOrDefault().CHUSHENRQ);
                    int keshiTeSuPB = Convert.ToInt32(dtpbxx.FirstOrDefault().KEISHITSPB);
                    int ageYears = age.Contains("岁") ? Convert.ToInt32(age.Substring(0, age.IndexOf("岁"))) : 0;
                    // With the default ChildAge of 14, ages 0 to 14 inclusive are children. A
                    // child is refused when KEISHITSPB is 0, and an adult is refused when it is 1.
                    // Any other value admits both.
                    if (ageYears <= Convert.ToInt32(ToolMethod.ConfigValue("ChildAge", "14")))
                    {
                        if (keshiTeSuPB == 0)
                        {
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                            return ToolMethod.PackResult(-2023, null, "取号操作：当前科室非儿童可取号科室");
                        }
                    }
                    else
                    {
                        if (keshiTeSuPB == 1)
                        {
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                            return ToolMethod.PackResult(-2023, null, "取号操作：当前科室非成人可取号科室");
                        }
                    }

                }

                using (AdapterContext_HisDb db = new AdapterContext_HisDb())
                {
                    // The registration procedure, the account update and the fee query below all
                    // run inside this transaction. It is committed only when the update changes at
                    // least one row.
                    var dbTran = db.Database.BeginTransaction();
                    try
                    {
                        parms.Clear();
                        parms.Add(db.CreateParameter(db, "@PRM_YUANQUID", System.Data.DbType.AnsiString, "1", System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_YINGYONGID", System.Data.DbType.AnsiString, "2301", System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_BINGRENID", System.Data.DbType.AnsiString, brxx.FirstOrDefault().BINGRENID, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_FEIYONGLB", System.Data.DbType.AnsiString, brxx.FirstOrDefault().FEIYONGLB, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_FEIYONGXZ", System.Data.DbType.AnsiString, brxx.FirstOrDefault().FEIYONGXZ, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_SHOUFEIREN", System.Data.DbType.AnsiString, CAOZUOYDM, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_ZHIFUFSID", System.Data.DbType.AnsiString,req.MenZhenJYLS.LaiYuan == 1? WEIXINJYLX: ZHIFUBAOJYLX, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_JINE", System.Data.DbType.Decimal, req.MenZhenJYLS.JinE, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_GONGZUOZID", System.Data.DbType.AnsiString, "13", System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_PAIBANID", System.Data.DbType.AnsiString, ghyyxx.FirstOrDefault().PAIBANXH, System.Data.ParameterDirection.Input));
                        // GuaHaoBC "1" is sent as 0. Any other value, including null, is sent as
                        // 1.
                        parms.Add(db.CreateParameter(db, "@PRM_SHANGXIAWBZ", System.Data.DbType.Int32, req.GuaHaoBC == "1" ? 0 : 1, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_YUYUEID", System.Data.DbType.AnsiString, ghyyxx.FirstOrDefault().YUYUEXH, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_YUYUELX", System.Data.DbType.AnsiString, ghyyxx.FirstOrDefault().YUYUELB, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_GUAHAOXH", System.Data.DbType.AnsiString, ghyyxx.FirstOrDefault().GUAHAOXH, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_JIAOYILIUSHUIHAO", System.Data.DbType.AnsiString, "", System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PRM_APPCODE", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Output));
                        // Both output parameters are read back after the call. The buffer starts
                        // as 200 spaces, and the code starts at -1 until the procedure sets it.
                        parms.Add(db.CreateParameter(db, "@PRM_DATABUFFER", System.Data.DbType.AnsiString, string.Empty.PadRight(200), System.Data.ParameterDirection.Output));

                        LogUtils.Debug("PRM_YUANQUID:" + 1 + ";PRM_YINGYONGID:2301;PRM_BINGRENID:" + brxx.FirstOrDefault().BINGRENID + ";PRM_FEIYONGLB:" + brxx.FirstOrDefault().FEIYONGLB + ";PRM_FEIYONGXZ:" + brxx.FirstOrDefault().FEIYONGXZ + ";PRM_SHOUFEIREN:" + CAOZUOYDM + ";PRM_ZHIFUFSID:" + (req.MenZhenJYLS.LaiYuan == 1 ? WEIXINJYLX : ZHIFUBAOJYLX) + ";PRM_JINE:" + req.MenZhenJYLS.JinE + ";PRM_GONGZUOZID:13;PRM_PAIBANID:" + ghyyxx.FirstOrDefault().PAIBANXH + ";PRM_SHANGXIAWBZ:" + (req.GuaHaoBC == "1" ? 0 : 1) + ";PRM_YUYUEID:" + ghyyxx.FirstOrDefault().YUYUEXH + ";PRM_YUYUELX:" + ghyyxx.FirstOrDefault().YUYUELB + ";PRM_GUAHAOXH:" + ghyyxx.FirstOrDefault().GUAHAOXH);

                        var cmd = db.ExeProcedure(db, "PKG_GY_WEBJK.PRC_MZ_WEBGH", parms.ToArray());

                        // The string value of the code must be exactly "1". If it isn't, the
                        // transaction is rolled back and the procedure's buffer text becomes the
                        // -4004 message.
                        if (parms.Where(e => e.ParameterName == "@PRM_APPCODE").ToList()[0].Value.ToString() != "1")
                        {
                            dbTran.Rollback();
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                            return ToolMethod.PackResult(-4004, null, parms.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value.ToString());
                        }


                        // The buffer is split on '|'. Field 0 is the registration number, fields 1
                        // and 2 are the waiting place and time, and field 8 is the registration
                        // id. A buffer with fewer than nine fields throws and is caught as -4004
                        // with a rollback.
                        string[] values = parms.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value.ToString().Split('|');
                        string GUAHAOID = values[8];

                        parms.Clear();
                        parms.Add(db.CreateParameter(db, "@PARM_ZFB_SHDH", System.Data.DbType.AnsiString, req.MenZhenJYLS.ShangHuDDH, System.Data.ParameterDirection.Input));
                        parms.Add(db.CreateParameter(db, "@PARM_DDH", System.Data.DbType.AnsiString, req.MenZhenJYLS.DingDanHao, System.Data.ParameterDirection.Input));
                        // The registration id is written into the IN list. The returned row count
                        // decides below between commit and rollback.
                        int updatedRows = db.ExecuteSql(db, string.Format("UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH  WHERE SHOUFEIID IN (select shoufeiid from mz_guahao1 b where b.guahaoid in ({0}) )", GUAHAOID), parms.ToArray());


                        I_TranYuYueQH_Rep rep = new I_TranYuYueQH_Rep();
                        rep.GuaHaoID = GUAHAOID;
                        rep.GuaHaoXH = values[0];
                        rep.HouZhenDD = values[1];
                        rep.HouZhenSJ = values[2];

                        parms.Clear();
                        parms.Add(DbAccess.CreateParameter(":PARM_GUAHAOID", System.Data.DbType.AnsiString, GUAHAOID, System.Data.ParameterDirection.Input));
                        sql = " SELECT * FROM V_GUAHAO2_MCP WHERE GUAHAOID=:PARM_GUAHAOID ";

                        // The fee rows for the new registration are read through the same context
                        // while the transaction is still open.
                        IList<DB_GUAHAO2> JiFeiXXList = db.Database.SqlQuery<DB_GUAHAO2>(sql, parms.ToArray()).ToList();

                        List<I_MenZhenYJ> yjList = null;
                        // Each fee row becomes one charge line with quantity 1 and an amount equal
                        // to its unit price. Each line carries the raw card number from the
                        // request and a record id of "-1".
                        if (JiFeiXXList != null)
                            yjList = JiFeiXXList.Select(s => new I_MenZhenYJ
                            {
                                 GuaHaoID = GUAHAOID,
                                JiuZhenKH=req.JiuZhenKH,
                                JiuZhenJLID = "-1",
                                DanJia = s.XIANGMUDJ,
                                JinE = s.XIANGMUDJ,
                                ShuLiang = 1,
                                QiangZhiZFBZ = "0",
                                ZhenLiaoGLDM = s.XIANGMUGLDM,
                                ZhenLiaoGLMC = s.XIANGMUGLMC,
                                ZhenLiaoDM = s.XIANGMUDM,
                                ZhenLiaoMC = s.XIANGMUMC,
                                ZiFuBL = 1,
                                ZiFeiJE = 0,
                                ZiFuJE = 0,
                                ZiLiJE = 0,
                            }).ToList();
                        rep.MenZhenYJList = yjList;
                        // If the update matched no rows, the registration is rolled back and the
                        // call fails with -4004, even though the procedure reported success.
                        if (updatedRows > 0)
                        {
                            dbTran.Commit();
                        }
                        else
                        {
                            dbTran.Rollback();
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                            return ToolMethod.PackResult(-4004, null, "更新支付宝商户订单号出错!");
                        }

                        // Success is code 1, with the reply serialized as the data and no message.
                        return ToolMethod.PackResult(1, rep.ToJson(), null);
                    }
                    catch(Exception ex)
                    {
                        // Any exception after the transaction starts, including field-index and
                        // conversion errors, rolls back and returns -4004 with the exception text.
                        dbTran.Rollback();
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                        return ToolMethod.PackResult(-4004, null, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the lookups and checks before the transaction end here as -1001.
                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                return ToolMethod.PackResult(-1001, null, ex.Message);
            }
        }
        
    }
}
