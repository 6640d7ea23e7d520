/*
 * Handles a kiosk scan-to-pay outpatient charge and answers outpatient schedule queries.
 * ZhiZHuJiSMHD runs pre-settlement through JieSuanMX and checks the requested amount against the
 * computed ShouFeiJE. It then, inside one HIS database transaction, gets a trade number, stamps it
 * on prescription and YiJi rows, optionally runs a per-prescription stock procedure, calls the
 * settlement procedure and writes the payment order numbers to gy_zhanghujymx. Failures after
 * deserialization return a negative code after reporting a '#'-joined record to ToolMethod.TuiFEi
 * or TuiFEiYY, and those inside the transaction roll it back first. YiYuanPBXX reads a weekly or
 * same-day schedule view for one department and maps each row into I_PaiBan, optionally keeping
 * only the earliest entry per department and doctor.
 */
using MediMCP.Entity.General;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.ORM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Text;

namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    public partial class OSPMenZhen : OSPBase
    {
        /// <summary>
        /// 自助机处理门诊缴费请求（扫码直支付）
        /// </summary>
        /// <param name="inData">入参（实体JSON）</param>
        /// <returns>出参</returns>
        public virtual OSPResult ZhiZHuJiSMHD(string inData)
        {
            I_TranDaoZhenDSMHD_Req tranEntity = ToolMethod.ToEntity<I_TranDaoZhenDSMHD_Req>(inData);
            string pcErrMsg = "";
            // The request's LiuShuiHao is sent as the pre-settlement JiuZhenJLID, with the same
            // card number, so pre-settlement works on the visit being paid.
            I_TranYuJieSuan_Req yuJieSuanTranEntity = new I_TranYuJieSuan_Req() { JiuZhenJLID=tranEntity.LiuShuiHao ,JiuZhenKH=tranEntity.JiuZhenKH};
            //调用预结算接口
            LogUtils.Info("自助机扫码 ------开始预结算 ");
            // Declared outside the try so that its OutMsg can still be parsed into the settlement
            // detail once the try block has finished.
            OSPResult ypResult = null;
            //调用预结算接口
            try
            {
                // A negative ErrorCode from JieSuanMX is passed back unchanged, after reporting
                // the failure.
                ypResult = JieSuanMX(ToolMethod.ToJson(yuJieSuanTranEntity));
                if (ypResult.ErrorCode < 0)
                {
                    // Record layout is
                    // timestamp(yyyyMMddHHmmss)#ShangHuDDH#DingDanHao#1#JinE#LaiYuan#reason. The
                    // reason segment is appended only for TuiFEiYY, while the TuiFEi calls below
                    // stop after LaiYuan.
                    ToolMethod.TuiFEiYY(
                           DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + tranEntity.ShangHuDDH + "#" + tranEntity.DingDanHao
                           + "#" + "1" + "#" + tranEntity.JinE + "#" + tranEntity.LaiYuan.ToString() + "#" + "预结算失败");
                    return ypResult;
                }
            }
            catch (Exception E)
            {
                ToolMethod.TuiFEiYY(
                        DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + tranEntity.ShangHuDDH + "#" + tranEntity.DingDanHao
                        + "#" + "1" + "#" + tranEntity.JinE + "#" + tranEntity.LaiYuan.ToString() + "#" + E.Message);
                // An exception thrown during pre-settlement is reported the same way and returned
                // as -1010 carrying the exception message.
                return ToolMethod.PackResult(-1010, null, E.Message);
            }
            //获取预结算单的详情
            I_TranJieSuan_Rep tranJieSuanEntity = ToolMethod.ToEntity<I_TranJieSuan_Rep>(ypResult.OutMsg);
            LogUtils.Info("自助机扫码 ------结束预结算 ");
            // Both amounts are rounded to two decimals before comparing. For example, ShouFeiJE
            // 12.3 and JinE "12.30" match, but JinE "12.31" is rejected. A non-numeric JinE makes
            // decimal.Parse throw here, outside any try, so the exception reaches the caller.
            LogUtils.Info("自助机扫码 ------开始结算 ");
            //判断请求支付的金额 是否与预结算剩余的总金额相同
            if (Math.Round(decimal.Parse(tranJieSuanEntity.ShouFeiJE.ToString()), 2) != Math.Round(decimal.Parse(tranEntity.JinE), 2))
            {
                // A mismatch stops before any database work, reports the amounts in the reason
                // segment and returns -1010.
                pcErrMsg = "门诊支付操作：传入支付金额[" + tranEntity.JinE.ToString() + "]与实际计算金额[" + tranJieSuanEntity.ShouFeiJE.ToString() + "]不符，无法继续交易";
                ToolMethod.TuiFEiYY(
                              DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + tranEntity.ShangHuDDH + "#" + tranEntity.DingDanHao
                              + "#" + "1" + "#" + tranEntity.JinE + "#" + tranEntity.LaiYuan.ToString() + "#" + pcErrMsg);
                return ToolMethod.PackResult(-1010, null, pcErrMsg);
            }

            //调用扣费接口
            using (AdapterContext_HisDb dbContext = new AdapterContext_HisDb())
            {
                LogUtils.Info("自助机扫码 ------开始事务");
                // From here on, each failure path calls ts.Rollback before returning, and only the
                // end of the try block commits.
                var ts = dbContext.Database.BeginTransaction();
                LogUtils.Info("自助机扫码 ------flag0.0");
                try
                {
                    // This one list is cleared and refilled for every database call. The
                    // positional reads parameterList[2] and [3] below depend on the order in which
                    // the first four parameters are added.
                    List<DbParameter> parameterList = new List<DbParameter>();
                    //获取交易流水号
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_YUANQUID", DbType.AnsiString, "1", ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_BIAOMING", DbType.AnsiString, "MZ_JIAOYILSH", ParameterDirection.Input));
                    // These two output parameters sit at index 2 (result code) and index 3 (text
                    // buffer, starting as 200 spaces), and they are read back after
                    // PRC_GY_GETORDER runs.
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PRM_APPCODE", DbType.Int32, -1, ParameterDirection.Output));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PRM_DATABUFFER", DbType.AnsiString, string.Empty.PadRight(200), ParameterDirection.Output));
                    LogUtils.Info("自助机扫码 ------flag0");
                    var command = dbContext
                    .ExeProcedure(dbContext, "PKG_GY_WEBJK.PRC_GY_GETORDER", parameterList.ToArray());
                    LogUtils.Info("自助机扫码 ------flag0.1");

                    // PRC_GY_GETORDER signals success with result code "1". Any other code rolls
                    // back and returns -4004 with the buffer text as the message.
                    if (parameterList[2].Value.ToString() != "1")
                    {
                        LogUtils.Info("自助机扫码 ------flag0.2");
                        ts.Rollback();
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + tranEntity.ShangHuDDH + "#" + tranEntity.DingDanHao
                            + "#" + "1" + "#" + tranEntity.JinE + "#" + tranEntity.LaiYuan.ToString());
                        return ToolMethod.PackResult(-4004, null, parameterList[3].Value.ToString());
                    }

                    LogUtils.Info("自助机扫码 ------flag0.3");
                    // On success the buffer holds the trade number that is written to
                    // prescriptions and YiJi rows and passed to settlement.
                    string tradeNo = parameterList[3].Value.ToString();
                    LogUtils.Info("自助机扫码 ------获取门诊流水号：" + tradeNo);
                    string strSql = string.Empty;
                    // chufang/yiJi hold the comma-separated placeholder names, and
                    // chufangIdList/yiJiIdList hold the values at matching indexes. Two
                    // prescriptions, for example, give ":PARM_CHUFANGID0,:PARM_CHUFANGID1" and a
                    // two-item list.
                    StringBuilder chufang = new StringBuilder();
                    StringBuilder yiJi = new StringBuilder();
                    List<string> chufangIdList = new List<string>();
                    List<string> yiJiIdList = new List<string>();

                    // Counts every prescription plus every YiJi item, for example 2 + 3 = 5, and
                    // is passed to the settlement procedure as PARM_ROWCOUNT.
                    int rowCount = 0;//已成功预结算的单据数
                    if (tranJieSuanEntity.MenZhenCFList != null)
                        foreach (var item in tranJieSuanEntity.MenZhenCFList)
                        {
                            // An empty builder means this is the first item, so no leading comma
                            // is added. The suffix is the list count before the Add, which keeps
                            // placeholder N aligned with list index N.
                            if (string.IsNullOrEmpty(chufang.ToString()))
                                chufang.Append(":PARM_CHUFANGID" + chufangIdList.Count);
                            else
                                chufang.Append(",:PARM_CHUFANGID" + chufangIdList.Count);
                            chufangIdList.Add(Convert.ToString(item.ChuFangID));
                            rowCount++;
                        }
                    // Same placeholder and value building for YiJi items, with an independent
                    // numbering that also starts at 0.
                    if (tranJieSuanEntity.MenZhenYJList != null)
                        foreach (var item in tranJieSuanEntity.MenZhenYJList)
                        {
                            if (string.IsNullOrEmpty(yiJi.ToString()))
                                yiJi.Append(":PARM_YIJIID" + yiJiIdList.Count);
                            else
                                yiJi.Append(",:PARM_YIJIID" + yiJiIdList.Count);
                            yiJiIdList.Add(Convert.ToString(item.YiJiID));
                            rowCount++;
                        }
                    /*更新处方表交易流水号信息*/
                    if (!string.IsNullOrEmpty(chufang.ToString()))
                    {
                        // The trade number is bound first, then one parameter per ID, whose names
                        // must equal the placeholders already in chufang.
                        parameterList.Clear();
                        parameterList.Add(dbContext.CreateParameter(dbContext, ":PARM_JIAOYILSH", DbType.AnsiString, tradeNo, ParameterDirection.Input));
                        for (int i = 0; i < chufangIdList.Count; i++)
                            parameterList.Add(dbContext.CreateParameter(dbContext, ":PARM_CHUFANGID" + i, DbType.AnsiString, chufangIdList[i], ParameterDirection.Input));
                        // Only placeholder names are formatted into the IN clause, and the IDs
                        // travel as bound values. The affected row count is not checked.
                        strSql = string.Format("UPDATE MZ_CHUFANG1 SET JIAOYILSH = :PARM_JIAOYILSH WHERE CHUFANGID IN ({0}) ", chufang.ToString());
                        var row = dbContext.ExecuteSql(dbContext, strSql, parameterList.ToArray());
                    }
                    if (!string.IsNullOrEmpty(yiJi.ToString()))
                    {
                        parameterList.Clear();
                        parameterList.Add(dbContext.CreateParameter(dbContext, ":PARM_JIAOYILSH", DbType.AnsiString, tradeNo, ParameterDirection.Input));
                        for (int i = 0; i < yiJiIdList.Count; i++)
                            parameterList.Add(dbContext.CreateParameter(dbContext, ":PARM_YIJIID" + i, DbType.AnsiString, yiJiIdList[i], ParameterDirection.Input));
                        // Same trade-number stamping for YiJi rows, skipped when there are no YiJi
                        // items.
                        strSql = string.Format("UPDATE MZ_YIJI1 SET JIAOYILSH = :PARM_JIAOYILSH WHERE YIJIID IN ({0}) ", yiJi.ToString());
                        var row = dbContext.ExecuteSql(dbContext, strSql, parameterList.ToArray());
                    }

                    LogUtils.Info("自助机扫码 ------开始执行结算事务");
                    LogUtils.Info("是否更新处方批次库存信息:" + (UpdatePCKCXX ? "是" : "否"));
                    //更新处方批次库存信息
                    if (UpdatePCKCXX)
                    {
                        // Empty prescription IDs are skipped, so the stock procedure runs only for
                        // non-empty ones.
                        string[] chufangIdArry = chufangIdList.Where(e => !string.IsNullOrEmpty(e)).ToArray();
                        if (chufangIdArry.Length > 0)
                        {
                            LogUtils.Info("更新处方批次库存信息...");
                            LogUtils.Info(string.Format("处方条数:{0}", chufangIdArry.Length));
                            foreach (string chufangId in chufangIdArry)
                            {
                                try
                                {
                                    parameterList.Clear();
                                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PRM_CHUFANGID", DbType.AnsiString, chufangId, ParameterDirection.Input));
                                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PRM_DATABUFFER", DbType.AnsiString, string.Empty.PadRight(2000), ParameterDirection.Output));
                                    // PRC_DDJY_YAOPINPCKCXX runs once per prescription. A buffer
                                    // that comes back blank, including the 2000 spaces it started
                                    // with, counts as success.
                                    dbContext.ExeProcedure(dbContext, "PRC_DDJY_YAOPINPCKCXX", parameterList.ToArray());
                                    // The buffer is found by name rather than by index, because
                                    // this list has only two parameters.
                                    string returnMsg = Convert.ToString(parameterList.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value);
                                    if (!string.IsNullOrWhiteSpace(returnMsg))
                                    {
                                        string errMsg = "更新处方批次库存信息失败，处方ID=[" + chufangId + "]，原因：" + returnMsg;
                                        LogUtils.Error(errMsg);
                                        // The first failing prescription rolls back, reports the
                                        // reason and returns -4004, so the remaining prescriptions
                                        // are not processed.
                                        ts.Rollback();
                                        ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + tranEntity.ShangHuDDH + "#" + tranEntity.DingDanHao
                                            + "#" + "1" + "#" + tranEntity.JinE + "#" + tranEntity.LaiYuan.ToString() + "#" + errMsg);
                                        return ToolMethod.PackResult(-4004, null, errMsg);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception from the stock call is handled like a reported
                                    // failure, with the full exception text in the reason.
                                    string errMsg = string.Format("更新处方批次库存信息失败，处方ID=[{0}]，异常：{1}", chufangId, ex);
                                    LogUtils.Error(errMsg);
                                    ts.Rollback();
                                    ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + tranEntity.ShangHuDDH + "#" + tranEntity.DingDanHao
                                        + "#" + "1" + "#" + tranEntity.JinE + "#" + tranEntity.LaiYuan.ToString() + "#" + errMsg);
                                    return ToolMethod.PackResult(-4004, null, errMsg);
                                }
                            }
                        }
                    }
                    //根据就诊卡号查询病人信息
                    parameterList.Clear();
                    // The patient row is looked up by card number through DbAccess, and the first
                    // match supplies BINGRENID for settlement.
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_JIUZHENKH", DbType.AnsiString, tranEntity.JiuZhenKH, ParameterDirection.Input));
                    strSql = "SELECT * FROM V_BINGRENXX_MCP A WHERE A.JIUZHENKH=:PARM_JIUZHENKH ";
                    Db_BingRenXX bingRenXX = DbAccess.ExecuteList<Db_BingRenXX>(strSql, parameterList.ToArray()).FirstOrDefault();
                    //调用HIS门诊挂号收费处方的扣费过程
                    parameterList.Clear();
                    // The literal codes and the class-level CAOZUOYDM are passed as they stand.
                    // Output parameters PRM_APPCODE and PRM_DATABUFFER are appended last.
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_YUANQUID", DbType.AnsiString, "1", ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_YINGYONGID", DbType.AnsiString, "0101", ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_BINGRENID", DbType.AnsiString, bingRenXX.BINGRENID, ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_FEIYONGLB", DbType.AnsiString, "01", ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_FEIYONGXZ", DbType.AnsiString, "XJ01", ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_SHOUFEIREN", DbType.AnsiString, CAOZUOYDM, ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_JIAOYILSH", DbType.AnsiString, tradeNo, ParameterDirection.Input));
                    // LaiYuan "1" selects WEIXINJYLX, and any other value selects ZHIFUBAOJYLX.
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_ZHIFUFSID", DbType.AnsiString, tranEntity.LaiYuan.ToString() == "1" ? WEIXINJYLX : ZHIFUBAOJYLX, ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_JINE", DbType.Decimal, tranEntity.JinE, ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_GONGZUOZID", DbType.AnsiString, "13", ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PARM_ROWCOUNT", DbType.Int32, rowCount, ParameterDirection.Input));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PRM_APPCODE", DbType.Int32, -1, ParameterDirection.Output));
                    parameterList.Add(dbContext.CreateParameter(dbContext, "@PRM_DATABUFFER", DbType.AnsiString, string.Empty.PadRight(2000), ParameterDirection.Output));
                    // PRC_MZ_WEBJS performs the charge using the trade number already stamped on
                    // the rows, and is given the expected row count.
                    command = dbContext.ExeProcedure(dbContext, "PKG_GY_WEBJK.PRC_MZ_WEBJS", parameterList.ToArray());

                    // A result code other than "1" rolls back, reports through TuiFEi and returns
                    // -4004 with the procedure's buffer text.
                    if (parameterList.Where(e => e.ParameterName == "@PRM_APPCODE").ToList()[0].Value.ToString() != "1")
                    {
                        ts.Rollback();
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + tranEntity.ShangHuDDH + "#" + tranEntity.DingDanHao
                            + "#" + "1" + "#" + tranEntity.JinE + "#" + tranEntity.LaiYuan.ToString());
                        return ToolMethod.PackResult(-4004, null, parameterList.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value.ToString());
                    }
                    LogUtils.Info("自助机扫码 ------结算事务执行结束");
                    //更新gy_zhanghujymx，将流水号交易订单号写入zifu1和zifu2
                    LogUtils.Info("自助机扫码 ------开始更新mz_shoufei1");
                    // The statement is chosen by which placeholder lists are non-empty. It matches
                    // the gy_zhanghujymx rows whose SHOUFEIID comes from the stamped
                    // prescriptions, the YiJi items, or both joined with union.
                    if (!string.IsNullOrEmpty(chufang.ToString()) && !string.IsNullOrEmpty(yiJi.ToString()))
                    {
                        strSql = string.Format("UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH WHERE SHOUFEIID IN " +
                                                                                            "(select shoufeiid from mz_chufang1 b where b.chufangid in ({0}) " +
                                                                                            "union select shoufeiid from mz_yiji1 c where c.yijiid in ({1}) )",
                                                                                            chufang, yiJi);
                    }
                    else if (!string.IsNullOrEmpty(chufang.ToString()) && string.IsNullOrEmpty(yiJi.ToString()))
                    {
                        strSql = string.Format("UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH  " +
                                                                                            " WHERE SHOUFEIID IN " +
                                                                                            "(select shoufeiid from mz_chufang1 b where b.chufangid in ({0}) )",
                                                                                            chufang.ToString());
                    }
                    else if (string.IsNullOrEmpty(chufang.ToString()) && !string.IsNullOrEmpty(yiJi.ToString()))
                    {
                        strSql = string.Format("UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH  " +
                                                                                            " WHERE SHOUFEIID IN " +
                                                                                            " ( " +
                                                                                            " select shoufeiid from mz_yiji1 c where c.yijiid in ({0}) )",
                                                                                            yiJi.ToString());
                    }
                    // The order numbers are written only if at least one of them is present. When
                    // both are blank, gy_zhanghujymx is left unchanged.
                    if (!string.IsNullOrWhiteSpace(tranEntity.ShangHuDDH) || !string.IsNullOrWhiteSpace(tranEntity.DingDanHao))
                    {
                        parameterList.Clear();
                        // zifu2 receives ShangHuDDH and zifu1 receives DingDanHao.
                        parameterList.Add(dbContext.CreateParameter(dbContext, ":PARM_ZFB_SHDH", DbType.AnsiString, tranEntity.ShangHuDDH, ParameterDirection.Input));
                        parameterList.Add(dbContext.CreateParameter(dbContext, ":PARM_DDH", DbType.AnsiString, tranEntity.DingDanHao, ParameterDirection.Input));
                        // All IDs are bound again, under the same names used in the chufang and
                        // yiJi placeholder strings that were formatted into strSql.
                        for (int i = 0; i < chufangIdList.Count; i++)
                            parameterList.Add(dbContext.CreateParameter(dbContext, ":PARM_CHUFANGID" + i, DbType.AnsiString, chufangIdList[i], ParameterDirection.Input));
                        for (int i = 0; i < yiJiIdList.Count; i++)
                            parameterList.Add(dbContext.CreateParameter(dbContext, ":PARM_YIJIID" + i, DbType.AnsiString, yiJiIdList[i], ParameterDirection.Input));
                        LogUtils.Info("自助机扫码 ------gy_zhanghujymx更新sql:UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH  " +
                                                                                            " WHERE SHOUFEIID IN " +
                                                                                            "(select shoufeiid from mz_chufang1 b where b.chufangid in ({0}) ):"
                                                                                          + tranEntity.ShangHuDDH + ":" + tranEntity.DingDanHao);
                        dbContext.ExecuteSql(dbContext, strSql, parameterList.ToArray());
                        LogUtils.Info("自助机扫码 ------gy_zhanghujymx更新结束");
                    }
                    // Commit happens only after every step above succeeded without an early
                    // return.
                    ts.Commit();
                }
                catch (Exception ex)
                {
                    // Any exception escaping the steps above rolls back, reports the exception
                    // message through TuiFEiYY and returns -4004.
                    LogUtils.Info("自助机扫码 ------异常调用回滚");
                    ts.Rollback();
                    ToolMethod.TuiFEiYY(
                             DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + tranEntity.ShangHuDDH + "#" + tranEntity.DingDanHao
                             + "#" + "1" + "#" + tranEntity.JinE + "#" + tranEntity.LaiYuan.ToString() + "#" + ex.Message);
                    return ToolMethod.PackResult(-4004, null, ex.Message);
                }
            }
            // Success returns code 1 with the pre-settlement detail serialized, not the settlement
            // procedure's buffer.
            return ToolMethod.PackResult(1, ToolMethod.ToJson(tranJieSuanEntity));
        }

        /// <summary>
        /// 门诊排班查询
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        public virtual OSPResult YiYuanPBXX(string inData)
        {
            try
            {

                //需要返回的数据集合
                List<I_PaiBan> Data = new List<I_PaiBan>();
                //入参集合
                I_TranYiYuanPBXX_Req tranEntity = ToolMethod.ToEntity<I_TranYiYuanPBXX_Req>(inData);
                // A null department code becomes empty, and single quotes are doubled because the
                // value is concatenated into a quoted SQL literal. For example, A'B becomes A''B.
                string keShiDM = (tranEntity.KeShiDM ?? string.Empty).Replace("'", "''");
                // YuYueGH "1" reads the weekly view. Any other value, including null, reads the
                // same-day view.
                if (tranEntity.YuYueGH == "1")//挂号
                {
                    LogUtils.Info("开始查询一周排班，SQL：SELECT * FROM V_YIYUANYZPBXX_MCP where yizhouksdm = '" + keShiDM + "'");

                    DataTable dt = SWSoft.Framework.DBVisitor.ExecuteTable(@" SELECT * FROM V_YIYUANYZPBXX_MCP   where yizhouksdm = '" + keShiDM + "'  ", "");
                    LogUtils.Info("一周排班查询返回总数：" + dt.Rows.Count.ToString());
                    List<I_PaiBan> loadData = new List<I_PaiBan>();
                    foreach (DataRow r in dt.Rows)
                    {

                        I_PaiBan p = new I_PaiBan();
                        // BasicMethod.RQToXQ turns the weekday column into the DateTime used as
                        // PaiBanRQ, which the filter below sorts by.
                        DateTime paiBanRQ = BasicMethod.RQToXQ(r["YIZHOUXQ"].ToString());
                        // PaiBanLX is 1 for weekly rows and 2 for same-day rows.
                        p.PaiBanLX = 1;
                        p.YiZhouPBID = r["YIZHOUPBID"].ToString();
                        p.XingQi = int.Parse(r["YIZHOUXQ"].ToString());
                        p.GuaHaoLB = r["YIZHOUPBLBDM"].ToString();
                        p.JiuZhenDD = r["GUAHAOKSWZMC"].ToString();
                        p.KeShiDM = r["YIZHOUKSDM"].ToString();
                        p.KeShiMC = r["YIZHOUKSMC"].ToString();
                        p.PaiBanRQ = paiBanRQ;
                        p.PaiBanSJFW = string.Empty;
                        // Each count column goes through int.Parse on its text. An empty or
                        // non-numeric value throws, is logged in the catch at the end and is
                        // rethrown.
                        p.ShangWuHYZS = int.Parse(r["YIZHOUSWZGXH"].ToString());
                        p.ShangWuHYSYS = int.Parse(r["ShangWuHYSYS"].ToString());
                        // The stop flag is 1 when the morning column YIZHOUSWXH is "0" and 0
                        // otherwise, and the afternoon flag follows the same rule.
                        p.ShangWuTZZT = r["YIZHOUSWXH"].ToString() == "0" ? 1 : 0;
                        p.XiaWuHYZS = int.Parse(r["YIZHOUXWZGXH"].ToString());
                        p.XiaWuHYSYS = int.Parse(r["XiaWuHYSYS"].ToString());
                        p.XiaWuTZZT = r["YIZHOUXWXH"].ToString() == "0" ? 1 : 0;
                        p.YiShengDM = r["YIZHOUYSDM"].ToString();
                        p.YiShengXM = r["YIZHOUYSXM"].ToString();
                        // Rows without a doctor code get "*". The name falls back to "普通" only
                        // when the doctor name is also empty.
                        if (string.IsNullOrEmpty(p.YiShengDM))
                        {
                            p.YiShengDM = "*";
                            if (!string.IsNullOrEmpty(r["YIZHOUYSXM"].ToString()))
                            {
                                p.YiShengXM = r["YIZHOUYSXM"].ToString();
                            }
                            else
                            {
                                p.YiShengXM = "普通";
                            }
                        }
                        // ZhenLiaoFei is the sum of both fee columns, while ZhenLiaoJSF keeps the
                        // second one alone. For example, 10 and 2 give ZhenLiaoFei 12 and
                        // ZhenLiaoJSF 2.
                        p.ZhenLiaoFei = decimal.Parse(r["ZHENLIAOFEI"].ToString()) + decimal.Parse(r["ZHENLIAOJSF"].ToString());
                        p.ZhenLiaoJSF = decimal.Parse(r["ZHENLIAOJSF"].ToString());
                        // Weekly rows have no separate same-day ID, so the weekly schedule ID is
                        // reused.
                        p.DangTianPBID = r["YIZHOUPBID"].ToString();
                        loadData.Add(p);
                    }
                    //如果是需要排班轴筛选
                    if (isYuyuePBZJ)
                    {
                        loadData = loadData.OrderBy(o => o.PaiBanRQ).ToList();
                        foreach (var item in loadData)
                        {
                            //判断是否已经放入集合中，不允许重复
                            if (Data.Where(o => o.KeShiDM == item.KeShiDM && o.YiShengDM == item.YiShengDM && o.PaiBanLX == item.PaiBanLX).ToList().Count() <= 0)
                            {
                                Data.Add(item);
                            }
                        }
                    }
                    else
                    {//不需要排班轴筛选
                        Data = loadData;
                    }
                }
                else
                {
                    LogUtils.Info("开始查询当天排班，SQL： SELECT * FROM V_YIYUANDTPBXX_MCP  where dangtianksdm = '" + keShiDM + "'  ");

                    DataTable dt = SWSoft.Framework.DBVisitor.ExecuteTable(@" SELECT * FROM V_YIYUANDTPBXX_MCP  where dangtianksdm = '" + keShiDM + "'  ", "");
                    foreach (DataRow r in dt.Rows)
                    {
                        I_PaiBan p = new I_PaiBan();
                        p.PaiBanLX = 2;
                        // The weekly ID falls back to the same-day ID when the row has no weekly
                        // ID.
                        p.YiZhouPBID = string.IsNullOrEmpty(r["YIZHOUPBID"].ToString()) ? r["DANGTIANPBID"].ToString() : r["YIZHOUPBID"].ToString();
                        p.GuaHaoLB = r["DANGTIANPBLBDM"].ToString();
                        p.JiuZhenDD = r["GUAHAOKSWZMC"].ToString();
                        p.KeShiDM = r["DANGTIANKSDM"].ToString();
                        p.KeShiMC = r["DANGTIANKSMC"].ToString();
                        p.PaiBanSJFW = string.Empty;
                        // Only the date part of the same-day date is kept.
                        p.PaiBanRQ = Convert.ToDateTime(r["DANGTIANPBRQ"]).Date;
                        // The same-day count column serves both as the total and as the stop test,
                        // so a "0" count gives a total of 0 and a stop flag of 1.
                        p.ShangWuHYZS = int.Parse(r["DANGTIANSWXH"].ToString());
                        p.ShangWuHYSYS = int.Parse(r["ShangWuHYSYS"].ToString());
                        p.ShangWuTZZT = r["DANGTIANSWXH"].ToString() == "0" ? 1 : 0;
                        p.XiaWuHYZS = int.Parse(r["DANGTIANXWXH"].ToString());
                        p.XiaWuHYSYS = int.Parse(r["XiaWuHYSYS"].ToString());
                        p.XiaWuTZZT = r["DANGTIANXWXH"].ToString() == "0" ? 1 : 0;
                        p.YiShengDM = r["DANGTIANYSDM"].ToString();
                        p.YiShengXM = r["DANGTIANYSXM"].ToString();
                        if (string.IsNullOrEmpty(p.YiShengDM))
                        {
                            p.YiShengDM = "*";
                            if (!string.IsNullOrEmpty(r["DANGTIANYSXM"].ToString()))
                            {
                                p.YiShengXM = r["DANGTIANYSXM"].ToString();
                            }
                            else
                            {
                                p.YiShengXM = "普通";
                            }
                        }
                        p.ZhenLiaoFei = decimal.Parse(r["ZHENLIAOFEI"].ToString()) + decimal.Parse(r["ZHENLIAOJSF"].ToString());
                        p.ZhenLiaoJSF = decimal.Parse(r["ZHENLIAOJSF"].ToString());
                        p.DangTianPBID = r["DANGTIANPBID"].ToString();
                        Data.Add(p);
                    }
                }
                // An empty result returns code -1 with no payload instead of an empty list.
                if (Data.Any())
                {
                    return ToolMethod.PackResult(1, ToolMethod.ToJson(Data));
                }
                else
                {
                    return ToolMethod.PackResult(-1);
                }
            }
            catch (Exception ex)
            {
                // The full exception is logged and then rethrown, so callers get the exception
                // rather than an OSPResult.
                LogUtils.Error(ex.ToString());
                throw ex;
            }
        }
    }
}
