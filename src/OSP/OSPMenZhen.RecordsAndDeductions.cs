/*
 * Serves outpatient requests: each public method turns the incoming string into a request entity,
 * queries hospital views or tables, and packs the outcome with ToolMethod.PackResult or
 * PackResultHY. The visit-record and fee methods read rows for one card number. The card is first
 * passed through ChangeJiuZhenKH, and the raw value is kept if that returns nothing. DaiKouBD and
 * DaiKouJB create and void rows in GY_BANGDINGGX through a DBAccessor opened on "ZJHIS", using
 * ZUOFEIPB 0 as the mark of an active binding. HaoYuanXx picks a day or week source-plan lookup by
 * HaoYuanLX.
 */
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.BizMenZhen.DBEntity;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.ORM;
using MediMCP.Entity.General;
using MediMCP.Entity.General.Entity;
using MediMCP.Enum_Define;
using SWSoft.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    public partial class OSPMenZhen : OSPBase
    {
        /// <summary>
        /// 查询就诊记录
        /// </summary> 
        public virtual OSPResult MenZhenJZJL(string inData)
        {
            // A null JiuZhenKH is replaced by an empty string before quoting, so the query below
            // still runs and filters on an empty card number.
            I_MenZhenJZJL_Reqs jzjl_Req = inData.ToEntity<I_MenZhenJZJL_Reqs>();
            List<DbParameter> dbParam = new List<DbParameter>();
            StringBuilder sql = new StringBuilder();

            sql.Append(" select * from V_MenZhenJZJL_mcp ");
            // Single quotes in the card number are doubled so the value stays inside the SQL
            // string literal.
            sql.Append(" where jiuzhenkh='" + (jzjl_Req.JiuZhenKH ?? string.Empty).Replace("'", "''") + "'");

            DataTable dt = DBVisitor.ExecuteTable(sql.ToString(), "");
            List<I_MenZhenJZJL_Reps> menZhenJzjl_Reps = new List<I_MenZhenJZJL_Reps>();
            foreach (DataRow item in dt.Rows)
            {
                // A DBNull JiuZhenSJ becomes "" through ToString, and DateTime.Parse then throws,
                // so one bad row fails the whole call.
                I_MenZhenJZJL_Reps jzjlReps = new I_MenZhenJZJL_Reps
                {
                    JiuZhenJLID = item["JiuZhenJLID"].ToString(),
                    JiuZhenSJ = DateTime.Parse(item["JiuZhenSJ"].ToString()),
                    KeShiDM = item["KeShiDM"].ToString(),
                    KeShiMC = item["KeShiMC"].ToString(),
                    YiShengDM = item["YiShengDM"].ToString(),
                    YiShengMC = item["YiShengMC"].ToString()
                };
                menZhenJzjl_Reps.Add(jzjlReps);
            }

            // Code 1 is returned even when no row matched; the data is then the JSON of an empty
            // list.
            return ToolMethod.PackResult(1, ToolMethod.ToJson(menZhenJzjl_Reps), null);
        }

        /// <summary>
        /// 获取门诊费用信息
        /// </summary>
        public virtual OSPResult MenZhenFYXX(string inData)
        {
            // Prescription rows and medical-technology rows are gathered into jfxx_Reps,
            // prescriptions first, and returned as one JSON list.
            I_TranMenZhenJFXX_Req jfxx_Req = ToolMethod.ToEntity<I_TranMenZhenJFXX_Req>(inData);
            List<I_TranMenZhenJFXX_Rep_Ex> jfxx_Reps = new List<I_TranMenZhenJFXX_Rep_Ex>();
            List<I_TranMenZhenJFXX_Rep_Ex> cfxx_Reps = new List<I_TranMenZhenJFXX_Rep_Ex>();

            // The branch code comes from the FENYUANDM config key, with "0" passed as the second
            // argument.
            string FenYuanDM = ToolMethod.ConfigValue("FENYUANDM", "0");

            string jiuzhenkh = string.Empty;
            // With an empty request card, jiuzhenkh stays empty. Otherwise ChangeJiuZhenKH is
            // tried with "0", and the request value is used when it yields nothing.
            if (!string.IsNullOrEmpty(jfxx_Req.JiuZhenKH))
            {
                jiuzhenkh = ChangeJiuZhenKH(jfxx_Req.JiuZhenKH, "0");
                if (string.IsNullOrEmpty(jiuzhenkh))
                {
                    jiuzhenkh = jfxx_Req.JiuZhenKH;
                }
            }
            // Doubling quotes keeps a card value such as A'B inside the literal as A''B in both
            // inlined queries below.
            string jiuzhenkhSql = jiuzhenkh.Replace("'", "''");
            // The log shows the bind-variable form followed by the values, while the query
            // actually run inlines them. It keeps only unpaid rows (SHOUFEIID 0 or null) with
            // FAYAOPB at least 0, quantity above 0 and KAIDANRQ within the last three days
            // (SYSDATE - 3 counts in days).
            LogUtils.Info("取处方信息：" + @"SELECT * FROM V_BINGRENMZCFXX_MCP A WHERE   A.JIUZHENKH =:PARM_JIUZHENKH  
                     AND A.FENYUANDM =:PARM_FENYUANDM
                     AND (A.SHOUFEIID =0 or A.SHOUFEIID is null)
                     AND A.FAYAOPB >= 0
                     AND A.KAIDANRQ > SYSDATE - 3
                     AND SHULIANG>0      " + $"PARM_JIUZHENKH:{jiuzhenkh}、PARM_FENYUANDM:{FenYuanDM}");
            //取处方信息
            string Sqlstr_cfxx = $@" SELECT * FROM V_BINGRENMZCFXX_MCP A WHERE   A.JIUZHENKH ='{jiuzhenkhSql}' AND A.FENYUANDM = '{FenYuanDM}' AND (A.SHOUFEIID =0 or A.SHOUFEIID is null) AND A.FAYAOPB >= 0 AND A.KAIDANRQ > SYSDATE - 3 AND SHULIANG>0";
            //执行
            cfxx_Reps = BasicMethod.PackMenZhenCfxx(Sqlstr_cfxx);
            LogUtils.Info("取数成功:" + cfxx_Reps.Count);
            if (cfxx_Reps != null && cfxx_Reps.Count > 0) jfxx_Reps.AddRange(cfxx_Reps);

            //取医技信息
            List<I_TranMenZhenJFXX_Rep_Ex> yjxx_Reps = new List<I_TranMenZhenJFXX_Rep_Ex>();
            LogUtils.Info("取医技信息1：" + @"SELECT *  FROM V_BINGRENMZYJXX_MCP A WHERE A.JIUZHENKH = :PARM_JIUZHENKH  
                         AND A.FENYUANDM = :PARM_FENYUANDM
                         AND (A.SHOUFEIID =0 or A.SHOUFEIID is null)
                         AND ((A.JIUZHENXH = '-1' AND A.SHOUFEIID IS NULL) Or A.JIUZHENXH <> '-1')
                         AND  A.KAIDANRQ > SYSDATE - 3");
            // Unpaid items are kept, but a row whose JIUZHENXH is '-1' passes only when SHOUFEIID
            // is null, not 0. A null JIUZHENXH makes "<> '-1'" unknown, so such rows drop out.
            string Sqlstr_yjxx = $@"SELECT *  FROM V_BINGRENMZYJXX_MCP A WHERE A.JIUZHENKH = '{jiuzhenkhSql}' AND A.FENYUANDM = '{FenYuanDM}' AND (A.SHOUFEIID =0 or A.SHOUFEIID is null) AND ((A.JIUZHENXH = '-1' AND A.SHOUFEIID IS NULL) Or A.JIUZHENXH <> '-1') AND  A.KAIDANRQ > SYSDATE - 3";

            // The second argument is 0 here and 1 in MenZhenYjfxx, whose queries select charged
            // rows instead.
            yjxx_Reps = BasicMethod.PackMenZhenJFXX(Sqlstr_yjxx, 0);
            LogUtils.Info("取数成功:" + yjxx_Reps.Count);
            // Appending after the prescriptions fixes the output order: prescription items, then
            // medical-technology items.
            if (yjxx_Reps != null && yjxx_Reps.Count > 0) jfxx_Reps.AddRange(yjxx_Reps);

            return ToolMethod.PackResult(1, ToolMethod.ToJson(jfxx_Reps), null);
        }

        /// <summary>
        /// 获取门诊药缴费信息
        /// </summary>
        public virtual OSPResult MenZhenYjfxx(string inData)
        {
            // Uses the same card resolution as MenZhenFYXX, with "0" passed to ChangeJiuZhenKH and
            // the raw card as fallback.
            I_TranMenZhenJFXX_Req jfxx_Req = ToolMethod.ToEntity<I_TranMenZhenJFXX_Req>(inData);
            List<I_TranMenZhenJFXX_Rep_Ex> jfxx_Reps = new List<I_TranMenZhenJFXX_Rep_Ex>();

            List<I_TranMenZhenJFXX_Rep_Ex> cfxx_Reps = new List<I_TranMenZhenJFXX_Rep_Ex>();
            string jiuzhenkh = string.Empty;
            if (!string.IsNullOrEmpty(jfxx_Req.JiuZhenKH))
            {
                jiuzhenkh = ChangeJiuZhenKH(jfxx_Req.JiuZhenKH, "0");
                if (string.IsNullOrEmpty(jiuzhenkh))
                {
                    jiuzhenkh = jfxx_Req.JiuZhenKH;
                }
            }
            string jiuzhenkhSql = jiuzhenkh.Replace("'", "''");

            //取处方信息
            string Sqlstr_cfxx = $@"SELECT * FROM V_BINGRENMZCFXX_MCP A WHERE   A.JIUZHENKH = '{jiuzhenkhSql}' AND A.SHOUFEIID <>0 and A.SHOUFEIID is not null order by KAIDANRQ desc";
            // Unlike MenZhenFYXX, this query has no branch filter and no three-day window. It
            // keeps only charged rows (SHOUFEIID neither null nor 0), newest KAIDANRQ first.
            LogUnitOSP.Info($@"取处方信息sql:{Sqlstr_cfxx}");
            //执行
            cfxx_Reps = BasicMethod.PackMenZhenCfxx(Sqlstr_cfxx, 1);
            if (cfxx_Reps != null && cfxx_Reps.Count > 0) jfxx_Reps.AddRange(cfxx_Reps);

            //取医技信息
            List<I_TranMenZhenJFXX_Rep_Ex> yjxx_Reps = new List<I_TranMenZhenJFXX_Rep_Ex>();

            // Charged medical-technology rows of any date are read for the card, newest first,
            // with the same charged test as the prescription query.
            string Sqlstr_yjxx = $@"SELECT *  FROM V_BINGRENMZYJXX_MCP A WHERE A.JIUZHENKH = '{jiuzhenkhSql}' AND A.SHOUFEIID IS not NULL and A.SHOUFEIID <>0 order by KAIDANRQ desc";

            LogUnitOSP.Info($@"取医技信息sql:{Sqlstr_yjxx}");

            yjxx_Reps = BasicMethod.PackMenZhenJFXX(Sqlstr_yjxx, 1);
            if (yjxx_Reps != null && yjxx_Reps.Count > 0) jfxx_Reps.AddRange(yjxx_Reps);

            return ToolMethod.PackResult(1, ToolMethod.ToJson(jfxx_Reps), null);
        }

        /// <summary>
        /// 获取门诊明细信息
        /// </summary>
        public virtual OSPResult MenZhenMYXX(string inData)
        {
            // Returns the plain I_TranMenZhenJFXX_Rep type rather than the _Ex type used by the
            // two fee methods above.
            I_TranMenZhenJFXX_Req jfxx_Req = ToolMethod.ToEntity<I_TranMenZhenJFXX_Req>(inData);
            List<I_TranMenZhenJFXX_Rep> jfxx_Reps = new List<I_TranMenZhenJFXX_Rep>();

            List<I_TranMenZhenJFXX_Rep> cfxx_Reps = new List<I_TranMenZhenJFXX_Rep>();
            string jiuzhenkh = string.Empty;
            if (!string.IsNullOrEmpty(jfxx_Req.JiuZhenKH))
            {
                // Passes "1" to ChangeJiuZhenKH, where the other fee methods pass "0".
                jiuzhenkh = ChangeJiuZhenKH(jfxx_Req.JiuZhenKH, "1");
                if (string.IsNullOrEmpty(jiuzhenkh))
                {
                    jiuzhenkh = jfxx_Req.JiuZhenKH;
                }
            }

            //取处方信息

            List<DbParameter> dbParams = new List<DbParameter>();
            // These filters use bound parameters rather than inlined text. The branch code is
            // fixed at "1" instead of being read from configuration.
            dbParams.Add(DbAccess.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, jiuzhenkh, ParameterDirection.Input));
            dbParams.Add(DbAccess.CreateParameter(":PARM_FENYUANDM", DbType.AnsiString, "1", ParameterDirection.Input));

            string Sqlstr_cfxx = @"SELECT * FROM V_BINGRENMZCFXX_MCP A WHERE   A.JIUZHENKH =:PARM_JIUZHENKH  
                     AND A.FENYUANDM =:PARM_FENYUANDM
                     AND (A.SHOUFEIID =0 or A.SHOUFEIID is null)
                     AND A.FAYAOPB >= 0
                     AND A.KAIDANRQ > SYSDATE - 3
                     AND SHULIANG>0      ";
            // The same dbParams list is reused unchanged by the medical-technology query, so both
            // queries bind the same card and branch.
            cfxx_Reps = BasicMethod.PackMenZhenCfxx(Sqlstr_cfxx, dbParams);
            if (cfxx_Reps != null && cfxx_Reps.Count > 0) jfxx_Reps.AddRange(cfxx_Reps);

            //取医技信息
            List<I_TranMenZhenJFXX_Rep> yjxx_Reps = new List<I_TranMenZhenJFXX_Rep>();
            IList<Db_BingRenYJXX> dbYjxx = null;
            List<I_MenZhenYJ> mz_yjxx = null;
            string Sqlstr_yjxx = @"SELECT *  FROM V_BINGRENMZYJXX_MCP A WHERE A.JIUZHENKH = :PARM_JIUZHENKH  
                         AND A.FENYUANDM = :PARM_FENYUANDM
                         AND (A.SHOUFEIID =0 or A.SHOUFEIID is null)
                         AND ((A.JIUZHENXH = '-1' AND A.SHOUFEIID IS NULL) Or A.JIUZHENXH <> '-1')
                         AND  A.KAIDANRQ > SYSDATE - 3";
            // Medical-technology rows are first read into I_MenZhenYJ entries, and dbYjxx is
            // passed by ref into the same call.
            mz_yjxx = BasicMethod.PackMenZhenYjxx(mz_yjxx, Sqlstr_yjxx, dbParams, ref dbYjxx);

            // Conversion to the response type runs only when entries were found; otherwise
            // yjxx_Reps stays an empty list.
            if (mz_yjxx != null && mz_yjxx.Count > 0) yjxx_Reps = BasicMethod.PackMenZhenJFXX(yjxx_Reps, mz_yjxx);
            if (yjxx_Reps != null && yjxx_Reps.Count > 0) jfxx_Reps.AddRange(yjxx_Reps);
            return ToolMethod.PackResult(1, ToolMethod.ToJson(jfxx_Reps), null);
        }


        public virtual OSPResult DaiKouBD(string inData)
        {
            I_BingRenXXBD_Req bdReq = ToolMethod.ToEntity<I_BingRenXXBD_Req>(inData);
            // Every query and insert in this method runs through this one accessor on the "ZJHIS"
            // connection.
            DBAccessor hisDb = new DBAccessor("ZJHIS");

            StringBuilder sqlStr = new StringBuilder();
            // Columns are aliased into the generic DataCol slots: SFZH to DataCol01, name to
            // DataCol02, phone to DataCol03 and JHRSFZH to DataCol05. NVL supplies '' for a
            // missing name and '0' for a missing phone.
            sqlStr.Append($" SELECT SFZH DataCol01,NVL(XM,'') DataCol02,NVL(LXDH,'0') DataCol03 ,JHRSFZH DataCol05 FROM GY_BRJBXXK  ");
            // The card number may match either JZKH or YBKH, and only patients whose ZFPB is 0 or
            // null qualify.
            sqlStr.Append($" where  (JZKH =:PARM_JZKH or YBKH=:PARM_JZKH)   AND NVL(ZFPB,0) = 0");

            string ybsql = sqlStr.ToString();

            List<DbParameter> dbParams = new List<DbParameter>() {
                                         hisDb.CreateParameter(":PARM_JZKH",DbType.AnsiString,bdReq.JiuZhenKH,ParameterDirection.Input)
                                        };
            var zjhmdb = hisDb.ExecuteSingle<CommonTempEntity>(ybsql, dbParams.ToArray());
            // A card with no matching patient ends the call with -3003 before any binding check.
            if(zjhmdb == null)
                return ToolMethod.PackResult(-3003, null, $@"根据传入的就诊卡号{bdReq.JiuZhenKH}未找到相关病人信息");
            // The binding requires an identity number. The value found in HIS replaces any
            // ZhengJianHM sent in the request, and it keys the duplicate check and the insert.
            if (string.IsNullOrEmpty(zjhmdb.DataCol01))
                return ToolMethod.PackResult(-3003, null, $@"根据传入的就诊卡号{bdReq.JiuZhenKH}查询到病人信息的证件号码为空,不允许开通代扣");
            else
                bdReq.ZhengJianHM = zjhmdb.DataCol01;


            // The parameter list is cleared and rebuilt before each statement, because each SQL
            // text names different bind variables.
            dbParams.Clear();
            dbParams.Add(hisDb.CreateParameter(":PARM_SHENFENZH", DbType.AnsiString, bdReq.ZhengJianHM, ParameterDirection.Input));
            dbParams.Add(hisDb.CreateParameter(":PARM_XIEYIHM", DbType.AnsiString, bdReq.BangDingXYHM, ParameterDirection.Input));
            //判断是否已经绑定
            var bddb = hisDb.ExecuteSingle<CommonTempEntity>(" SELECT JIUZHENKH DataCol01 FROM GY_BANGDINGGX WHERE SHENFENZH=:PARM_SHENFENZH AND XIEYIHM=:PARM_XIEYIHM AND ZUOFEIPB=0", dbParams.ToArray());
            // An active binding with the same identity number and agreement number returns code 1
            // with the patient info of the already bound card, which may differ from the requested
            // card, and nothing is inserted.
            if (bddb != null)
                return ToolMethod.PackResult(1, BasicMethod.GetPatientInfo(hisDb, bddb.DataCol01), null);



            string operatorCode = "";
            // LaiYuan 1, 2 and 3 map to "WX", "ZFB" and "APP". Any other value leaves the operator
            // code empty and the insert still runs.
            switch (bdReq.LaiYuan)
            {
                case 1: operatorCode = "WX"; break;
                case 2: operatorCode = "ZFB"; break;
                case 3: operatorCode = "APP"; break;
            }

            #region 绑定代扣数据

            dbParams.Clear();
            dbParams.Add(hisDb.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, bdReq.JiuZhenKH, ParameterDirection.Input));
            dbParams.Add(hisDb.CreateParameter(":PARM_SHENFENZH", DbType.AnsiString, bdReq.ZhengJianHM, ParameterDirection.Input));
            dbParams.Add(hisDb.CreateParameter(":PARM_BINGRENXM", DbType.AnsiString, bdReq.BingRenXM, ParameterDirection.Input));
            dbParams.Add(hisDb.CreateParameter(":PARM_XIEYIHM", DbType.AnsiString, bdReq.BangDingXYHM, ParameterDirection.Input));
            dbParams.Add(hisDb.CreateParameter(":PARM_LIANXIDH", DbType.AnsiString, bdReq.ShouJiHM, ParameterDirection.Input));
            dbParams.Add(hisDb.CreateParameter(":PARM_BINGRENSB", DbType.AnsiString, bdReq.BangDingYHHM, ParameterDirection.Input));
            // CAOZUORQ takes the application clock, while BANGDINGRQ in the insert takes the
            // database Sysdate.
            dbParams.Add(hisDb.CreateParameter(":PARM_CAOZUORQ", DbType.DateTime, DateTime.Now, ParameterDirection.Input));
            dbParams.Add(hisDb.CreateParameter(":PARM_CAOZUOGH", DbType.AnsiString, operatorCode, ParameterDirection.Input));
            dbParams.Add(hisDb.CreateParameter(":PARM_BEIZHUXX", DbType.AnsiString, bdReq.BeiZhuXX, ParameterDirection.Input));
            // LaiYuan is bound as AnsiString, so its numeric value is stored as text in
            // BANGDINGLX.
            dbParams.Add(hisDb.CreateParameter(":PARM_BANGDINGLX", DbType.AnsiString, bdReq.LaiYuan, ParameterDirection.Input));
            // The row is inserted with ZUOFEIPB 0, which is the active state that the duplicate
            // check above and DaiKouJB look for.
            int insertedRows = hisDb.ExecuteSql(@"INSERT INTO GY_BANGDINGGX(JIUZHENKH,SHENFENZH,BINGRENXM,XIEYIHM,LIANXIDH,BINGRENSB,BANGDINGRQ,CAOZUORQ,CAOZUOGH,BEIZHUXX,BANGDINGLX,ZUOFEIPB) VALUES (:PARM_JIUZHENKH,:PARM_SHENFENZH,:PARM_BINGRENXM,:PARM_XIEYIHM,:PARM_LIANXIDH,:PARM_BINGRENSB,Sysdate,:PARM_CAOZUORQ,:PARM_CAOZUOGH,:PARM_BEIZHUXX,:PARM_BANGDINGLX,0)", dbParams.ToArray());
            // On success the patient info is built for the requested card. Zero inserted rows
            // gives code 0 with no message.
            if (insertedRows != 0)
            {
                return ToolMethod.PackResult(1, BasicMethod.GetPatientInfo(hisDb, bdReq.JiuZhenKH), null);
            }
            else {
                return ToolMethod.PackResult(0, null, null);
            }

            #endregion 绑定代扣数据
        }

        public virtual OSPResult DaiKouJB(string inData)
        {
            I_BingRenXXBD_Req jbReq = ToolMethod.ToEntity<I_BingRenXXBD_Req>(inData);
            DBAccessor hisDb = new DBAccessor("ZJHIS");

            // ZUOFEIPB is bound as the string "0" to select only active bindings for this card.
            List<DbParameter> dbParams = new List<DbParameter>() {
                                          hisDb.CreateParameter(":PARM_JIUZHENKH",DbType.AnsiString,jbReq.JiuZhenKH,ParameterDirection.Input),
                                          hisDb.CreateParameter(":PARM_ZUOFEIPB",DbType.AnsiString,"0",ParameterDirection.Input)
                                        };
            var bddb = hisDb.ExecuteList<CommonTempEntity>(" SELECT JIUZHENKH DataCol01 FROM GY_BANGDINGGX  WHERE JIUZHENKH =:PARM_JIUZHENKH  AND ZUOFEIPB = :PARM_ZUOFEIPB", dbParams.ToArray());
            // A card with no active binding returns -3004 without attempting the update.
            if (bddb.Count <= 0)
                return ToolMethod.PackResult(-3004, null, $@"根据传入的就诊卡号{jbReq.JiuZhenKH}未找到相关病人的绑定代扣信息");
            try
            {
                dbParams.Clear();
                dbParams = new List<DbParameter>() {
                                          hisDb.CreateParameter(":PARM_JIUZHENKH",DbType.AnsiString,jbReq.JiuZhenKH,ParameterDirection.Input)
                                          };
                // Every active binding for the card is voided in one statement, with JIEBANGRQ set
                // to the database time.
                int updatedRows = hisDb.ExecuteSql(@" UPDATE GY_BANGDINGGX SET ZUOFEIPB = 1,  JIEBANGRQ = SYSDATE  WHERE JIUZHENKH = :PARM_JIUZHENKH AND ZUOFEIPB = 0", dbParams.ToArray());
                // Zero updated rows, for example when another call voided the bindings after the
                // check above, returns -4003.
                if (updatedRows == 0)
                    return ToolMethod.PackResult(-4003, null, $@"解绑就诊卡号{jbReq.JiuZhenKH}的绑定信息失败，更新数据为空");
            }
            catch (Exception ex)
            {
                // The new exception carries only the message text, taken from the inner exception
                // when one exists.
                throw new Exception($@"解绑就诊卡号{jbReq.JiuZhenKH}的绑定信息失败：{(ex.InnerException ?? ex).Message}");
            }

            return ToolMethod.PackResult(1, null, null);
        }
        public virtual OSPResult HaoYuanXx(string indata)
        {
            // HaoYuanLX is compared with null and then matched against enum values cast to int, so
            // a missing type is rejected first with -1001.
            I_TranPaiBanHY_Req reqData = indata.ToEntity<I_TranPaiBanHY_Req>();

            if (reqData.HaoYuanLX == null)
            {
                return ToolMethod.PackResult(-1001, null, "HaoYuanLX 为空");
            }
            else
            {
                List<I_TranPaiBanHY_Rep> repData = null;
                try
                {
                    // The context is disposed when the using block ends, including on the early
                    // return from inside it.
                    using (AdapterContext_HisDb hisDb = new AdapterContext_HisDb())
                    {
                        // Day uses the opened context, while Week calls GetWeekShiftPlan2 without
                        // it. Any other type leaves repData null and falls through to code 0.
                        switch (reqData.HaoYuanLX)
                        {
                            case (int)HaoYuanLX.Day:
                                repData = BasicMethod.GetTodayShiftPlan(hisDb, reqData);
                                break;
                            case (int)HaoYuanLX.Week:
                                repData = BasicMethod.GetWeekShiftPlan2(reqData);
                                break;
                        }

                        if (repData != null && repData.Any())
                        {
                            // Non-empty results are packed with PackResultHY rather than
                            // PackResult.
                            return ToolMethod.PackResultHY(1, ToolMethod.ToJson(repData), null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and then rethrown with a bare throw, which keeps the
                    // original stack trace.
                    LogUtils.Error("获取号源信息失败！", ex);
                    throw;
                }

                // Reached when the lookup returned null or an empty list, giving code 0 with no
                // data.
                return ToolMethod.PackResult(0, null, null);
            }
        }
    }
}
