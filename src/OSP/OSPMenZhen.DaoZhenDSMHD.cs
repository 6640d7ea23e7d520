/*
 * Settles outpatient charges that the patient has already paid for, and refunds the patient when
 * settlement cannot finish. JieSuanMX pre-settles the visit, and its result supplies the amount
 * check and the prescription and exam lists that drive every later step. One database transaction
 * then does four things in order: it gets a transaction number from a procedure, stamps that
 * number on the charge rows, settles through a second procedure, and writes the merchant and order
 * numbers onto the ledger rows. EscapeSqlLiteral quotes the IDs that are spliced into the IN
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.ORM;
using MediMCP.Entity.General;

namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    public partial class OSPMenZhen : OSPBase
    {

        /// <summary>
        /// 导诊单扫码挂号
        /// </summary>
        /// <param name="inData"></param> I_TranDaoZhenDSMHD_Req
        /// <returns></returns>
        public virtual OSPResult DaoZhenDSMHD(string inData)
        {
            // Flow: pre-settle the visit, check the paid amount against it, then take a
            // transaction number, stamp it on the charges, settle and record the payment order
            // numbers in one database transaction. Every failure before commit refunds the
            // patient.
            I_TranDaoZhenDSMHD_Req req = inData.ToEntity<I_TranDaoZhenDSMHD_Req>();
            // Filled only when the amounts differ, to carry the mismatch text into the refund call
            // and the result.
            string msg = "";
            // Pre-settlement request: the caller's LiuShuiHao becomes the visit record ID and the
            // card number is passed through, so JieSuanMX prices the same visit that was paid.
            I_TranYuJieSuan_Req yujiesuan = new I_TranYuJieSuan_Req();
            yujiesuan.JiuZhenJLID = req.LiuShuiHao;
            yujiesuan.JiuZhenKH = req.JiuZhenKH;
            LogUtils.Info($"导诊单扫码 ------开始预结算 ");
            OSPResult yjresult = null;
            try
            {
                // A negative ErrorCode means pre-settlement failed, and its result is returned to
                // the caller unchanged after the refund is issued.
                yjresult = JieSuanMX(yujiesuan.ToJson());

                if (yjresult.ErrorCode < 0)
                {
                    // Refund record layout: timestamp#merchant order#order
                    // number#1#amount#source#reason. For example,
                    // "20240101120000#M1#D1#1#12.50#1#预结算失败".
                    ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.JinE + "#" + req.LaiYuan.ToString() + "#" + "预结算失败");
                    return yjresult;
                }
            }
            catch (Exception e)
            {

                // An exception from pre-settlement is refunded with its message as the reason and
                // reported as -1010.
                ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.JinE + "#" + req.LaiYuan.ToString() + "#" + e.Message);
                return ToolMethod.PackResult(-1010, null, e.Message);
            }

            // OutMsg carries the computed charge total (ShouFeiJE) and the prescription and exam
            // lists that all later steps use.
            I_TranJieSuan_Rep jiesuanresult = yjresult.OutMsg.ToEntity<I_TranJieSuan_Rep>();

            LogUtils.Info($"导诊单扫码 ------结束预结算 ");
            LogUtils.Info($"导诊单扫码 ------开始结算 ");

            //金额不相等时不发起支付
            if (Math.Round(decimal.Parse(jiesuanresult.ShouFeiJE.ToString()), 2) != Math.Round(decimal.Parse(req.JinE), 2))
            {
                msg = "门诊支付操作：传入支付金额[" + req.JinE.ToString() + "]与实际计算金额[" + jiesuanresult.ShouFeiJE.ToString() + "]不符，无法继续交易";
                ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.JinE + "#" + req.LaiYuan.ToString() + "#" + msg);

                return ToolMethod.PackResult(-1010, null, msg);
            }

            // Everything from getting the transaction number to writing the ledger rows runs on
            // this context and its single transaction, so one rollback undoes it all.
            using (var _db = new AdapterContext_HisDb())
            {

                LogUtils.Info("导诊单扫码 ------开始事务");
                DbContextTransaction ts = _db.Database.BeginTransaction();
                LogUtils.Info("导诊单扫码 ------flag0.0");
                //调取存储过程,更新交易流水号
                try
                {

                    List<System.Data.Common.DbParameter> ParamList = new List<System.Data.Common.DbParameter>();
                    // Input: campus "1" and the table name the number is issued for. Outputs: a
                    // return code, and a 200-character padded buffer that sizes the text the
                    // procedure can return.
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_YUANQUID", System.Data.DbType.AnsiString, "1", System.Data.ParameterDirection.Input));
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_BIAOMING", System.Data.DbType.AnsiString, "MZ_JIAOYILSH", System.Data.ParameterDirection.Input));
                    ParamList.Add(_db.CreateParameter(_db, "@PRM_APPCODE", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Output));
                    ParamList.Add(_db.CreateParameter(_db, "@PRM_DATABUFFER", System.Data.DbType.AnsiString, string.Empty.PadRight(200), System.Data.ParameterDirection.Output));
                    LogUtils.Info("导诊单扫码 ------flag0");
                    var jyresult = _db.ExeProcedure(_db, "PKG_GY_WEBJK.PRC_GY_GETORDER", ParamList.ToArray());
                    LogUtils.Info("导诊单扫码 ------flag0.1");
                    // Index 2 is PRM_APPCODE and index 3 is PRM_DATABUFFER. Any code other than
                    // "1" rolls back and refunds with TuiFEi, which takes no reason field, and the
                    // buffer text becomes the error message.
                    if (ParamList[2].Value.ToString() != "1")
                    {
                        LogUtils.Info("导诊单扫码 ------flag0.2");
                        ts.Rollback();
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.JinE + "#" + req.LaiYuan.ToString());

                        return ToolMethod.PackResult(-4004, null, ParamList[3].Value.ToString());
                    }

                    LogUtils.Info("导诊单扫码 ------flag0.3");

                    // On success the buffer holds the new transaction number, which is used for
                    // the row updates and for settlement.
                    string jylsh = ParamList[3].Value.ToString();
                    LogUtils.Info("导诊单扫码 ------获取门诊流水号：" + jylsh);
                    string sql = string.Empty;
                    // These builders collect quoted, comma-separated ID lists for SQL IN clauses.
                    // rowcount counts prescriptions plus exam items and is passed to settlement as
                    // PARM_ROWCOUNT. For example, prescriptions A1 and A2 plus exam Y1 give
                    // "'A1','A2'", "'Y1'" and a rowcount of 3.
                    var chufangids_list = new StringBuilder();
                    var yijiids_list = new StringBuilder();
                    int rowcount = 0;
                    if (jiesuanresult.MenZhenCFList != null && jiesuanresult.MenZhenCFList.Count > 0)
                    {
                        foreach (I_MenZhenCF chufang in jiesuanresult.MenZhenCFList)
                        {
                            // The first ID is written without a leading comma and every later one
                            // with one, so the list never starts or ends with a comma.
                            if (string.IsNullOrEmpty(chufangids_list.ToString()))
                                chufangids_list.Append("'" + EscapeSqlLiteral(chufang.ChuFangID) + "'");

                            else
                                chufangids_list.Append(",'" + EscapeSqlLiteral(chufang.ChuFangID) + "'");

                            rowcount++;
                        }
                    }
                    if (jiesuanresult.MenZhenYJList != null && jiesuanresult.MenZhenYJList.Count > 0)
                    {
                        foreach (I_MenZhenYJ yiji in jiesuanresult.MenZhenYJList)
                        {
                            if (string.IsNullOrEmpty(yijiids_list.ToString()))
                                yijiids_list.Append("'" + EscapeSqlLiteral(yiji.YiJiID) + "'");

                            else
                                yijiids_list.Append(",'" + EscapeSqlLiteral(yiji.YiJiID) + "'");
                            rowcount++;
                        }
                    }

                    //更新处方和医技交易号
                    if (!string.IsNullOrEmpty(chufangids_list.ToString()))
                    {
                        // ParamList is reused for each call. It is cleared first so that the
                        // previous procedure's parameters are not sent with this statement.
                        ParamList.Clear();
                        ParamList.Add(_db.CreateParameter(_db, ":PARM_JIAOYILSH", System.Data.DbType.AnsiString, jylsh, System.Data.ParameterDirection.Input));
                        sql = string.Format("UPDATE MZ_CHUFANG1 SET JIAOYILSH = :PARM_JIAOYILSH WHERE CHUFANGID IN ({0}) ", chufangids_list.ToString());
                        var updatedRows = _db.ExecuteSql(_db, sql, ParamList.ToArray());
                    }

                    if (!string.IsNullOrEmpty(yijiids_list.ToString()))
                    {
                        ParamList.Clear();
                        ParamList.Add(_db.CreateParameter(_db, ":PARM_JIAOYILSH", System.Data.DbType.AnsiString,jylsh, System.Data.ParameterDirection.Input));
                        sql = string.Format("UPDATE MZ_YIJI1 SET JIAOYILSH = :PARM_JIAOYILSH WHERE YIJIID IN ({0}) ", yijiids_list.ToString());
                        var updatedRows = _db.ExecuteSql(_db, sql, ParamList.ToArray());
                    }
                    LogUtils.Info("导诊单扫码 ------开始执行结算事务");

                    LogUtils.Info("是否更新处方批次库存信息:" + (UpdatePCKCXX ? "是" : "否"));
                    if (UpdatePCKCXX)
                    {
                        // Removing the quotes turns "'A1','A2'" back into A1,A2, and splitting on
                        // commas gives one procedure call per prescription.
                        string chufangids = chufangids_list.ToString().Replace("'", "");
                        if (chufangids.Length > 0)
                        {
                            LogUtils.Info("更新处方批次库存信息...");
                            var chufangidsArr = chufangids.ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            LogUtils.Info($"处方条数:{chufangidsArr.Length}");
                            foreach (var item in chufangidsArr)
                            {
                                try
                                {
                                    ParamList.Clear();
                                    ParamList.Add(_db.CreateParameter(_db, "@PRM_CHUFANGID", System.Data.DbType.AnsiString, item, System.Data.ParameterDirection.Input));
                                    // The batch-stock procedure reports failure only through this
                                    // 2000-character buffer. Blank output means success, and any
                                    // text is treated as an error for that prescription.
                                    ParamList.Add(_db.CreateParameter(_db, "@PRM_DATABUFFER", System.Data.DbType.AnsiString, string.Empty.PadRight(2000), System.Data.ParameterDirection.Output));
                                    var ret = _db.ExeProcedure(_db, "PRC_DDJY_YAOPINPCKCXX", ParamList.ToArray());
                                    // The buffer is looked up by name rather than by position,
                                    // because this parameter list has only two entries.
                                    var returnMsg = Convert.ToString(ParamList.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value);
                                    if (!string.IsNullOrWhiteSpace(returnMsg))
                                    {
                                        var errmsg = $"更新处方批次库存信息失败，处方ID=[{item}]，原因：{returnMsg}";
                                        LogUtils.Error(errmsg);
                                        // This return and the one in the catch below roll back
                                        // and refund, as every other failure before commit.
                                        ts.Rollback();
                                        ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.JinE + "#" + req.LaiYuan.ToString() + "#" + errmsg);
                                        return ToolMethod.PackResult(-4004, null, errmsg);
                                    }
                                }
                                catch (Exception err)
                                {
                                    var errmsg = $"更新处方批次库存信息失败，处方ID=[{item}]，异常：{err}";
                                    LogUtils.Error(errmsg);
                                    ts.Rollback();
                                    ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.JinE + "#" + req.LaiYuan.ToString() + "#" + errmsg);
                                    return ToolMethod.PackResult(-4004, null, errmsg);
                                }
}
                        }
                    }

                    //根据传入的就诊ID获取病人ID
                    ParamList.Clear();
                    // Looks up the patient row by card number. FirstOrDefault yields null when
                    // nothing matches, and reading BINGRENID from null then throws, which lands in
                    // the outer catch: rollback and refund.
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_JIUZHENKH", System.Data.DbType.AnsiString, req.JiuZhenKH, System.Data.ParameterDirection.Input));
                    sql = "SELECT * FROM V_BINGRENXX_MCP A WHERE A.JIUZHENKH=:PARM_JIUZHENKH ";
                    var zhanghu = DbAccess.ExecuteList<Db_BingRenXX>(sql, ParamList.ToArray()).FirstOrDefault();

                    //在处理完交易流水数据后，进行结算
                    ParamList.Clear();
                    // The campus, application, fee category, fee type and workstation values are
                    // fixed codes passed to the settlement procedure. The collector is CAOZUOYDM
                    // and the transaction number is the one obtained above.
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_YUANQUID", System.Data.DbType.AnsiString, "1", System.Data.ParameterDirection.Input));
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_YINGYONGID", System.Data.DbType.AnsiString, "0101", System.Data.ParameterDirection.Input));
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_BINGRENID", System.Data.DbType.AnsiString, zhanghu.BINGRENID, System.Data.ParameterDirection.Input));
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_FEIYONGLB", System.Data.DbType.AnsiString, "01", System.Data.ParameterDirection.Input));

                    ParamList.Add(_db.CreateParameter(_db, "@PARM_FEIYONGXZ", System.Data.DbType.AnsiString, "XJ01", System.Data.ParameterDirection.Input));//医保支付传入系统编码
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_SHOUFEIREN", System.Data.DbType.AnsiString, CAOZUOYDM, System.Data.ParameterDirection.Input));
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_JIAOYILSH", System.Data.DbType.AnsiString, jylsh, System.Data.ParameterDirection.Input));
                    // Source "1" selects the WEIXINJYLX payment method, and any other source value
                    // selects ZHIFUBAOJYLX.
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_ZHIFUFSID", System.Data.DbType.AnsiString, (req.LaiYuan.ToString() == "1" ? WEIXINJYLX : ZHIFUBAOJYLX), System.Data.ParameterDirection.Input));
                    // The caller's amount string is bound as the settlement amount. It already
                    // matched the pre-settled total to 2 places.
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_JINE", System.Data.DbType.Decimal,req.JinE, System.Data.ParameterDirection.Input));
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_GONGZUOZID", System.Data.DbType.AnsiString, "13", System.Data.ParameterDirection.Input));
                    ParamList.Add(_db.CreateParameter(_db, "@PARM_ROWCOUNT", System.Data.DbType.Int32, rowcount, System.Data.ParameterDirection.Input));


                    ParamList.Add(_db.CreateParameter(_db, "@PRM_APPCODE", System.Data.DbType.Int32, -1, System.Data.ParameterDirection.Output));
                    ParamList.Add(_db.CreateParameter(_db, "@PRM_DATABUFFER", System.Data.DbType.AnsiString, string.Empty.PadRight(2000), System.Data.ParameterDirection.Output));


                    var result = _db.ExeProcedure(_db, "PKG_GY_WEBJK.PRC_MZ_WEBJS", ParamList.ToArray());
                    // Settlement succeeds only when PRM_APPCODE comes back as "1". Otherwise the
                    // transaction is rolled back, TuiFEi refunds, and the returned buffer text
                    // becomes the -4004 message.
                    if (ParamList.Where(e => e.ParameterName == "@PRM_APPCODE").ToList()[0].Value.ToString() != "1")
                    {

                        ts.Rollback();
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.JinE + "#" + req.LaiYuan.ToString());

                        return ToolMethod.PackResult(-4004, null, ParamList.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value.ToString());
                       
                    }

                    LogUtils.Info("导诊单扫码 ------结算事务执行结束");

                    LogUtils.Info("导诊单扫码 ------开始更新mz_shoufei1");

                    // One of three statements is chosen by which ID lists are non-empty, so an
                    // empty list never produces "IN ()". The statement writes the merchant order
                    // into zifu2 and the order number into zifu1 on ledger rows whose SHOUFEIID
                    // belongs to the charges just settled. With both lists present, the UNION
                    // covers the SHOUFEIIDs from both prescriptions and exams.
                    if (!string.IsNullOrEmpty(chufangids_list.ToString()) && !string.IsNullOrEmpty(yijiids_list.ToString()))
                    {
                        sql = string.Format("UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH WHERE SHOUFEIID IN (select shoufeiid from mz_chufang1 b where b.chufangid in ({0}) union select shoufeiid from mz_yiji1 c where c.yijiid in ({1}) )", chufangids_list, yijiids_list);

                    }
                    else if (!string.IsNullOrEmpty(chufangids_list.ToString()) && string.IsNullOrEmpty(yijiids_list.ToString()))
                    {
                        sql = string.Format("UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH  WHERE SHOUFEIID IN (select shoufeiid from mz_chufang1 b where b.chufangid in ({0}) )", chufangids_list.ToString());

                    }
                    else if (string.IsNullOrEmpty(chufangids_list.ToString()) && !string.IsNullOrEmpty(yijiids_list.ToString()))
                    {

                        sql = string.Format("UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH  WHERE SHOUFEIID IN (   select shoufeiid from mz_yiji1 c where c.yijiid in ({0}) )", yijiids_list.ToString());

                    }

                    ParamList.Clear();
                    // Parameter names must match the placeholders in whichever statement was
                    // chosen.
                    ParamList.Add(_db.CreateParameter(_db, ":PARM_ZFB_SHDH", System.Data.DbType.AnsiString, req.ShangHuDDH, System.Data.ParameterDirection.Input));
                    ParamList.Add(_db.CreateParameter(_db, ":PARM_DDH", System.Data.DbType.AnsiString, req.DingDanHao, System.Data.ParameterDirection.Input));
                    LogUtils.Info("导诊单扫码 ------gy_zhanghujymx更新sql:UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH  WHERE SHOUFEIID IN (select shoufeiid from mz_chufang1 b where b.chufangid in ({0}) ):" + req.ShangHuDDH + ":" + req.DingDanHao);
                    _db.ExecuteSql(_db, sql, ParamList.ToArray());

                    LogUtils.Info("导诊单扫码 ------mz_shoufei1更新结束");
                    // The commit comes only after settlement and the ledger update have both
                    // succeeded, so a failure at any earlier step leaves no partial changes.
                    ts.Commit();

                }
                catch (Exception e)
                {
                    // Any exception inside the transaction rolls back everything and refunds with
                    // TuiFEiYY, putting the exception message in the reason field.
                    LogUtils.Info($"导诊单扫码 ------异常调用回滚");
                    ts.Rollback();
                    ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.JinE + "#" + req.LaiYuan.ToString() + "#" + e.Message);

                    return ToolMethod.PackResult(-4004, null, e.Message);
                }
            }

            // On success the caller receives the pre-settlement response with code 1, not the
            // settlement procedure's buffer.
            return ToolMethod.PackResult(1, jiesuanresult.ToJson());
        }

        /// <summary>
        /// Doubles single quotes so that an ID can sit inside a quoted SQL literal, turning O'B
        /// into 'O''B' in the list. Convert.ToString maps null to an empty string, which gives an
        /// empty literal ''.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            return (Convert.ToString(value) ?? string.Empty).Replace("'", "''");
        }

    }
}
