/*
 * Registers a patient against a day schedule slot and returns the registration with its fee items
 * as JSON inside an OSPResult. GuaHaoHis4 checks the request, maps the card number to the
 * hospital's form and confirms that the patient exists and that the name matches. For a later date
 * it checks that the weekly schedule exists, and for every date that the day schedule's chosen
 * session is open. It then passes a pipe-joined message to a stored procedure under a transaction
 * and commits. After the commit it reads the registration ID and item IDs from the reply and loads
 * the item rows. Each failure returns a negative code with a message, and success returns code 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.Common;
using MediMCP.Entity.General;
using MediMCP.Entity.General.Entity;
using System.Data.Common;
using Brivivia.CSPAdapter.ORM;
using System.Data;
using Brivivia.CSPAdapter.Entity;

namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    public partial class OSPMenZhen : OSPBase
    {
        OSPResult GuaHaoHis4(I_TranGuaHaoFK_Req req)
        {
            OSPResult result = null;

            #region 验证参数
            try
            {
                ToolMethod.VerifyNullValue("JiuZhenRQ", req.JiuZhenRQ.ToString());
                ToolMethod.VerifyNullValue("JiuZhenKH", req.JiuZhenKH);
                ToolMethod.VerifyNullValue("GuaHaoBC", req.GuaHaoBC);
                ToolMethod.VerifyNullValue("YiZhouPBID", req.YiZhouPBID);
                ToolMethod.VerifyNullValue("DangTianPBID", req.DangTianPBID);
                ToolMethod.VerifyNullValue("KeShiDM", req.KeShiDM);
            }
            catch (Exception ex)
            {
                // Any exception raised by the checks above is turned into code -1001, carrying
                // that exception's message.
                return result = ToolMethod.PackResult(-1001, null, ex.Message);
            }
            #endregion

           string HospID_ChangeJK = "";
            if (!string.IsNullOrEmpty(req.JiuZhenKH))
            {
                // The converted card number is used for every later lookup and for the procedure
                // message. When conversion yields nothing, the card number as given is used
                // instead.
                HospID_ChangeJK = ChangeJiuZhenKH(req.JiuZhenKH,"0");
                if (string.IsNullOrEmpty(HospID_ChangeJK))
                    HospID_ChangeJK = req.JiuZhenKH;
            }
            // This writes back into the caller's request object, not a local copy.
            if (string.IsNullOrEmpty(req.YiShengDM))
                req.YiShengDM = "*";

            // Only the exact strings "1" and "2" pass; values such as " 1" or "01" are rejected
            // with -1004.
            if (!(req.GuaHaoBC == "1" || req.GuaHaoBC == "2"))
                return result = ToolMethod.PackResult(-1004, null, "挂号操作：上下午有误,传入非指定值1或2");



            using (AdapterContext_HisDb db = new AdapterContext_HisDb())
            {
                var trans = db.Database.BeginTransaction();
                // Once committed, the registration stands and is not rolled back.
                bool committed = false;
                var paramsList = new List<DbParameter>();
                paramsList.Add(DbAccess.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, HospID_ChangeJK, ParameterDirection.Input));
                string SQL_BingRen = "SELECT * FROM V_BINGRENXX_MCP  A    where A.JIUZHENKH=:PARM_JIUZHENKH ";

                var BingRenList = DbAccess.ExecuteList<Db_BingRenXX>(SQL_BingRen, paramsList.ToArray());
                if (BingRenList.Count == 0)
                    return result = ToolMethod.PackResult(-3002, null, "挂号操作：根据传入的就诊卡号未找到相关病人信息");

                // When several rows share the card number, only the first is used.
                var BingRen = BingRenList.FirstOrDefault();

                // The comparison is exact and ordinal, so a difference in case or a trailing space
                // fails with -2002.
                if (BingRen.XINGMING != req.BingRenXM)
                    return result = ToolMethod.PackResult(-2002, null, "挂号操作：根据传入的病人姓名与医院病人姓名不一致");


                int RegControlNums = Convert.ToInt32(ToolMethod.ConfigValue("RegControlNums", "3"));
                // Without a requested date, today is used, so the weekly schedule check below is
                // skipped.
                var jiuzhenrq = DateTime.Now;
                if (req.JiuZhenRQ != null)
                {
                    jiuzhenrq = req.JiuZhenRQ.Value;
                }

                IList<Db_YiYuanDTPBXX> TianPB;
                // Dates are compared, so any later day, however near, triggers the weekly schedule
                // check.
                if (jiuzhenrq.Date.Subtract(DateTime.Today).Days > 0)//不是当天
                {
                    paramsList.Clear();
                    paramsList.Add(DbAccess.CreateParameter(":PARM_YIZHOUPBID", DbType.AnsiString, req.YiZhouPBID, ParameterDirection.Input));
                    string SQL_YiZhouPB = " SELECT * FROM V_YIYUANYZPBXX_MCP WHERE YIZHOUPBID=:PARM_YIZHOUPBID ";
                    var YiZhouPB = DbAccess.ExecuteList<Db_YiYuanYZPBXX>(SQL_YiZhouPB, paramsList.ToArray());
                    // Only the weekly schedule's existence is checked here; its rows are not read
                    // further.
                    if (YiZhouPB.Count == 0)
                        return result = ToolMethod.PackResult(-3005, null, "挂号操作：根据一周Id未找到一周排班数据");

                }

                //当天排班日期信息
                paramsList.Clear();
                paramsList.Add(DbAccess.CreateParameter(":PARM_DANGTIANPBID", DbType.AnsiString, req.DangTianPBID, ParameterDirection.Input));

                string SQL_TianPB = " SELECT * FROM V_YIYUANDTPBXX_MCP  WHERE DANGTIANPBID=:PARM_DANGTIANPBID ";

                // The day schedule is looked up for every date, and only its first row's session
                // markers are checked.
                TianPB = DbAccess.ExecuteList<Db_YiYuanDTPBXX>(SQL_TianPB, paramsList.ToArray());
                if (TianPB.Count == 0)
                    return result = ToolMethod.PackResult(-3005, null, "挂号操作：根据当天Id未找到当天排班数据");
                // The given day schedule is checked; -1 in the morning or afternoon slot means
                // that session is closed.
                if (req.GuaHaoBC == "1" && TianPB.FirstOrDefault().DANGTIANSWXH == -1)
                    return result = ToolMethod.PackResult(-2022, null, "挂号操作：该日期上午已停诊");
                if (req.GuaHaoBC == "2" && TianPB.FirstOrDefault().DANGTIANXWXH == -1)
                    return result = ToolMethod.PackResult(-2022, null, "挂号操作：该日期下午已停诊");

                try
                {
                       // The stored procedure takes one '|'-delimited message; field order is
                       // positional, so inserting or reordering fields shifts every later value.
                       // The session flag maps GuaHaoBC "1" (morning) to "0" and "2" (afternoon)
                       // to "1".
                       string msg = BingRen.BINGRENID + "|" + req.DangTianPBID + "|" + CAOZUOYDM + "|" + CAOZUOYXM + "|" + (req.GuaHaoBC == "1"?"0":"1")  + "|" + DateTime.Now.ToString() + "|" + DateTime.Now.ToString("yyyyMMddHHmmss") + "|" + HospID_ChangeJK+ "|1|10|" + string.Empty + "|16|";
                    // Names such as CAOZUOYDM and CAOZUOYXM are class members, and their values go
                    // into the message in the positions shown above.
                    DbParameter msgParam = db.CreateParameter(db, "@PRM_MSG", DbType.AnsiString, msg, ParameterDirection.Input);
                    DbParameter resultCode = db.CreateParameter(db, "@PRM_APPCODE", DbType.Int32, -1, ParameterDirection.Output);
                    // The output buffer starts as 200 spaces, and the procedure's reply replaces
                    // it before being parsed below.
                    DbParameter StrResult = db.CreateParameter(db, "@PRM_OUTBUFFER", DbType.AnsiString, String.Empty.PadRight(200), ParameterDirection.Output);

                    DbCommand cmd = db.ExeProcedure(db, "PKG_GY_YINYIJK.PRC_GUAHAOZFDS", msgParam, resultCode, StrResult);
                    // Only an exact text of "-1" counts as failure, and the procedure's own reply
                    // text is returned with -4004. Any other code goes on to the commit.
                    if (resultCode.Value.ToString() == "-1")
                    {
                        trans.Rollback();
                        return result = ToolMethod.PackResult(-4004, null, StrResult.Value.ToString());
                    }
                    // The procedure runs on this context, so committing here makes the
                    // registration final before the reply is parsed.
                    trans.Commit();
                    committed = true;

                    I_TranGuaHaoFK_Rep Rep = new I_TranGuaHaoFK_Rep();
                    string[] arry = StrResult.Value.ToString().Split('|');
                    // The reply buffer is also '|'-delimited; index 8 is the registration ID and
                    // index 5 the fee item IDs. A reply with fewer than nine fields throws here,
                    // after the commit, and the catch then leaves the committed registration as
                    // it is.
                    string GUAHAOID = arry[8];
                    #region 组装医保挂号信息
                    paramsList.Clear();
                    paramsList.Add(DbAccess.CreateParameter(":PARM_GUAHAOID", DbType.AnsiString, GUAHAOID, ParameterDirection.Input));
                    string SQL_GuaHao = " SELECT * FROM V_GUAHAO2_MCP WHERE GUAHAOID=:PARM_GUAHAOID ";
                    IList<DB_GUAHAO2> TranGuaHao;
                    TranGuaHao = DbAccess.ExecuteList<DB_GUAHAO2>(SQL_GuaHao, paramsList.ToArray());
                    // The registration ID comes straight from the reply, and GuaHaoXH is left
                    // empty.
                    Rep.GuaHaoID = GUAHAOID;
                    Rep.GuaHaoXH = "";
                    #endregion
                    #region 挂号回参医保型
                    String StrYiJiID = string.Empty;
                    // Several item IDs arrive joined by '^'. For example, "A^B" gives two IDs, and
                    // a field with no '^' gives one.
                    string[] YiJIIDList = arry[5].Split('^');//医嘱ID可能会多个
                    int YiJiIndex = 0;
                    // This builds one numbered placeholder per ID. Two IDs give
                    // ":PARM_YIJIID0,:PARM_YIJIID1", which must match the names bound by index in
                    // the loop below.
                    foreach (var One in YiJIIDList)
                    {
                        string ParamName = ":PARM_YIJIID" + YiJiIndex++;
                        if (string.IsNullOrEmpty(StrYiJiID))
                            StrYiJiID = ParamName;
                        else
                            StrYiJiID = StrYiJiID + "," + ParamName;
                    }

                    paramsList.Clear();
                    // Each parameter's name suffix k is the ID's position, so placeholder i is
                    // bound to YiJIIDList[i].
                    for (int k = 0; k < YiJIIDList.Length; k++)
                        paramsList.Add(DbAccess.CreateParameter(":PARM_YIJIID" + k, DbType.AnsiString, YiJIIDList[k], ParameterDirection.Input));
                    SQL_GuaHao = " SELECT * FROM V_BINGRENYIJIK1_MCP " + string.Format(" WHERE YIJIID IN ({0})", StrYiJiID);
                    IList<Db_BingRenYIJIK1> TranBinRenYiJi1;
                    TranBinRenYiJi1 = DbAccess.ExecuteList<Db_BingRenYIJIK1>(SQL_GuaHao, paramsList.ToArray());
                    // The second query gets its own parameter instances, built with the same names
                    // and order as the placeholder list.
                    paramsList.Clear();
                    for (int k = 0; k < YiJIIDList.Length; k++)
                        paramsList.Add(DbAccess.CreateParameter(":PARM_YIJIID" + k, DbType.AnsiString, YiJIIDList[k], ParameterDirection.Input));
                    SQL_GuaHao = " SELECT * FROM V_BINGRENYIJIK2_MCP  " + string.Format(" WHERE YIJIID IN ({0})", StrYiJiID);
                    IList<Db_BingRenYIJIK2> TranBinRenYiJi2;
                    TranBinRenYiJi2 = DbAccess.ExecuteList<Db_BingRenYIJIK2>(SQL_GuaHao, paramsList.ToArray());

                    List<I_MenZhenYJ> list = null;
                    // Only the second view's rows make up the reply list. If that query returns
                    // null, MenZhenYJList stays null.
                    if (TranBinRenYiJi2 != null)
                        list = TranBinRenYiJi2.Select(s => new I_MenZhenYJ
                                                            {
                                                                YiJiID = s.YIJIID,
                                                                GuaHaoID = GUAHAOID,
                                                                JiuZhenKH = req.JiuZhenKH,
                                                                JiuZhenJLID = "-1",

                                                                DanJia = s.JIESUANJE,
                                                                JinE = s.JIESUANJE,
                                                                ShuLiang = s.XIANGMUSL,
                                                                QiangZhiZFBZ = "0",

                                                                ZhenLiaoGLDM = s.XIANGMUGLDM,
                                                                ZhenLiaoGLMC = s.XIANGMUGLMC,
                                                                ZhenLiaoDM = s.XIANGMUDM,
                                                                ZhenLiaoMC = s.XIANGMUMC,
                                                                ZiFuBL = 1,

                                                                ZiFeiJE = 0,
                                                                ZiFuJE = 0,
                                                                ZiLiJE = 0
                                                            }).ToList<I_MenZhenYJ>();
                    Rep.MenZhenYJList = list;
                    #endregion
                    // Success is code 1, and the response object is serialised to JSON as the
                    // payload.
                    return result = ToolMethod.PackResult(1, ToolMethod.ToJson(Rep));
                }
                catch (Exception ex)
                {
                    // The full exception text, including the stack trace, is logged, while the
                    // caller receives only the message.
                    LogUtils.Error("医保扣款异常：" +ex.ToString());
                    // The rollback runs only before the commit. A failure while parsing or loading
                    // items leaves the registration in place yet still reports -4004.
                    if (!committed)
                        trans.Rollback();
                  // This reuses -4004, the same code as a procedure failure, so the caller tells
                  // the two apart only by the message.
                  return  result = ToolMethod.PackResult(-4004, null, ex.Message);
                }
            }
        }
    }
}
