/*
 * Handles four outpatient requests: pre-settlement totals, card lookup by ID number, card binding,
 * and patient registration. YuJieSuanMX turns the card number into a patient row and checks the
 * fee category against configuration. It then loads the visit's unpaid exam and prescription rows,
 * optionally narrowed to given keys, and adds up rounded amounts into a response. JiuZhenKaList
 * and BingRenXxBD_DORLENOR query or update patient tables through their own DBAccessor. The
 * binding method and JianDang both register patients through InnerJianDang, passing "2" and "1"
 * respectively.
 */
namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    using Common;
    using Entity.Entity;
    using MediMCP.Entity.General;
    using MediMCP.Entity.General.Entity;
    using Brivivia.CSPAdapter.BizHandler;
    using Brivivia.CSPAdapter.ORM;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;

    public partial class OSPMenZhen : OSPBase
    {
        /// <summary>
        /// Computes the amount due and the detail lines for one visit without recording a payment.
        /// Missing required fields return -1001 and an unknown patient returns -3002. An
        /// unsupported category, or a missing fee key while CFIDPD is "1", returns -2002; otherwise
        /// the result is 1 with the serialized response.
        /// </summary>
        public virtual OSPResult YuJieSuanMX(string inData)
        {
            LogUtils.Info("预结算明细入参：" + inData);
            I_TranYuJieSuan_Req_Ex req = ToolMethod.ToEntity<I_TranYuJieSuan_Req_Ex>(inData);
            I_TranYuJieSuan_Rep rep = new I_TranYuJieSuan_Rep();
            // The detail list is created before any query, so the response serializes an empty
            // list when no rows are found.
            rep.ShouFeiGLJEList = new List<V_ShouFeiGLJE>();
            try
            {
                // VerifyNullValue reports failure by throwing, and the catch turns its message
                // into code -1001; both the card number and the visit id are required.
                ToolMethod.VerifyNullValue("JiuZhenKH", req.JiuZhenKH);
                ToolMethod.VerifyNullValue("JiuZhenJLID", req.JiuZhenJLID);
            }
            catch (Exception exception)
            {
                return ToolMethod.PackResult(-1001, null, exception.Message);
            }
            LogUtils.Info("预结算明细");
            string jiuZhenKH = string.Empty;
            if (!string.IsNullOrEmpty(req.JiuZhenKH))
            {
                // The card number is converted through ChangeJiuZhenKH with "0"; when that yields
                // nothing, the raw input card number is used for every query below.
                jiuZhenKH = ChangeJiuZhenKH(req.JiuZhenKH, "0");
                if (string.IsNullOrEmpty(jiuZhenKH))
                {
                    jiuZhenKH = req.JiuZhenKH;
                }
            }
            using (AdapterContext_HisDb db = new AdapterContext_HisDb())
            {
                List<DbParameter> list = new List<DbParameter>();
                string sql = "SELECT * FROM V_BINGRENXX_MCP  A    WHERE JIUZHENKH=:PARM_JIUZHENKH ";
                list.Add(db.CreateParameter(db, ":PARM_JIUZHENKH", DbType.AnsiString, jiuZhenKH, ParameterDirection.Input));
                // Only the first patient row matching the card number is used.
                Db_BingRenXX bingRenXX = DbAccess.ExecuteList<Db_BingRenXX>(sql, list.ToArray()).FirstOrDefault<Db_BingRenXX>();
                if (bingRenXX == null)
                {
                    return ToolMethod.PackResult(-3002, null, "门诊预结算操作：根据传入的就诊卡号未找到相关病人信息");
                }
                // McpSupportPatientCategorys is a '#'-delimited list that defaults to "#01#".
                // Wrapping the category in '#' prevents partial matches: category "01" becomes
                // "#01#" and matches, while "1" becomes "#1#" and does not.
                if (!ToolMethod.ConfigValue("McpSupportPatientCategorys", "#01#").Contains("#" + bingRenXX.FEIYONGLB + "#"))
                {
                    return ToolMethod.PackResult(-2002, null, $"门诊预结算操作：暂不支持[{bingRenXX.FEIYONGLBMC}]此类病人的结算");
                }
                // Nothing in this method changes this value from zero, yet it is logged as the
                // extra-materials amount and added to the total.
                decimal material = new decimal();
                // {0} is replaced below by either a PKID IN list or an always-true condition. Rows
                // must be uncharged, unmodified, without a SHOUFEIID and for this visit, and only
                // rows whose yijiid equals yuanyijid qualify.
                sql = "SELECT * FROM V_BINGRENMZYJXX_MCP A WHERE shoufeibz = 0 and xiugaibz = 0 AND JIUZHENKH=:PARM_JIUZHENKH AND (SHOUFEIID IS NULL or SHOUFEIID='0') AND JIUZHENXH=:PARM_JIUZHENXH  AND {0} and a.yijiid = a.yuanyijid";
                list.Clear();
                list.Add(db.CreateParameter(db, ":PARM_JIUZHENKH", DbType.AnsiString, jiuZhenKH, ParameterDirection.Input));
                list.Add(db.CreateParameter(db, ":PARM_JIUZHENXH", DbType.AnsiString, req.JiuZhenJLID, ParameterDirection.Input));
                // With CFIDPD set to "1", a fee key list is mandatory and an empty one stops the
                // settlement.
                if (string.IsNullOrWhiteSpace(req.ChuFangID) && ToolMethod.ConfigValue("CFIDPD", "0") == "1")
                {
                    return ToolMethod.PackResult(-2002, null, "门诊预结算操作：结算操作中费用主键为空，无法结算！");
                }
                LogUtils.Info("取结算医技明细1：flag0");
                LogUtils.Info("取结算医技明细：" + ToolMethod.ToJson(list));
                string pkIds = string.Empty;
                string[] pkIdArray = new string[0];
                if (!string.IsNullOrWhiteSpace(req.ChuFangID))
                {
                    // Splitting drops empty entries, so "11,,12" gives two ids. A string made only
                    // of commas leaves nothing, so one empty id is put in its place. That keeps
                    // the IN list holding at least one placeholder and the SQL valid.
                    pkIdArray = req.ChuFangID.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (pkIdArray.Length == 0)
                    {
                        pkIdArray = new string[] { string.Empty };
                    }
                    // Builds one named placeholder per id, e.g. ":PARM_PKID0,:PARM_PKID1", so the
                    // ids are bound as parameters instead of being pasted into the SQL.
                    pkIds = string.Join(",", pkIdArray.Select((id, index) => ":PARM_PKID" + index));
                    sql = string.Format(sql, " PKID IN (" + pkIds + ")");
                    for (int index = 0; index < pkIdArray.Length; index++)
                    {
                        list.Add(db.CreateParameter(db, ":PARM_PKID" + index, DbType.AnsiString, pkIdArray[index], ParameterDirection.Input));
                    }
                }
                else
                {
                    // Without fee keys, every qualifying exam row of the visit is taken.
                    sql = string.Format(sql, " 1 = 1 ");
                }
                LogUnitOSP.Info(string.Concat(new object[] { "取结算医技明细：sql = [", sql, "]，执行Sql条件：PARM_JIUZHENKH=[", jiuZhenKH, "],PARM_JIUZHENXH=[", req.JiuZhenJLID, "]" }));
                List<Db_BingRenMZYJXX> medicalRows = DbAccess.ExecuteList<Db_BingRenMZYJXX>(sql, list.ToArray()).ToList<Db_BingRenMZYJXX>();
                LogUtils.Info("取结算医技明细：flag0.1");
                LogUtils.Info(string.Concat(new object[] { "取结算医技明细：sql = ", sql, "执行Sql条件：\r\n", jiuZhenKH, "#", req.JiuZhenJLID, " 取出数量：", medicalRows.Count.ToString() }));
                List<V_ShouFeiGLJE> listIYU_Medicals = new List<V_ShouFeiGLJE>();
                if (medicalRows != null && medicalRows.Count > 0)
                {
                    // Converts the exam rows into V_ShouFeiGLJE detail items; the returned list
                    // replaces the local one.
                    listIYU_Medicals = BasicMethod.DbToIYU_Details_Medicals(listIYU_Medicals, medicalRows);
                }
                // The prescription query follows the same placeholder scheme, also requiring
                // FAYAOPB >= 0 and chufangid equal to yuanchufangid.
                sql = "SELECT * FROM V_BINGRENMZCFXX_MCP A WHERE shoufeibz = 0 and xiugaibz = 0 AND JIUZHENKH=:PARM_JIUZHENKH AND (SHOUFEIID IS NULL or SHOUFEIID='0') AND JIUZHENXH=:PARM_JIUZHENXH AND {0} AND FAYAOPB >= 0 and  a.chufangid = a.yuanchufangid ";
                list.Clear();
                list.Add(db.CreateParameter(db, ":PARM_JIUZHENKH", DbType.AnsiString, jiuZhenKH, ParameterDirection.Input));
                list.Add(db.CreateParameter(db, ":PARM_JIUZHENXH", DbType.AnsiString, req.JiuZhenJLID, ParameterDirection.Input));
                // Reuses pkIds and pkIdArray from the exam query. After Clear the PKID parameters
                // must be added again under the same names, or the placeholders would be unbound.
                if (!string.IsNullOrWhiteSpace(req.ChuFangID))
                {
                    sql = string.Format(sql, " PKID IN (" + pkIds + ")");
                    for (int index = 0; index < pkIdArray.Length; index++)
                    {
                        list.Add(db.CreateParameter(db, ":PARM_PKID" + index, DbType.AnsiString, pkIdArray[index], ParameterDirection.Input));
                    }
                }
                else
                {
                    sql = string.Format(sql, " 1 = 1 ");
                }
                LogUtils.Info("取结算医技明细：flag3");
                LogUnitOSP.Info(string.Concat(new object[] { "取结算处方明细：sql = [", sql, "]，执行Sql条件：PARM_JIUZHENKH=[", jiuZhenKH, "],PARM_JIUZHENXH=[", req.JiuZhenJLID, "]" }));
                List<Db_BingRenMZCFXX> drugRows = DbAccess.ExecuteList<Db_BingRenMZCFXX>(sql, list.ToArray()).ToList<Db_BingRenMZCFXX>();
                LogUtils.Info(string.Concat(new object[] { "取结算处方明细：sql = ", sql, "执行Sql条件：\r\n", jiuZhenKH, "#", req.JiuZhenJLID, " 取出数量：", drugRows.Count.ToString() }));
                List<V_ShouFeiGLJE> listIYU_Drugs = new List<V_ShouFeiGLJE>();
                if (drugRows != null && drugRows.Count > 0)
                {
                    // Converts the prescription rows into detail items in the same way as the exam
                    // rows.
                    listIYU_Drugs = BasicMethod.DbToIYU_Details_Drugs(listIYU_Drugs, drugRows);
                }
                // Reads the system parameter that sets the precision of the outpatient charged
                // amount; only its clum5 value is used.
                string precisionSql = "select to_char(canshuzhi) as clum5 from gy_canshu where canshuid='门诊收费_门诊收费实收金额精度' and yingyongid='23' ";
                List<DbParameter> precisionParams = new List<DbParameter>();
                IList<DB_PUBLIC> precisionRows = DbAccess.ExecuteList<DB_PUBLIC>(precisionSql, precisionParams.ToArray());
                decimal totalAmount = new decimal();
                // Each row is rounded to two decimals away from zero before summing, so the total
                // is a sum of rounded values: rows of 1.005 and 2.335 become 1.01 and 2.34, giving
                // 3.35.
                totalAmount = medicalRows.Sum<Db_BingRenMZYJXX>(s => Math.Round(s.JINE, 2, MidpointRounding.AwayFromZero));
                LogUnitOSP.Debug($"病人卡号{req.JiuZhenKH},就诊ID{req.JiuZhenJLID}预结算计算出的医技金额是{totalAmount}");
                decimal drugAmount = drugRows.Sum<Db_BingRenMZCFXX>(s => Math.Round(s.JINE, 2, MidpointRounding.AwayFromZero));
                LogUnitOSP.Debug($"病人卡号{req.JiuZhenKH},就诊ID{req.JiuZhenJLID}预结算计算出的处方金额是{drugAmount}");
                // Adds the same rounded prescription sum that drugAmount holds.
                totalAmount = totalAmount + drugRows.Sum<Db_BingRenMZCFXX>(s => Math.Round(s.JINE, 2, MidpointRounding.AwayFromZero));
                LogUnitOSP.Debug($"病人卡号{req.JiuZhenKH},就诊ID{req.JiuZhenJLID}预结算计算出的附加材料费用金额是{material}");
                totalAmount += material;
                LogUnitOSP.Debug($"病人卡号{req.JiuZhenKH},就诊ID{req.JiuZhenJLID}预结算经过四舍五入计算出的总金额是{totalAmount}");
                decimal discount = new decimal();
                rep.JiuZhenXLH = req.JiuZhenJLID;
                if (listIYU_Medicals != null && listIYU_Medicals.Count > 0)
                {
                    rep.ShouFeiGLJEList.AddRange(listIYU_Medicals);
                }
                if (listIYU_Drugs != null && listIYU_Drugs.Count > 0)
                {
                    rep.ShouFeiGLJEList.AddRange(listIYU_Drugs);
                }
                // When the first precision row is "1", the total is rounded to one decimal away
                // from zero, e.g. 3.35 becomes 3.4. Otherwise the two-decimal total is kept.
                if (precisionRows.Any<DB_PUBLIC>() && precisionRows.FirstOrDefault<DB_PUBLIC>().clum5 == "1")
                {
                    rep.ShouFeiJE = new decimal?(Math.Round(totalAmount, 1, MidpointRounding.AwayFromZero));
                }
                else
                {
                    rep.ShouFeiJE = new decimal?(totalAmount);
                }
                // The discount is always zero and its note empty.
                rep.YouHuiJE = new decimal?(discount);
                rep.YouHuiSM = string.Empty;
            }
            return ToolMethod.PackResult(1, ToolMethod.ToJson(rep), null);
        }

        /// <summary>
        /// Lists the cards matching an ID number or a guardian's ID number together with the
        /// patient name. If both numbers are empty it returns -1000 without querying.
        /// </summary>
        public virtual OSPResult JiuZhenKaList(string inData)
        {
            try
            {
                I_JiuZhenKa_Req req = ToolMethod.ToEntity<I_JiuZhenKa_Req>(inData);
                try
                {
                    if (string.IsNullOrEmpty(req.ShenFenZH) && string.IsNullOrEmpty(req.JianHuRZJH))
                    {
                        return ToolMethod.PackResult(-1000, "身份证号和监护人证件号码不能同时为空", null);
                    }
                }
                catch (Exception exception)
                {
                    return ToolMethod.PackResult(-1001, null, exception.Message);
                }
                string cmdText = string.Empty;
                List<DbParameter> list = new List<DbParameter>();
                string sql = string.Empty;
                using DBAccessor accessor = new DBAccessor("ZJHIS");
                if (!string.IsNullOrEmpty(req.ShenFenZH))
                {
                    // Only rows that are not voided (NVL(ZFPB,0) = 0) and whose name matches are
                    // returned. The column aliases match the I_JiuZhenKa property names.
                    sql = "SELECT TO_CHAR(NVL(LXDH,'0')) ShouJiHM,TO_CHAR(JZKH) JiuZhenKH,TO_CHAR(FEIYONGXZ) JiuZhenKLX,XIUGAISJ CaoZuoSJ FROM GY_BRJBXXK where SFZH =:PARM_SFZH AND NVL(ZFPB, 0) = 0 and xingming =:PARM_XM";
                    list.Add(accessor.CreateParameter(":PARM_SFZH", DbType.AnsiString, req.ShenFenZH, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_XM", DbType.AnsiString, req.XingMing, ParameterDirection.Input));
                    LogUtils.Info("TranJiuZhenKaList==>sql:" + sql + "\r\n身份证：" + req.ShenFenZH + "；姓名：" + req.XingMing);
                }
                // When both numbers are given, this block clears the parameters and replaces the
                // SQL, so the guardian's ID number decides the lookup.
                if (!string.IsNullOrEmpty(req.JianHuRZJH))
                {
                    list.Clear();
                    sql = "SELECT TO_CHAR(NVL(LXDH,'0')) ShouJiHM,TO_CHAR(JZKH) JiuZhenKH,TO_CHAR(FEIYONGXZ) JiuZhenKLX,XIUGAISJ CaoZuoSJ FROM GY_BRJBXXK where JHRSFZH =:PARM_JHRSFZH AND NVL(ZFPB, 0) = 0 and xingming =:PARM_XM";
                    list.Add(accessor.CreateParameter(":PARM_JHRSFZH", DbType.AnsiString, req.JianHuRZJH, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_XM", DbType.AnsiString, req.XingMing, ParameterDirection.Input));
                    LogUtils.Info("TranJiuZhenKaList==>sql:" + sql + "\r\n监护人身份证：" + req.JianHuRZJH + "；姓名：" + req.XingMing);
                }
                IList<I_JiuZhenKa> cards = accessor.ExecuteList<I_JiuZhenKa>(sql, list.ToArray());
                accessor.Dispose();
                // Only a null result gives -3002; an empty list is returned as success.
                if (cards == null)
                {
                    LogUtils.Error("TranJiuZhenKaList==>传入:" + inData + "\r\n执行：" + cmdText + "\r\n结果:未找到数据");
                    return ToolMethod.PackResult(-3002, null, $"根据传入的身份证【{req.ShenFenZH}】 未找到相关病人信息,请选择自助建档或到服务台建档！");
                }
                return ToolMethod.PackResult(1, ToolMethod.ToJson(cards), null);
            }
            catch (Exception exception)
            {
                // Logs the message and stack trace, then rethrows so the caller still sees the
                // failure.
                LogUtils.Info(exception.Message + exception.StackTrace);
                throw exception;
            }
        }

        /// <summary>
        /// Binds a card to a patient record. JiuZhenKLX 2 means the ID number itself serves as the
        /// card number. An existing non-voided record is first sought by card, ID number and name.
        /// For other card types a missing record returns -3002, while type 2 registers the patient
        /// first. The patient table is then flagged as bound, and the bound rows are returned.
        /// </summary>
        public virtual OSPResult BingRenXxBD_DORLENOR(string inData)
        {
            try
            {
                I_TranBingRenXXBD_Req req = ToolMethod.ToEntity<I_TranBingRenXXBD_Req>(inData);
                using DBAccessor accessor = new DBAccessor("ZJHIS");
                try
                {
                    // The ID number is the only field checked up front; a missing one returns
                    // -1001.
                    ToolMethod.VerifyNullValue("ZhengJianHM", req.ZhengJianHM);
                }
                catch (Exception exception)
                {
                    return ToolMethod.PackResult(-1001, null, exception.Message);
                }
                // For card type 2 the ID number is used as the card number in the existence check.
                string cardNo = req.JiuZhenKLX == 2 ? req.ZhengJianHM : req.JiuZhenKH;
                string cmdText = string.Empty;
                List<DbParameter> list = new List<DbParameter>();
                list.Add(accessor.CreateParameter(":PARM_JZKH", DbType.AnsiString, cardNo, ParameterDirection.Input));
                list.Add(accessor.CreateParameter(":PARM_SFZH", DbType.AnsiString, req.ZhengJianHM, ParameterDirection.Input));
                list.Add(accessor.CreateParameter(":PARM_XM", DbType.AnsiString, req.BingRenXM, ParameterDirection.Input));
                LogUtils.Info("BingRenBind==>sql: SELECT count(*) FROM GY_BRJBXXK  where  JZKH =:PARM_JZKH and  sfzh=:PARM_SFZH and xm=:PARM_XM AND NVL(ZFPB,0) = 0\r\n身份证：" + req.ZhengJianHM + "；就诊卡号:" + req.JiuZhenKH + ";姓名:" + req.BingRenXM);
                if (accessor.ExecuteSingle<int>(" SELECT count(*) FROM GY_BRJBXXK  where  JZKH =:PARM_JZKH and  sfzh=:PARM_SFZH and xm=:PARM_XM AND NVL(ZFPB,0) = 0", list.ToArray()) == 0)
                {
                    LogUtils.Error("BingRenBind==>传入:" + inData + "\r\n执行：" + cmdText + "\r\n结果:未找到数据");
                    if (req.JiuZhenKLX != 2)
                    {
                        return ToolMethod.PackResult(-3002, null, $"根据传入的就诊卡号【{req.JiuZhenKH}】 未找到相关病人信息,请到支付宝选择自助建档或者服务台！");
                    }
                    I_JianDangXX jianDangXX = new I_JianDangXX();
                    jianDangXX.ZhengJianHM = req.ZhengJianHM;
                    jianDangXX.HuanZheXM = req.BingRenXM;
                    // Reads sex and birth date from an 18-character ID number: an odd 17th
                    // character gives 男 and an even one 女. Characters 7 to 14 give the birth date
                    // as yyyyMMdd, e.g. "19900101". A shorter number throws in Substring, which
                    // the outer catch logs and rethrows.
                    jianDangXX.XingBie = (int.Parse(req.ZhengJianHM.Substring(0x10, 1)) % 2) == 0 ? "女" : "男";
                    jianDangXX.ChuShengRQ = req.ZhengJianHM.Substring(6, 4) + req.ZhengJianHM.Substring(10, 2) + req.ZhengJianHM.Substring(12, 2);
                    jianDangXX.ShouJiHao = req.ShouJiHM;
                    // The registration result is not checked; the method goes on to the binding
                    // update either way.
                    InnerJianDang(jianDangXX, "2");
                }
                int updatedRows = 0;
                IList<Db_BingRenXX> boundPatients = null;
                // For other card types, BINDFLAG is set on rows matching ID number and name whose
                // jiuzhenkh or yibaokh equals the card. The same parameter list then reads the
                // bound rows back from the view.
                if (req.JiuZhenKLX != 2)
                {
                    list.Clear();
                    list.Add(accessor.CreateParameter(":PARM_SFZH", DbType.AnsiString, req.ZhengJianHM, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_JZKH", DbType.AnsiString, cardNo, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_YBKH", DbType.AnsiString, cardNo, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_XINGMING", DbType.AnsiString, req.BingRenXM, ParameterDirection.Input));
                    updatedRows = accessor.ExecuteSql("UPDATE gy_bingrenxx SET BINDFLAG = 1 \r\n                    WHERE  shenfenzh = :PARM_SFZH    AND (jiuzhenkh =:PARM_JZKH OR yibaokh =:PARM_YBKH) AND XINGMING=:PARM_XINGMING", list.ToArray());
                    boundPatients = accessor.ExecuteList<Db_BingRenXX>("SELECT * FROM V_BINGRENXX_MCP A WHERE  A.ZHENGJIANHM=:PARM_SFZH  AND (A.JIUZHENKH=:PARM_JZKH OR A.YIBAOKH=:PARM_YBKH) and xingming=:PARM_XINGMING AND NVL(BINDFLAG,'0') = '1' ", list.ToArray());
                }
                else
                {
                    // For card type 2 the update also sets FEIYONGLB '02' and FEIYONGXZ 'YB01'. It
                    // stores the incoming card number as YIBAOKH and the ID number as JIUZHENKH,
                    // matching rows only by ID number and name.
                    string updateSql = "UPDATE gy_bingrenxx SET BINDFLAG = 1,FEIYONGLB='02',FEIYONGXZ='YB01',YIBAOKH=:PARM_YIBAOKH,JIUZHENKH=:PARM_JIUZHENKH\r\n                    WHERE  shenfenzh = :PARM_SFZH    AND XINGMING=:PARM_XINGMING";
                    list.Clear();
                    list.Add(accessor.CreateParameter(":PARM_YIBAOKH", DbType.AnsiString, req.JiuZhenKH, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, req.ZhengJianHM, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_SFZH", DbType.AnsiString, req.ZhengJianHM, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_XINGMING", DbType.AnsiString, req.BingRenXM, ParameterDirection.Input));
                    updatedRows = accessor.ExecuteSql(updateSql, list.ToArray());
                    // The read-back uses the values just written: JIUZHENKH equal to the ID
                    // number, or YIBAOKH equal to the incoming card number.
                    list.Clear();
                    list.Add(accessor.CreateParameter(":PARM_SFZH", DbType.AnsiString, req.ZhengJianHM, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_JZKH", DbType.AnsiString, req.ZhengJianHM, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_YBKH", DbType.AnsiString, req.JiuZhenKH, ParameterDirection.Input));
                    list.Add(accessor.CreateParameter(":PARM_XINGMING", DbType.AnsiString, req.BingRenXM, ParameterDirection.Input));
                    boundPatients = accessor.ExecuteList<Db_BingRenXX>("SELECT * FROM V_BINGRENXX_MCP A WHERE  A.ZHENGJIANHM=:PARM_SFZH  AND (A.JIUZHENKH=:PARM_JZKH OR A.YIBAOKH=:PARM_YBKH) and xingming=:PARM_XINGMING AND NVL(BINDFLAG,'0') = '1' ", list.ToArray());
                }
                // No updated row returns -4002 before the read-back rows are looked at.
                if (updatedRows == 0)
                {
                    LogUtils.Error("BingRenBind==>传入:" + inData + "\r\n执行：" + cmdText + "\r\n结果:更新为0行");
                    return ToolMethod.PackResult(-4002, null, "绑卡失败，未找到身份证信息，请到收费窗口完善后再绑定");
                }
                if (boundPatients.Count > 0)
                {
                    // Maps each row with PatientInfoPack and orders by JianDangRQ newest first;
                    // null dates sort last. Then every item's card number is overwritten with the
                    // request's card number.
                    List<I_TranBingRenXXBD_Rep> repList = boundPatients.Select<Db_BingRenXX, I_TranBingRenXXBD_Rep>(new Func<Db_BingRenXX, I_TranBingRenXXBD_Rep>(BasicMethod.PatientInfoPack)).ToList<I_TranBingRenXXBD_Rep>();
                    repList = repList.OrderByDescending<I_TranBingRenXXBD_Rep, DateTime?>(o => o.JianDangRQ).ToList<I_TranBingRenXXBD_Rep>();
                    repList.ForEach(o => o.JiuZhenKH = req.JiuZhenKH);
                    return ToolMethod.PackResult(1, ToolMethod.ToJson(repList), null);
                }
                // Rows were updated but the view returned none, so code 0 is returned with no
                // data.
                return ToolMethod.PackResult(0, null, null);
            }
            catch (Exception exception)
            {
                LogUtils.Info(exception.Message + exception.StackTrace);
                throw exception;
            }
        }

        /// <summary>
        /// Registers a patient from the request JSON by passing it to InnerJianDang with "1";
        /// binding uses "2" instead.
        /// </summary>
        public virtual OSPResult JianDang(string inData)
        {
            I_JianDangXX jianDangXX = ToolMethod.ToEntity<I_JianDangXX>(inData);
            return this.InnerJianDang(jianDangXX, "1");
        }
    }
}
