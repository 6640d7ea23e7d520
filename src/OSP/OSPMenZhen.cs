/*
 * Books outpatient appointments and lists existing bookings against the hospital database. YuYueGH
 * validates the request, rejects a slot already present in recent bookings, and looks up the
 * patient by card or ID number. It then builds a pipe-delimited field string and submits it to
 * PKG_MZ_YUYUE.PRC_GY_TIJIAOYUYUEXX inside a transaction, returning the pickup code from the
 * procedure's reply. YuYueGHJL reads booking rows for a card number through the static DBVisitor,
 * which uses the connection string the constructor sets. Both methods answer through
 * ToolMethod.PackResult, with 1 for success and a negative code plus message on failure.
 */
using MediMCP.Entity.General;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.Entity;
using Brivivia.CSPAdapter.Entity.DBEntity_MenZhen;
using Brivivia.CSPAdapter.ORM;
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
        #region 初始化和定义内部参数

        /// <summary>
        /// Accessor for the "ZJHIS" database, used by YuYueGH for the taken-slot check and the
        /// patient lookup; these queries run outside the booking transaction opened later.
        /// </summary>
        private DBAccessor DbAccess = new DBAccessor("ZJHIS");

        /// <summary>
        /// Written into the operator field of the booking string in both patient branches of
        /// YuYueGH; the default applies when the key is absent.
        /// </summary>
        private string CAOZUOYDM = ToolMethod.ConfigValue("CAOZUOYDM", "9999");
        private string CAOZUOYXM = ToolMethod.ConfigValue("CAOZUOYXM", "YunYongHu");
        private string ZHIFUBAOJYLX = ToolMethod.ConfigValue("ZHIFUBAOJYLX", "27");
        private string WEIXINJYLX = ToolMethod.ConfigValue("WEIXINJYLX", "28");
        private string HospitalID = ToolMethod.ConfigValue("HospitalID", "8003");
        private string YHHospitalID = ToolMethod.ConfigValue("YHHospitalID", "0598");
        private string YHHosiptalName = ToolMethod.ConfigValue("YHHosiptalName", "");
		/*隐海渠道参数-start*/
        private string PrivateKeyPem = ToolMethod.ConfigValue("PrivateKeyPem", "");
        private string App_Code = "hoslife";
        private string YinHaiURL = ToolMethod.ConfigValue("YinHaiURL", "http://203.0.113.10:9005/xtpt/xaservice/invoke");

        #region 预约排班

        /// <summary>
        /// True only when the setting is exactly "1"; a missing key or any other value leaves it
        /// false.
        /// </summary>
        private bool isYuyuePBZJ = ToolMethod.ConfigValue("YYGHZJPB") == "1";

        #endregion 预约排班

        #region 挂号缴费增加药费

        /// <summary>
        /// Same rule as the flag above: only the exact text "1" enables it.
        /// </summary>
        private bool UpdatePCKCXX = ToolMethod.ConfigValue("UpdatePCKCXX") == "1";

        #endregion 挂号缴费增加药费

        #region 急诊系统费用同步。因缺少接口文档，使用医保费用类别回写。先回写医保数据，然后通过存储过程同步HOSFEILEIBIE字段

        // 费用同步配置参数 (缴费回写医保费用类别)
        private bool isUpdateFeiYongLB = ToolMethod.ConfigValue("ISUPDATEFEIYONGLB") == "1";

        #endregion

        #region 实现“门诊收费时无需再进行类别转换”的需求，但因急诊系统无法修改，只能如此。

        // 费用同步配置参数 (缴费回写医保费用类别),针对无法修改HIS费用的情况(方法类似于急诊的费用同步)
        private bool ChangeYBFYLB = ToolMethod.ConfigValue("ChangeYBFYLB") == "1";

        #endregion

        #endregion 初始化和定义内部参数

        #region 构造函数

        public OSPMenZhen()
        {
            // DBVisitor.ConnectionString is static, so every construction resets it process-wide;
            // YuYueGHJL's ExecuteTable query relies on it.
            SWSoft.Framework.DBVisitor.ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["Connectionstring"];
        }
        #endregion 构造函数

        #region 预约服务

        /// <summary>
        /// 预约挂号提交接口
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        public virtual OSPResult YuYueGH(string inData)
        {
            //1.初始化参数
            I_TranYuYueGH_Req req = inData.ToEntity<I_TranYuYueGH_Req>();
            //0.参数验证
            //1.1必需传2个之外的参数不能为空:
            if (string.IsNullOrEmpty(req.JiuZhenKH) && string.IsNullOrEmpty(req.ZhengJianHM))
            {
                // Either identifier is enough, because the patient query later matches the card
                // against JIUZHENKH or YIBAOKH and the ID number against ZHENGJIANHM.
                return ToolMethod.PackResult(-1003, null, "预约操作：必需就诊卡号或证件号码其一不为空");
            }
            // Any exception thrown by these checks is turned into code -1001 carrying the
            // exception's message, so the first failing field is the one reported.
            try
            {
                ToolMethod.VerifyNullValue("BingRenXM", req.BingRenXM);
                ToolMethod.VerifyNullValue("YiZhouPBID", req.YiZhouPBID);
                ToolMethod.VerifyNullValue("YuYueRQ", req.YuYueRQ.ToString());
                ToolMethod.VerifyNullValue("GuaHaoBC", req.GuaHaoBC);
                ToolMethod.VerifyNullValue("LaiYuan", req.LaiYuan.ToString());
                ToolMethod.VerifyNullValue("KeShiDM", req.KeShiDM);
                ToolMethod.VerifyNullValue("DianHua", req.DianHua);
            }
            catch (Exception ex)
            {
                return ToolMethod.PackResult(-1001, null, ex.Message);
            }

            //1.2医生代码未传入转换为 "*"
            req.YiShengDM = string.IsNullOrEmpty(req.YiShengDM) ? "*" : req.YiShengDM;

            //1.3挂号班次只允许为‘1’或‘2’之一
            if (req.GuaHaoBC != "1" && req.GuaHaoBC != "2")
            {
                // Only "1" and "2" pass; later "1" becomes the session prefix "S" and every other
                // value becomes "X", so this check keeps that mapping to two cases.
                return ToolMethod.PackResult(-1004, null, "预约操作：上下午有误,传入非指定值1或2");
            }

            //1.4验证预约时间必须大于当天日期
            if (req.YuYueRQ <= DateTime.Now.Date)
            {
                return ToolMethod.PackResult(-1005, null, "预约操作：预约日期必需大于操作当天日期");
            }

            //1.5预约在就诊日的前一天的截止时间(当然超出也无法提交了)
            string resEndTime = ToolMethod.ConfigValue("ResEndTime", "16:00");
            // Cutoff applies when the visit date is tomorrow. Both clock times are parsed as
            // today's date, so only hour and minute are compared, e.g. 16:05 vs "16:00" gives >= 0
            // and rejects.
            if (!string.IsNullOrEmpty(resEndTime) && DateTime.Now.Date.AddDays(1) == req.YuYueRQ.Date && System.DateTime.Compare(Convert.ToDateTime(DateTime.Now.ToString("HH:mm")), Convert.ToDateTime(resEndTime)) >= 0)
            {
                return ToolMethod.PackResult(-1006, null, string.Format("预约操作：预约在就诊日{0}的前一天{1}时已截止，已无法预约", req.YuYueRQ.ToString(), resEndTime));
            }

            //1.6只允许预约配置文件中定义天数之内的号源
            string resDays = ToolMethod.ConfigValue("ResDays", "7");
            // The limit includes the current time of day: with ResDays "7" at 10:00 on day D, a
            // date of D+7 at midnight passes and D+8 is rejected. A non-numeric ResDays makes
            // Convert.ToInt32 throw here, outside any catch.
            if (req.YuYueRQ > DateTime.Now.AddDays(Convert.ToInt32(resDays)))
            {
                return ToolMethod.PackResult(-1007, null, string.Format("预约操作：只能预约{0}天之内的号源", resDays));
            }

            // Accumulates the pipe-delimited record for the stored procedure; its field order must
            // match what the procedure parses.
            string jiaoYiZFC = "";
            // Left empty because the taken-slot query below has no bind variables.
            List<DbParameter> paramL = new List<DbParameter>();

            //1.7(当前时间往前推1天及之后)已预约的预约号不提交，避免重复预约或多人预约一个号源
            string data_sql = " select * from v_YGUAHAOHYXX_mcp where JIUZHENSJ>sysdate-1";
            // Loads every booking whose visit time is later than one day ago, and the match is
            // then done in memory.
            var yuYueList = DbAccess.ExecuteList<DB_YGHHYXX>(data_sql, paramL.ToArray());

            // A slot counts as taken when sequence number, session, schedule id, doctor and visit
            // date all match; an empty doctor code on the row is read as "*", the same default
            // applied to the request above, so unassigned-doctor slots compare equal.
            var entity = yuYueList.Where(o => o.GUAHAOXH == req.GuaHaoXH && o.GUAHAOBC.ToString() == req.GuaHaoBC && o.PAIBANID == req.YiZhouPBID
            && (string.IsNullOrEmpty(o.GUAHAOYSGH) ? "*" : o.GUAHAOYSGH) == req.YiShengDM && o.JIUZHENSJ.Date == req.YuYueRQ.Date).FirstOrDefault();
            if (entity != null) //验证是否已有记录,返回错误了
            {
                // Code -1008 names the sequence number so the caller can pick another slot.
                return ToolMethod.PackResult(-1008, null, string.Format("预约操作：挂号序号{0}已被预约,请重新选择", req.GuaHaoXH));
            }

            ///查询患者信息
            string bingRenSQL = "SELECT * FROM V_BINGRENXX_MCP  A    where A.JIUZHENKH=:PARM_JIUZHENKH or  A.YIBAOKH=:PARM_JIUZHENKH or A.ZHENGJIANHM=:PARM_ZHENGJIANHM ";
            List<DbParameter> bingrenParamL = new List<DbParameter>();
            // The same card number is matched against both JIUZHENKH and YIBAOKH, and the ID
            // number against ZHENGJIANHM, so a request carrying only ZhengJianHM finds the
            // patient it names.
            bingrenParamL.Add(DbAccess.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, req.JiuZhenKH, ParameterDirection.Input));
            bingrenParamL.Add(DbAccess.CreateParameter(":PARM_ZHENGJIANHM", DbType.AnsiString, req.ZhengJianHM, ParameterDirection.Input));
            // Several patients can match; both branches below use only the first row.
            IList<Db_BingRenXX> bingrenD = DbAccess.ExecuteList<Db_BingRenXX>(bingRenSQL, bingrenParamL.ToArray());
            if (bingrenD.Count == 0)
            {
                //创建患者信息
                jiaoYiZFC = "";
                // New-patient branch: the string starts with an empty patient-id field, and the
                // patient is created from the request's name, ID number and phone.
                jiaoYiZFC += "|";//17位医保卡编号
                jiaoYiZFC += "|";//14位社保卡号
                jiaoYiZFC += "|" + req.BingRenXM;//姓名
                jiaoYiZFC += "|";//性别
                jiaoYiZFC += "|" + req.ZhengJianHM;//身份证
                jiaoYiZFC += "|";//出生日期
                jiaoYiZFC += "|";//婚姻状况
                jiaoYiZFC += "|";//职业代码
                jiaoYiZFC += "|";//国籍
                jiaoYiZFC += "|";//民族
                jiaoYiZFC += "|";//既往史
                jiaoYiZFC += "|";//过敏史
                jiaoYiZFC += "|";//家庭地址
                jiaoYiZFC += "|";//联系电话
                jiaoYiZFC += "|" + req.DianHua;//联系人
                jiaoYiZFC += "|";//关系代码
                jiaoYiZFC += "|" + req.DianHua;//联系人电话
                // Session field, for example GuaHaoBC "1" with schedule "123" gives "S123".
                jiaoYiZFC += "|" + (req.GuaHaoBC == "1" ? "S" : "X") + req.YiZhouPBID;//场次/时段
                jiaoYiZFC += "|2"; //号源类型为2表示预约号源
                // The validated booking date YuYueRQ is the visit date.
                jiaoYiZFC += "|" + req.YuYueRQ.ToString("yyyy-MM-dd");//日期
                // This branch writes a fixed 1, while the existing-patient branch reads YUYUEGHLX
                // with a default of "1".
                jiaoYiZFC += "|1";//时间,预约挂号默认为1-普通，赋值1
                jiaoYiZFC += "|" + req.LaiYuan.ToString();//挂号途径
                jiaoYiZFC += "|" + req.GuaHaoXH;//挂号序号
                jiaoYiZFC += "|";//保留
                jiaoYiZFC += "|";//保留
                jiaoYiZFC += "|" + CAOZUOYDM;//操作员-控制参数
                jiaoYiZFC += "|" + string.Empty;//预存金额
                jiaoYiZFC += "|" + req.DianHua;//手机号码
            }
            else //存在患者信息(根据查询患者信息字符串)
            {
                // Existing-patient branch: identity fields come from the stored record, but the
                // name and both phone fields come from the request.
                jiaoYiZFC = bingrenD.FirstOrDefault().BINGRENID;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().JIUZHENKH;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().YIBAOKH;
                jiaoYiZFC += "|" + req.BingRenXM;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().XINGBIE;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().ZHENGJIANHM;
                // A null birth date converts to DateTime.MinValue and is sent as "0001-01-01".
                jiaoYiZFC += "|" + Convert.ToDateTime(bingrenD.FirstOrDefault().CHUSHENRQ).ToString("yyyy-MM-dd");
                jiaoYiZFC += "|";//民族
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().HUNYIN;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().ZHIYE;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().GUOJI;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().MINZU;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().JIWANGSHI;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().GUOMINSHI;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().JIATINGDZ;
                jiaoYiZFC += "|" + req.DianHua;
                jiaoYiZFC += "|" + bingrenD.FirstOrDefault().LIANXIREN;
                jiaoYiZFC += "|" + req.DianHua;
                jiaoYiZFC += "|" + (req.GuaHaoBC == "1" ? "S" : "X") + req.YiZhouPBID;
                jiaoYiZFC += "|2";//NiaoYuanLB,2预约挂号
                jiaoYiZFC += "|" + req.YuYueRQ.ToString("yyyy-MM-dd");
                jiaoYiZFC += "|" + ToolMethod.ConfigValue("YUYUEGHLX", "1");//时间,预约挂号默认为1-普通，赋值1
                jiaoYiZFC += "|" + req.LaiYuan.ToString();//挂号途径
                jiaoYiZFC += "|" + req.GuaHaoXH;//挂号序号
                jiaoYiZFC += "|";//保留
                jiaoYiZFC += "|";//保留
                jiaoYiZFC += "|" + CAOZUOYDM;//操作员-控制参数
                jiaoYiZFC += "|" + string.Empty;//预存金额
                jiaoYiZFC += "|" + req.DianHua;//手机号码
            }
            // The context's transaction covers only the procedure call, so the procedure's writes
            // commit or roll back together.
            using (AdapterContext_HisDb dbContext = new AdapterContext_HisDb())
            {
                var dbContextTransaction = dbContext.Database.BeginTransaction();
                // Once committed, the booking stands and is not rolled back.
                bool committed = false;
                try
                {
                    LogUtils.Debug("@PRM_JIAOYIZFC" + jiaoYiZFC);
                    var para_JiaoYiZFC = dbContext.CreateParameter(dbContext, "@PRM_JIAOYIZFC", DbType.AnsiString, jiaoYiZFC, ParameterDirection.Input);
                    // PRM_APPCODE is registered as an output, but only PRM_DATABUFFER is read
                    // afterwards.
                    var para_AppCode = dbContext.CreateParameter(dbContext, "@PRM_APPCODE", DbType.Int32, -1, ParameterDirection.Output);
                    // Padding to 200 characters sizes the output buffer the procedure writes its
                    // reply into.
                    var para_DataBuffer = dbContext.CreateParameter(dbContext, "@PRM_DATABUFFER", DbType.AnsiString, string.Empty.PadRight(200), ParameterDirection.Output);
                    var cmd = dbContext.ExeProcedure(dbContext, "PKG_MZ_YUYUE.PRC_GY_TIJIAOYUYUEXX", para_JiaoYiZFC, para_AppCode, para_DataBuffer);
                    //2.验证参数
                    if (para_DataBuffer.Value.ToString().Split('|')[0].ToUpper() != "OK")
                    {
                        // Any first field other than "OK" (case-insensitive) rolls back and
                        // returns the whole reply text as the error message with code -4004.
                        dbContextTransaction.Rollback();
                        return ToolMethod.PackResult(-4004, null, para_DataBuffer.Value.ToString());
                    }
                    else
                    {
                        // Commit before reading the reply; if the buffer has no second field the
                        // index below throws and the catch leaves the committed booking as it is.
                        dbContextTransaction.Commit();
                        committed = true;
                        I_TranYuYueGH_Rep rep = new I_TranYuYueGH_Rep();
                        // A reply of "OK|A123" gives QuHaoMM "A123".
                        rep.QuHaoMM = para_DataBuffer.Value.ToString().Split('|')[1];
                        return ToolMethod.PackResult(1, ToolMethod.ToJson(rep), null);
                    }
                }
                catch (Exception ex)
                {
                    // Rolls back only when the exception came before the commit, for example from
                    // the procedure call itself.
                    if (!committed)
                        dbContextTransaction.Rollback();
                    return ToolMethod.PackResult(-4004, null, ex.Message);
                }
            }
        }

        /// <summary>
        /// 预约挂号记录查询接口
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        public virtual OSPResult YuYueGHJL(string inData)
        {
            // Only JiuZhenKH from the request is used to select the rows.
            I_TranYuYueJL_Req req = inData.ToEntity<I_TranYuYueJL_Req>();

            List<I_TranYuYueJL_Resp> list = new List<I_TranYuYueJL_Resp>();

            string realJiuZhenKH = string.Empty;
            if (!string.IsNullOrEmpty(req.JiuZhenKH))
            {
                // Converted through ChangeJiuZhenKH with "0"; an empty result falls back to the
                // card number as given.
                realJiuZhenKH = ChangeJiuZhenKH(req.JiuZhenKH, "0");
                if (string.IsNullOrEmpty(realJiuZhenKH))
                {
                    realJiuZhenKH = req.JiuZhenKH;
                }
            }

            // Doubling single quotes lets the card sit inside a SQL string literal, so O'B becomes
            // O''B.
            string safeJiuZhenKH = (realJiuZhenKH ?? string.Empty).Replace("'", "''");
            StringBuilder sb = new StringBuilder();
            sb.Append("select * from v_YUYUEXX_mcp");
            // The same value is matched against both the visit card and the insurance card
            // columns.
            sb.Append(" where JiuZhenKH='" + safeJiuZhenKH + "' or YIBAOKH='" + safeJiuZhenKH + "'");
            // Goes through the static DBVisitor, not DbAccess, using the connection string set in
            // the constructor.
            System.Data.DataTable _dataTable = SWSoft.Framework.DBVisitor.ExecuteTable(sb.ToString(), "");
            foreach (DataRow dr in _dataTable.Rows)
            {
                // Each row is converted on its own; a row that throws, such as a non-numeric
                // ZHENLIAOFEI, is logged and skipped while the rest are still returned.
                try
                {
                    I_TranYuYueJL_Resp entity = new I_TranYuYueJL_Resp()
                    {
                        JiuZhenJLID = dr["JiuZhenJLID"].ToString(),
                        ZhenLiaoFei = Convert.ToDecimal(dr["ZHENLIAOFEI"].ToString()),
                        GuaHaoID = dr["GuaHaoID"].ToString(),
                        GuaHaoXH = dr["GuaHaoXH"].ToString(),
                        QuHaoMM = dr["QuHaoMM"].ToString(),
                        KeShiDM = dr["KeShiDM"].ToString(),
                        KeShiMC = dr["KeShiMC"].ToString(),
                        YiShengDM = dr["YiShengDM"].ToString(),
                        YiShengXM = dr["YiShengXM"].ToString(),
                        JiuZhenKH = dr["JiuZhenKH"].ToString(),
                        JiuZhenKLX = dr["JiuZhenKLX"].ToString(),
                        JiuZhenSJ = dr["JiuZhenSJ"].ToString().Trim(),
                        JiuZhenDD = dr["JiuZhenDD"].ToString(),
                        ZhuangTai = Convert.ToInt16(BasicMethod.GetNull(dr["ZhuangTai"], "4")),
                    };
                    list.Add(entity);
                }
                catch (Exception ex)
                {
                    // Only the stack trace is logged, not the row's contents.
                    LogUnitOSP.Error(ex.StackTrace);
                }
            }
            if (list.Count == 0)
            {
                // Reached when no rows matched or every row failed conversion; the message shows
                // the card as sent, not the converted one.
                return ToolMethod.PackResult(-1001, null, "根据就诊记录卡号[" + req.JiuZhenKH + "]查询不到预约挂号信息!");
            }

            // On success the list is serialized to JSON as the result data, with no error message.
            return ToolMethod.PackResult(1, Brivivia.CSPAdapter.Common.ToolMethod.ToJson(list), null);
        }

        #endregion 预约服务
    }
}
