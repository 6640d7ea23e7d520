/*
 * Handles three outpatient operations on a partial OSPMenZhen class. Each one turns its input
 * string into a request object with ToEntity and answers through ToolMethod.PackResult, where 1 is
 * success and each negative code names the check that failed. YuYueTH and GuaHaoTH first read
 * views through DbAccess to reject invalid cases. They then open a transaction on an
 * AdapterContext_HisDb and call a stored procedure, rolling back when its output app code is -1.
 * GUAHAOCL checks a requested slot against today's taken slots before handing off to GuaHaoFkHis4
 * or GuaHaoHis4. GUAHAOYCL builds a fee preview from shift rows read through a separate ZJHIS
 * accessor and writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.ORM;
using System.Data;
using System.Data.Common;
using MediMCP.Entity.General;
using Brivivia.CSPAdapter.Entity.DBEntity_MenZhen;
using Brivivia.CSPAdapter.Entity;

namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    public partial class OSPMenZhen : OSPBase
    {
        #region 预约退号


        /// <summary>
        /// Validation and lookups all run before any transaction is opened, so every early return
        /// leaves the database untouched. Only the stored procedure call runs inside the
        /// transaction, which is committed on success and rolled back on an app code of -1 or on
        /// any exception.
        /// </summary>
        public virtual OSPResult YuYueTH(string inData)
        {
          
          
            I_TranYuYueTH_Req req = inData.ToEntity<I_TranYuYueTH_Req>();

            LogUtils.Info("预约退号：1");
            #region 参数校验

            try
            {
                // Any exception from VerifyNullValue becomes a -1001 result carrying its message,
                // so a missing QuHaoMM stops the call before any query runs.
                ToolMethod.VerifyNullValue("QuHaoMM", req.QuHaoMM);
            }
            catch (Exception ex)
            {
                return ToolMethod.PackResult(-1001, null, ex.Message);
            }
            #endregion

            #region 获取预约信息

            List<DbParameter> listPrmJG = new List<DbParameter>();
            // QuHaoMM is bound as a parameter and matched against YUYUEHAO rather than being
            // concatenated into the SQL text.
            listPrmJG.Add(DbAccess.CreateParameter(":PARM_QUHAOMM", DbType.AnsiString, req.QuHaoMM, ParameterDirection.Input));
            string sql = " SELECT * FROM V_BINGRENMZGHYYXX_MCP WHERE YUYUEHAO=:PARM_QUHAOMM ";
            LogUtils.Info("预约退号_取预约信息sql" + sql);
            var listYY = this.DbAccess.ExecuteList<Db_BingRenGHYYXX>(sql, listPrmJG.ToArray());
            LogUtils.Info("预约退号_取预约信息成功");
            // Only the first matching row is inspected. ZHUANGTAI "1" gives -2007, "-1" gives
            // -2008, and any other status continues.
            if (listYY.Count == 0)
                return ToolMethod.PackResult(-3001, null, "预约取消操作：未找到需要取消预约的信息");
            if (listYY.FirstOrDefault().ZHUANGTAI == "1")
                return ToolMethod.PackResult(-2007, null, "预约取消操作：需要取消的预约信息已被取号");
            else if (listYY.FirstOrDefault().ZHUANGTAI == "-1")
                return ToolMethod.PackResult(-2008, null, "预约取消操作：需要取消预约的信息已被取消");

            //配置允许在就诊日取消预约并在窗口取费退号。
            if (ToolMethod.ConfigValue("AllowResCanelOnVisitDate", "0") == "1")
            {
                // With the setting at "1", a reservation whose YUYUERQ1 is at or before the
                // current time is refused with -2009. With the default "0", no date check is made.
                if (listYY.FirstOrDefault().YUYUERQ1 <= DateTime.Now)
                    return ToolMethod.PackResult(-2009, null, "预约取消操作：该预约已到就诊日不允许取消，需要到窗口处理");
            }
            #endregion

            LogUtils.Info("预约退号：开启数据库事务");
            #region 调用存储过程退号
            using (AdapterContext_HisDb db = new AdapterContext_HisDb())
            {
                // The stored procedure below is called through the same db object whose
                // transaction is committed or rolled back here.
                var tran = db.Database.BeginTransaction();

                try
                {
                    #region 调用存储过程
                    DbParameter pYuYueHao = db.CreateParameter(db, "@Prm_YuYueHao", DbType.AnsiString, req.QuHaoMM, ParameterDirection.Input);
                    DbParameter pAppCode = db.CreateParameter(db, "@Prm_AppCode", DbType.Int32, -1, ParameterDirection.Output);
                    // The output buffer is pre-filled with 8000 spaces, giving the output
                    // parameter an initial length for the procedure's message text. That text
                    // becomes the -4004 message on failure.
                    DbParameter pDataBuffer = db.CreateParameter(db, "@Prm_DataBuffer", DbType.AnsiString, "".PadRight(8000), ParameterDirection.Output);
                    //调用退号
                    DbCommand cmd = db.ExeProcedure(db, "PKG_MZ_YUYUE.PRC_GY_QUXIAOYY", pYuYueHao, pAppCode, pDataBuffer);
                    // Only an app code of exactly "-1" counts as failure. If the procedure leaves
                    // the output untouched, the initial -1 remains and the call is treated as
                    // failed.
                    if (pAppCode.Value.ToString() == "-1")
                    {
                        tran.Rollback();
                        return ToolMethod.PackResult(-4004, null, pDataBuffer.Value.ToString());
                    }
                    #endregion

                    tran.Commit();
                    return ToolMethod.PackResult(1, null, null);
                }
                catch (Exception ex)
                {
                    // An exception from the call is reported as -4004 with its message, after the
                    // rollback.
                    tran.Rollback();
                    return ToolMethod.PackResult(-4004, null, ex.Message);
                }
            }
            #endregion
        }

        #endregion

        #region 退号

        /// <summary>
        /// Runs a chain of checks outside the transaction: registration row, card and name match,
        /// visit flag, patient, first-table rows and second-table rows. Only when all pass does it
        /// call the withdrawal procedure inside a transaction on db.
        /// </summary>
        public virtual OSPResult GuaHaoTH(string inData)
        {
            // A JIUZHENBZ equal to this value blocks withdrawal with -2015.
            int yiJiuZhenBZ = 1;

            I_TranGuaHaoTH_Req req = inData.ToEntity<I_TranGuaHaoTH_Req>();
            #region 参数校验

            try
            {
                ToolMethod.VerifyNullValue("BingRenXM", req.BingRenXM);
                ToolMethod.VerifyNullValue("JiuZhenKH", req.JiuZhenKH);
            }
            catch (Exception ex)
            {
                return ToolMethod.PackResult(-1001, null, ex.Message);
            }
            #endregion

            string realJiuZhenKH = string.Empty;
            if (!string.IsNullOrEmpty(req.JiuZhenKH))
            {
                // The result of ChangeJiuZhenKH with "0" is used when it is non-empty; an empty
                // result falls back to the card number as sent. realJiuZhenKH is used only for the
                // patient lookup.
                realJiuZhenKH = ChangeJiuZhenKH(req.JiuZhenKH, "0");
                if (string.IsNullOrEmpty(realJiuZhenKH))
                {
                    realJiuZhenKH = req.JiuZhenKH;
                }
            }
            using (AdapterContext_HisDb db = new AdapterContext_HisDb())
            {
                #region 挂号记录主记录数据校验
                // When no GuaHaoID is sent, QuHaoMM is used as the registration id, so either
                // field can identify the record.
                if (string.IsNullOrEmpty(req.GuaHaoID)) req.GuaHaoID = req.QuHaoMM;
                //主挂号数据

                List<DbParameter> listPrm = new List<DbParameter>();
                listPrm.Add(DbAccess.CreateParameter(":PARM_GUAHAOID", DbType.AnsiString, req.GuaHaoID, ParameterDirection.Input));
                string sql = " SELECT * FROM V_BINGRENMZGHDSXX_MCP WHERE GUAHAOID=:PARM_GUAHAOID ";
                var list = DbAccess.ExecuteList<Db_BingRenGHXX>(sql, listPrm.ToArray());
                Db_BingRenGHXX renGHXX = list.FirstOrDefault();
                if (renGHXX == null)
                    return ToolMethod.PackResult(-3005, null, "退号操作：根据挂号Id未找到挂号数据");
                // The stored card number is compared with the card number as sent, not with
                // realJiuZhenKH. Both this and the name check are exact ordinal string
                // comparisons.
                if (renGHXX.JIUZHENKH != req.JiuZhenKH)
                    return ToolMethod.PackResult(-2013, null, "退号操作：就诊卡号不符，不允许退号");
                if (renGHXX.BINGRENXM != req.BingRenXM)
                    return ToolMethod.PackResult(-2014, null, "退号操作：病人姓名不符，不允许退号");

                if (renGHXX.JIUZHENBZ == yiJiuZhenBZ)
                    return ToolMethod.PackResult(-2015, null, "退号操作：此挂号记录已就诊，不允许退号");
                //病人数据
                sql = @"SELECT * FROM V_BINGRENXX_MCP  A    where A.JIUZHENKH=:PARM_JIUZHENKH ";
                // The same list is cleared and refilled before each query, so only the current
                // statement's parameters are passed.
                listPrm.Clear();
                listPrm.Add(DbAccess.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, realJiuZhenKH, ParameterDirection.Input));
                var renXX = DbAccess.ExecuteList<Db_BingRenXX>(sql, listPrm.ToArray()).FirstOrDefault();
                if (renXX == null)
                    return ToolMethod.PackResult(-3002, null, "退号操作：根据传入的就诊卡号未找到相关病人信息");

                //医生处方主表
                sql = " SELECT * FROM V_BINGRENYIJIK1_MCP  WHERE GUAHAOID=:PARM_GUAHAOID AND  BINGRENID=:PARM_BINGRENID ";
                listPrm.Clear();
                listPrm.Add(DbAccess.CreateParameter(":PARM_GUAHAOID", DbType.AnsiString, req.GuaHaoID, ParameterDirection.Input));
                listPrm.Add(DbAccess.CreateParameter(":PARM_BINGRENID", DbType.AnsiString, renXX.BINGRENID, ParameterDirection.Input));
                var yijiK1List = DbAccess.ExecuteList<Db_BingRenYIJIK1>(sql, listPrm.ToArray()).ToList();
                // No first-table rows for this registration and patient ends the call with -3005.
                if (yijiK1List.Count == 0)
                    return ToolMethod.PackResult(-3005, null, "退号操作：未找到明细费用1数据");
                string yijiIDList = string.Empty;
                List<DbParameter> yijiPrm = new List<DbParameter>();
                // Any row with a SHOUFEIID stops the loop with -2022. Otherwise each YIJIID gets
                // its own numbered parameter; for three rows yijiIDList becomes
                // ":PARM_YIJIID0,:PARM_YIJIID1,:PARM_YIJIID2".
                foreach (var yijiK1 in yijiK1List)
                {
                    if (!string.IsNullOrEmpty(yijiK1.SHOUFEIID))
                    {
                        return ToolMethod.PackResult(-2022, null, "退号操作：已收费的挂号代收记录必须先退费后再退号");
                    }
                    string prmName = ":PARM_YIJIID" + yijiPrm.Count;
                    yijiPrm.Add(DbAccess.CreateParameter(prmName, DbType.AnsiString, Convert.ToString(yijiK1.YIJIID), ParameterDirection.Input));
                    if (string.IsNullOrEmpty(yijiIDList))
                        yijiIDList = prmName;
                    else
                        yijiIDList = yijiIDList + "," + prmName;
                }
                //医生明细子表
                sql = " SELECT * FROM V_BINGRENYIJIK2_MCP  ";
                listPrm.Clear();
                listPrm.AddRange(yijiPrm);
                // Only the generated parameter names are formatted into the SQL, so the ids stay
                // bound as values. yijiIDList is non-empty here because zero rows already returned
                // above.
                sql += string.Format(" WHERE YIJIID IN ({0})", yijiIDList);
                var yijiK2List = DbAccess.ExecuteList<Db_BingRenYIJIK2>(sql, listPrm.ToArray()).ToList();
                if (yijiK2List == null)
                    return ToolMethod.PackResult(-3005, null, "退号操作：未找到明细费用2数据");
                // Any second-table row with REQUESTMODE "1" blocks withdrawal with -2016.
                if (yijiK2List.Where(w => w.REQUESTMODE == "1").Count() > 0)
                    return ToolMethod.PackResult(-2016, null, "退号操作：此挂号记录的检查/检验已做，不允许退号");

                #endregion

                var tran = db.Database.BeginTransaction();
                try
                {
                    #region 明细处理
                    // The procedure takes one '|'-separated message: the registration id, an empty
                    // field, then the fixed user text joined directly to the current time in
                    // yyyy-MM-dd HH:mm:ss, ending with '|'.
                    var pMsg = req.GuaHaoID + "|" + string.Empty + "|DBA|超级用户" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "|";
                    DbParameter pMsg_in = db.CreateParameter(db, "@PRM_MSG", DbType.AnsiString, pMsg, ParameterDirection.Input);
                    DbParameter pAppCode = db.CreateParameter(db, "@PRM_APPCODE", DbType.Int32, -1, ParameterDirection.Output);
                    // The 200 spaces give the output buffer its initial length for the procedure's
                    // message.
                    DbParameter pOutBuffer = db.CreateParameter(db, "@PRM_OUTBUFFER", DbType.AnsiString, "".PadRight(200), ParameterDirection.Output);
                    DbCommand cmd = db.ExeProcedure(db, "PKG_GY_YPTJS.PRC_DSF_GUAHAOTH", pMsg_in, pAppCode, pOutBuffer);
                    // As in YuYueTH, an app code of "-1" rolls back and returns the buffer text
                    // with -4004.
                    if (pAppCode.Value.ToString() == "-1")
                    {
                        tran.Rollback();
                        return ToolMethod.PackResult(-4004, null, pOutBuffer.Value.ToString());
                    }
                    #endregion
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ToolMethod.PackResult(-4004, null, ex.Message);
                }

                // Success is returned only after the commit, outside the try, because the catch
                // already returns on any exception.
                return ToolMethod.PackResult(1, null, null);
            }
        }
        #endregion


        /// <summary>
        /// Rejects the request when the requested slot is among today's taken slots. Otherwise card
        /// type "01" goes to GuaHaoFkHis4 with the raw input, and any other type goes to GuaHaoHis4
        /// with the parsed request.
        /// </summary>
        public virtual OSPResult GUAHAOCL(string inData)
        {
            I_TranGuaHaoFK_Req req = inData.ToEntity<I_TranGuaHaoFK_Req>();

            #region 判断挂号序号是不是已经预约了

            List<DbParameter> listPrm = new List<DbParameter>();

            // The view is read with no parameters. Rows within the last day are loaded and
            // filtered in memory below.
            string sql = " select * from v_YGUAHAOHYXX_mcp where JIUZHENSJ>sysdate-1";


            var list = DbAccess.ExecuteList<DB_YGHHYXX>(sql, listPrm.ToArray());

            #region 取挂号费
            // A row matches on slot number, shift compared as a string, shift id, and a visit date
            // equal to today. The doctor test is skipped when YiShengDM is empty; otherwise an
            // empty GUAHAOYSGH counts as "*", so a YiShengDM of "*" matches rows with no doctor.
            var gh = list.Where(o =>
                                o.GUAHAOXH == req.GuaHaoXH && o.GUAHAOBC.ToString() == req.GuaHaoBC &&
                                o.PAIBANID == req.YiZhouPBID && (string.IsNullOrEmpty(req.YiShengDM) ||
                                (string.IsNullOrEmpty(o.GUAHAOYSGH) ? "*" : o.GUAHAOYSGH) == req.YiShengDM) && o.JIUZHENSJ.Date == DateTime.Today).FirstOrDefault();

            if (gh != null)
            {
                // Before answering -1008, TuiFEi receives a '#'-joined string: current time as
                // yyyyMMddHHmmss, ShangHuDDH, DingDanHao, a literal 1, JinE and LaiYuan. An
                // example is "yyyyMMddHHmmss#M1#D1#1#12.5#3".
                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE.ToString() + "#" + req.MenZhenJYLS.LaiYuan.ToString());
                return ToolMethod.PackResult(-1008, null, string.Format("挂号操作：挂号序号{0}已被预约,请重新选择", req.GuaHaoXH));
            }
            #endregion

            #endregion

            if (req.JiuZhenKLX == "01")
            {
                return GuaHaoFkHis4(inData);
            }
            return GuaHaoHis4(req);
        }


        /// <summary>
        /// After the taken-slot checks, reads shift rows from ZJHIS and returns each row's two fee
        /// items together with their total.
        /// </summary>
        public virtual OSPResult GUAHAOYCL(string inData)
        {
            int one = 1;
            // Shift rows are read through this ZJHIS accessor, while the taken-slot checks use
            // DbAccess.
            DBAccessor zjHisAccess = new DBAccessor("ZJHIS");
            LogUtils.Debug("GUAHAOYCL-->1 :" + inData);
            I_TranGuaHaoPrePay_Req req = inData.ToEntity<I_TranGuaHaoPrePay_Req>();
            LogUtils.Debug("GUAHAOYCL-->2 :");
            #region 判断挂号序号是不是已经预约了
            // Only an empty-string KeShiDM enters this block; a null KeShiDM skips it.
            if (req.KeShiDM == "")
            {
                var noParams = new List<DbParameter>();
                var sql2 = " select * from v_YGUAHAOHYXX_mcp where JIUZHENSJ>sysdate-1";
                Db_BingRenXX takenSlot = DbAccess.ExecuteSingle<Db_BingRenXX>(sql2, noParams.ToArray());
                if (takenSlot != null)
                {
                    return ToolMethod.PackResult(-1008, null, string.Format("挂号操作：挂号序号{0}已被挂掉,请重新选择", req.GuaHaoXH));
                }
            }

            LogUtils.Debug("GUAHAOYCL-->3 :");
            List<DbParameter> listPrm = new List<DbParameter>();

            string sql = " select * from v_YGUAHAOHYXX_mcp where JIUZHENSJ>sysdate-1";


            var list = DbAccess.ExecuteList<DB_YGHHYXX>(sql, listPrm.ToArray());

            #region 取挂号费
            // Uses the same slot match as GUAHAOCL, but a match here returns -1008 without calling
            // TuiFEi.
            var gh = list.Where(o =>
                                o.GUAHAOXH == req.GuaHaoXH && o.GUAHAOBC.ToString() == req.GuaHaoBC &&
                                o.PAIBANID == req.YiZhouPBID && (string.IsNullOrEmpty(req.YiShengDM) ||
                                (string.IsNullOrEmpty(o.GUAHAOYSGH) ? "*" : o.GUAHAOYSGH) == req.YiShengDM) && o.JIUZHENSJ.Date == DateTime.Today).FirstOrDefault();

            if (gh != null)
            {
                return ToolMethod.PackResult(-1008, null, string.Format("挂号操作：挂号序号{0}已被挂掉,请重新选择", req.GuaHaoXH));
            }
            #endregion
            #endregion
            LogUtils.Debug("GUAHAOYCL-->4 :");
            #region 挂号预处理
            string paiBanSql = string.Empty;

            listPrm = new List<DbParameter>();

            listPrm.Add(zjHisAccess.CreateParameter(":PARM_KESHIID", DbType.AnsiString, req.KeShiDM, ParameterDirection.Input));


            listPrm.Add(zjHisAccess.CreateParameter(":PARM_DANGTIANPBID", DbType.AnsiString, req.DangTianPBID, ParameterDirection.Input));
            // An empty or "*" YiShengDM queries by department and shift only. Any other value also
            // filters on DANGTIANYSDM, adding a third parameter.
            if (string.IsNullOrEmpty(req.YiShengDM) || req.YiShengDM == "*")
            {
                paiBanSql = " SELECT * FROM V_YIYUANDTPBXX_MCP  WHERE DANGTIANKSDM=:PARM_KESHIID and DANGTIANPBID=:PARM_DANGTIANPBID";
            }
            else
            {
                listPrm.Add(zjHisAccess.CreateParameter(":PARM_YISHENGID", DbType.AnsiString, req.YiShengDM, ParameterDirection.Input));
                paiBanSql = " SELECT * FROM V_YIYUANDTPBXX_MCP  WHERE DANGTIANKSDM=:PARM_KESHIID and DANGTIANPBID=:PARM_DANGTIANPBID AND DANGTIANYSDM=:PARM_YISHENGID ";
            }
            LogUtils.Debug("GUAHAOYCL-->5 :" + paiBanSql);
            var paiBanList = zjHisAccess.ExecuteList<Db_YiYuanDTPBXX>(paiBanSql, listPrm.ToArray());
            if (paiBanList.Count == 0)
            {
                // The -1001 message appends the SQL text that returned no rows.
                return ToolMethod.PackResult(-1001, null, "找不到排班信息" + paiBanSql);
            }
            I_TranGuaHaoPrePay_Rep rep = new I_TranGuaHaoPrePay_Rep();
            var listYj = new List<I_MenZhenYJ>();
            // The total is a nullable decimal, so one null ZHENLIAOFEI or ZHENLIAOJSF makes it
            // null, and it stays null for the rest of the sum.
            decimal? zongJinE = 0;
            LogUtils.Debug("GUAHAOYCL-->6 :");
            // Two passes over the same rows place every ZHENLIAOFEI item before every ZHENLIAOJSF
            // item. For two rows with fees of 10 and 5 each, the list holds four items and
            // ZongJinE is 30.
            foreach (var item in paiBanList)
            {
                zongJinE = zongJinE + item.ZHENLIAOFEI;
                I_MenZhenYJ yj = new I_MenZhenYJ { JiuZhenKH = req.JiuZhenKH, DanJia = item.ZHENLIAOFEI, JinE = item.ZHENLIAOFEI, ShuLiang = one, QiangZhiZFBZ = "0", ZhenLiaoGLDM = item.ZHENLIAOFEIGLDM, ZhenLiaoGLMC = item.ZHENLIAOFEIGLMC, ZhenLiaoDM = item.ZHENLIAOFEIDM, ZhenLiaoMC = item.ZHENLIAOFEIMC, ZiFuBL = one, ZiFeiJE = 0, ZiFuJE = 0, ZiLiJE = 0 };
                listYj.Add(yj);
            }
            foreach (var c in paiBanList)
            {
                zongJinE = zongJinE + c.ZHENLIAOJSF;
                I_MenZhenYJ yj = new I_MenZhenYJ { JiuZhenKH = req.JiuZhenKH, DanJia = c.ZHENLIAOJSF, JinE = c.ZHENLIAOJSF, ShuLiang = one, QiangZhiZFBZ = "0", ZhenLiaoGLDM = c.ZHENLIAOJSFGLDM, ZhenLiaoGLMC = c.ZHENLIAOJSFGLMC, ZhenLiaoDM = c.ZHENLIAOJSFDM, ZhenLiaoMC = c.ZHENLIAOJSFMC, ZiFuBL = one, ZiFeiJE = 0, ZiFuJE = 0, ZiLiJE = 0 };
                listYj.Add(yj);
            }
            rep.ZongJinE = zongJinE;
            rep.MenZhenYJList = listYj;
            // The response is serialized with ToJson and returned as the result data with code 1.
            return ToolMethod.PackResult(1, rep.ToJson(), null);
            #endregion
        }

    }
}
