/*
 * Books an outpatient registration for a patient who has already paid, inside one
 * hospital-database transaction, and returns the registration details. It checks the request,
 * looks up the patient by card number and the schedule for the visit date, then calls a stored
 * procedure to create the registration. Next it stamps the payment's order numbers onto the
 * account record and commits. On every failure before the commit it rolls back and, if an amount
 * above zero was paid, asks ToolMethod.TuiFEi to refund it. A shared flag keeps the catch block
 * from undoing a registration that has already been committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Data;

using MediMCP.Entity;
using MediMCP.Entity.General;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.ORM;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.Entity;
using System.Data.Common;

namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    public partial class OSPMenZhen : OSPBase
    {
        #region


        /// <summary>
        /// 挂号付款
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        public virtual OSPResult GuaHaoFkHis4(string inData)
        {
            // 解密
            I_TranGuaHaoFK_Req req = ToolMethod.ToEntity<I_TranGuaHaoFK_Req>(inData);
            // The context is disposed when the method leaves this block, whether it returns early
            // or throws.
            using (AdapterContext_HisDb db = new AdapterContext_HisDb())
            {
                // Every early-return path before the commit calls Trans.Rollback, except the two
                // patient-lookup failures. The outer catch rolls back whatever is still open.
                var Trans = db.Database.BeginTransaction();
                // Once committed, the registration stands: it is neither rolled back nor refunded.
                bool committed = false;
                // Any exception thrown after validation lands in the outer catch. That catch
                // refunds and rolls back only if the commit has not happened yet.
                try
                {
                    // This is the distance from today to the visit date in whole or fractional
                    // days. A value of 0 means today and a value above 0 means a later date. A
                    // past date or a date with a time of day gives a value that runs neither
                    // schedule check below.
                    double days = 0;
                    // 参数校验。挂号电话增加号源类型   排班ID   上下午
                    try
                    {
                        // A null JiuZhenRQ becomes an empty string through Nullable.ToString, so
                        // the check receives "" rather than null.
                        ToolMethod.VerifyNullValue("JiuZhenRQ", req.JiuZhenRQ.ToString());
                        ToolMethod.VerifyNullValue("JiuZhenKH", req.JiuZhenKH);
                        // For example, a JiuZhenRQ of tomorrow at midnight gives days = 1 and
                        // leads to the weekly-schedule check. A JiuZhenRQ of today at midnight
                        // gives 0 and leads to the same-day check.
                        days = (Convert.ToDateTime(req.JiuZhenRQ) - DateTime.Today).TotalDays;
                        ToolMethod.VerifyNullValue("GuaHaoBC", req.GuaHaoBC);
                        ToolMethod.VerifyNullValue("YiZhouPBID", req.YiZhouPBID);
                        // DangTianPBID is required only for same-day visits, because only that
                        // path reads the same-day schedule.
                        if (days == 0)
                            ToolMethod.VerifyNullValue("DangTianPBID", req.DangTianPBID);
                        ToolMethod.VerifyNullValue("KeShiDM", req.KeShiDM);
                    }
                    catch (Exception exps)
                    {
                        // Any exception from the checks above is reported as -1001 with the
                        // exception's own message, after a rollback and a refund.
                        Trans.Rollback();
                        if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                        {
                            // The refund request is one '#'-joined string made of the current time
                            // as yyyyMMddHHmmss, ShangHuDDH, the request's DingDanHao, the literal
                            // 1, the amount and LaiYuan. The same format is repeated at every
                            // refund point in this method.
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                        }
                        return ToolMethod.PackResult(-1001, null, exps.Message);
                    }

                    //  凭据卡号转换
                    string JiuZhenKH_t = string.Empty;
                    // An empty card number leaves JiuZhenKH_t empty, so the patient query below
                    // runs with an empty parameter.
                    if (!string.IsNullOrEmpty(req.JiuZhenKH))
                    {
                        // The converted card number is used for the lookup. If the conversion
                        // returns nothing, the card number from the request is kept unchanged.
                        JiuZhenKH_t = ChangeJiuZhenKH(req.JiuZhenKH, "0");
                        if (string.IsNullOrEmpty(JiuZhenKH_t))
                            JiuZhenKH_t = req.JiuZhenKH;
                    }

                    // A paid request must carry a merchant order number, because the refund string
                    // and the later UPDATE both depend on ShangHuDDH.
                    if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                    {
                        if (req.MenZhenJYLS == null || string.IsNullOrEmpty(req.MenZhenJYLS.ShangHuDDH))
                        {
                            Trans.Rollback();
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                            return ToolMethod.PackResult(-1004, null, "挂号操作：支付宝交易流水或商户订单号为空！");
                        }
                    }
                    // A missing doctor code is replaced with "*" before anything further uses the
                    // request.
                    if (string.IsNullOrEmpty(req.YiShengDM))
                        req.YiShengDM = "*";
                    //挂号支持上下午
                    if (req.GuaHaoBC != "1" && req.GuaHaoBC != "2")
                    {
                        Trans.Rollback();
                        if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                        return ToolMethod.PackResult(-1004, null, "挂号操作：上下午有误,传入非指定值1或2");
                    }
                    // One parameter list is shared by every query in this method. It is cleared
                    // before each reuse so that old parameters do not leak into the next
                    // statement.
                    List<DbParameter> Params = new List<DbParameter>();
                    Params.Add(DbAccess.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, JiuZhenKH_t, ParameterDirection.Input));
                    // 查询单条
                    string Sql = "SELECT * FROM V_BINGRENXX_MCP  A    where A.JIUZHENKH=:PARM_JIUZHENKH ";
                    // The card number is inserted into the SQL text only for the log line. The
                    // query itself stays parameterized.
                    LogUnitOSP.Info("挂号付款 ------取病人信息 " + Sql.Replace(":PARM_JIUZHENKH", JiuZhenKH_t));
                    IList<Db_BingRenXX> listBingRen = DbAccess.ExecuteList<Brivivia.CSPAdapter.ORM.Db_BingRenXX>(Sql, Params.ToArray());
                    // No matching card returns -3002, with a refund if an amount above zero was
                    // paid.
                    if (listBingRen.Count == 0)
                    {
                        //根据传进来的就诊卡号，但是院内没有该就诊卡号的病人信息
                        if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                        return ToolMethod.PackResult(-3002, null, "挂号操作：根据传入的就诊卡号未找到相关病人信息");
                    }
                    // Only the first matching patient row is compared. It must match BingRenXM
                    // exactly, as an ordinal, case-sensitive string comparison.
                    if (listBingRen.FirstOrDefault().XINGMING != req.BingRenXM)
                    {
                        // 收入就诊卡病人姓名与医院病人姓名不一致
                        if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                        return ToolMethod.PackResult(-2002, null, "挂号操作：根据传入的病人姓名与医院病人姓名不一致");
                    }


                    int regControlNums = Convert.ToInt32(ToolMethod.ConfigValue("RegControlNums", "3"));

                    DateTime dateTime = DateTime.Now;
                    if (req.JiuZhenRQ.HasValue)
                    {
                        dateTime = req.JiuZhenRQ.Value;
                    }


                    // For a future date, the weekly schedule row must exist for YiZhouPBID. Only
                    // its existence is checked, not its session counts.
                    if (days > 0)
                    {

                        Params.Clear();
                        //2、取一周排班信息
                        Params.Add(db.CreateParameter(db, ":PARM_YIZHOUPBID", DbType.AnsiString, req.YiZhouPBID, ParameterDirection.Input));
                        Sql = @" SELECT * FROM V_YIYUANYZPBXX_MCP WHERE YIZHOUPBID=:PARM_YIZHOUPBID ";
                        IList<Db_YiYuanYZPBXX> listYiZhou = DbAccess.ExecuteList<Brivivia.CSPAdapter.ORM.Db_YiYuanYZPBXX>(Sql, Params.ToArray());
                        LogUtils.Info("挂号付款 ------取一周排班信息 " + Sql);
                        if (listYiZhou.Count == 0)
                        {
                            Trans.Rollback();
                            if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                            {
                                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                            }
                            return ToolMethod.PackResult(-3005, null, "挂号操作：根据一周Id未找到一周排班数据");
                        }

                    }
                    // For a same-day visit, the schedule row must exist, and the requested
                    // half-day must not hold -1 in its count column.
                    if (days == 0)
                    {
                        Params.Clear();
                        //3、取当天排班信息
                        Params.Add(db.CreateParameter(db, ":PARM_DANGTIANPBID", DbType.AnsiString, req.DangTianPBID, ParameterDirection.Input));
                        Sql = @" SELECT * FROM V_YIYUANDTPBXX_MCP  WHERE DANGTIANPBID=:PARM_DANGTIANPBID ";
                        IList<Db_YiYuanDTPBXX> listDangTian = DbAccess.ExecuteList<Db_YiYuanDTPBXX>(Sql, Params.ToArray());
                        LogUtils.Info("挂号付款 ------取当天排班信息 " + Sql);
                        if (listDangTian.Count == 0)
                        {
                            Trans.Rollback();
                            if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                            {
                                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                            }
                            return ToolMethod.PackResult(-3005, null, "挂号操作：根据当天Id未找到当天排班数据");
                        }
                        //挂号支持上下午
                        if (req.GuaHaoBC == "1" && listDangTian.FirstOrDefault().DANGTIANSWXH == -1)
                        {
                            Trans.Rollback();
                            if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                            {
                                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                            }
                            return ToolMethod.PackResult(-2022, null, "挂号操作：该日期上午已停诊");
                        }
                        //挂号支持上下午
                        if (req.GuaHaoBC == "2" && listDangTian.FirstOrDefault().DANGTIANXWXH == -1)
                        {
                            Trans.Rollback();
                            if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                            {
                                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                            }
                            return ToolMethod.PackResult(-2022, null, "挂号操作：该日期下午已停诊");
                        }
                    }

                    //---------调用存储过程插入数据开始---------------------------------------------------
                    LogUnitOSP.Info("挂号付款 ------将挂号信息插入数据库开始 ");
                    // A LaiYuan of 1 selects WEIXINJYLX and any other value selects ZHIFUBAOJYLX.
                    // The same choice is made again for @PRM_ZHIFUFSID.
                    string jiaoyilx = req.MenZhenJYLS.LaiYuan == 1 ? WEIXINJYLX : ZHIFUBAOJYLX;
                    int shangxiawbz = req.GuaHaoBC == "1" ? 0 : 1;
                    // This logs the values that are about to be bound, in the procedure's own
                    // parameter order. It includes the constant IDs and the session flag.
                    LogUnitOSP.Info(string.Format(@"PKG_GY_WEBJK.PRC_MZ_WEBGH入参:PRM_YUANQUID【1】，PRM_YINGYONGID【2301】，PRM_BINGRENID【{0}】，PRM_FEIYONGLB【{1}】，",
                                  listBingRen.FirstOrDefault().BINGRENID, listBingRen.FirstOrDefault().FEIYONGLB)
                                 + string.Format(@"PRM_FEIYONGXZ【{0}】，PRM_SHOUFEIREN【{1}】，PRM_ZHIFUFSID【{2}】，PRM_JINE【{3}】，PRM_GONGZUOZID【{4}】，"
                                                 , listBingRen.FirstOrDefault().FEIYONGXZ, CAOZUOYDM, jiaoyilx, req.MenZhenJYLS.JinE, 13)
                                 + string.Format(@"PRM_PAIBANID【{0}】，PRM_SHANGXIAWBZ【{1}】，PRM_YUYUEID【】，PRM_YUYUELX【】，PRM_GUAHAOXH【】，PRM_JIAOYILIUSHUIHAO【】"
                                                 , req.DangTianPBID, shangxiawbz));
                    Params.Clear();
                    // The parameters are bound by name, and the constant values are passed as
                    // strings. PAIBANID is taken from DangTianPBID even when the visit is on a
                    // later date.
                    Params.Add(db.CreateParameter(db, "@PRM_YUANQUID", DbType.AnsiString, "1", ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_YINGYONGID", DbType.AnsiString, "2301", ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_BINGRENID", DbType.AnsiString, listBingRen.FirstOrDefault().BINGRENID, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_FEIYONGLB", DbType.AnsiString, listBingRen.FirstOrDefault().FEIYONGLB, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_FEIYONGXZ", DbType.AnsiString, listBingRen.FirstOrDefault().FEIYONGXZ, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_SHOUFEIREN", DbType.AnsiString, CAOZUOYDM, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_ZHIFUFSID", DbType.AnsiString, req.MenZhenJYLS.LaiYuan == 1 ? WEIXINJYLX : ZHIFUBAOJYLX, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_JINE", DbType.Decimal, req.MenZhenJYLS.JinE, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_GONGZUOZID", DbType.AnsiString, "13", ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_PAIBANID", DbType.AnsiString, req.DangTianPBID, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_SHANGXIAWBZ", DbType.Int32, req.GuaHaoBC == "1" ? 0 : 1, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_YUYUEID", DbType.AnsiString, "", ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_YUYUELX", DbType.AnsiString, "", ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_GUAHAOXH", DbType.AnsiString, "", ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, "@PRM_JIAOYILIUSHUIHAO", DbType.AnsiString, "", ParameterDirection.Input));
                    // 输出
                    Params.Add(db.CreateParameter(db, "@PRM_APPCODE", DbType.Int32, -1, ParameterDirection.Output));
                    // The output buffer is seeded with 200 spaces, so the bound value has a length
                    // of 200 characters before the procedure fills it.
                    Params.Add(db.CreateParameter(db, "@PRM_DATABUFFER", DbType.AnsiString, string.Empty.PadRight(200), ParameterDirection.Output));

                    // 执行过程
                    DbCommand cmd = db.ExeProcedure(db, "PKG_GY_WEBJK.PRC_MZ_WEBGH", Params.ToArray());
                    // The procedure reports success only when @PRM_APPCODE reads "1". Any other
                    // value triggers a rollback and returns -4004 with the procedure's buffer
                    // text.
                    if (Params.Where(e => e.ParameterName == "@PRM_APPCODE").ToList()[0].Value.ToString() != "1")
                    {
                        Trans.Rollback();
                        // This refund string adds the procedure's buffer text as an extra '#'
                        // field after LaiYuan, unlike the other refund calls.
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan + "#" + Params.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value.ToString());
                        return ToolMethod.PackResult(-4004, null, Params.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value.ToString());
                    }

                    LogUnitOSP.Info("挂号付款 ------将挂号信息插入数据库结束 ");
                    // On success, the buffer is a '|'-separated list. Field 8 is the registration
                    // ID, and fields 1 and 2 become HouZhenDD and HouZhenSJ. A buffer with fewer
                    // than nine fields throws here, which rolls back and refunds through the outer
                    // catch.
                    string[] ids = Params.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value.ToString().Split('|');
                    string GUAHAOID = ids[8];

                    // 更新挂号业务流水表
                    Params.Clear();
                    // The UPDATE writes ShangHuDDH into zifu2 and MenZhenJYLS.DingDanHao into
                    // zifu1 on the account rows whose MENZHENID equals the new registration ID.
                    Params.Add(db.CreateParameter(db, ":PARM_ZFB_SHDH", DbType.AnsiString, req.MenZhenJYLS.ShangHuDDH, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, ":PARM_DDH", DbType.AnsiString, req.MenZhenJYLS.DingDanHao, ParameterDirection.Input));
                    Params.Add(db.CreateParameter(db, ":PARM_GUAHAOID", DbType.AnsiString, GUAHAOID, ParameterDirection.Input));
                    // 写入缴费信息到记录表，用于退费
                    var updatedRows = db.ExecuteSql(db, @"UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH  WHERE MENZHENID=:PARM_GUAHAOID", Params.ToArray());
                    LogUnitOSP.Info("挂号付款 ------更新收费1 ");
                    // The commit happens only when at least one row is updated. Zero updated rows
                    // lead to a rollback, a refund and a -4004 result.
                    if (updatedRows > 0)
                    {
                        Trans.Commit();
                        // From here on, the outer catch returns an error without rolling back or
                        // refunding. It does this because the registration already exists.
                        committed = true;
                    }
                    else
                    {
                        Trans.Rollback();
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                        return ToolMethod.PackResult(-4004, null, "更新支付宝商户订单号出错!");
                    }

                    // The sequence number is returned empty, and the waiting place and time come
                    // straight from the procedure's buffer.
                    I_TranGuaHaoFK_Rep result = new I_TranGuaHaoFK_Rep();
                    result.GuaHaoID = GUAHAOID;
                    result.GuaHaoXH = "";
                    result.HouZhenDD = ids[1];
                    result.HouZhenSJ = ids[2];
                    Params.Clear();
                    // The fee items are read back after the commit through the view keyed by the
                    // new registration ID.
                    Params.Add(DbAccess.CreateParameter(":PARM_GUAHAOID", DbType.AnsiString, GUAHAOID, ParameterDirection.Input));
                    Sql = " SELECT * FROM V_GUAHAO2_MCP WHERE GUAHAOID=:PARM_GUAHAOID ";
                    IList<DB_GUAHAO2> listMenZhenYJ = DbAccess.ExecuteList<DB_GUAHAO2>(Sql, Params.ToArray());
                    // Each fee row becomes one order item with quantity 1. Unit price and amount
                    // both equal XIANGMUDJ, so a row priced 12.50 yields DanJia 12.50 and JinE
                    // 12.50. The self-paid amounts are set to zero and ZiFuBL to 1.
                    List<I_MenZhenYJ> zhenYLst = listMenZhenYJ == null ? null :
                        listMenZhenYJ.Select(s =>
                        {
                            int one = 1;
                            return new I_MenZhenYJ
                            {
                                GuaHaoID = GUAHAOID,
                                JiuZhenKH = req.JiuZhenKH,
                                JiuZhenJLID = "-1",
                                DanJia = s.XIANGMUDJ,
                                JinE = s.XIANGMUDJ,
                                ZiFeiJE = 0.00m, //、必填
                                ZiFuJE = 0.00m, //、必填
                                ZiLiJE = 0.00m,  //、必填
                                ShuLiang = one,
                                QiangZhiZFBZ = "0",
                                ZhenLiaoGLDM = s.XIANGMUGLDM,
                                ZhenLiaoGLMC = s.XIANGMUGLMC,
                                ZhenLiaoDM = s.XIANGMUDM,
                                ZhenLiaoMC = s.XIANGMUMC,
                                ZiFuBL = one
                            };
                        }).ToList();
                    // The list is null only if the query returned null; an empty query result
                    // gives an empty list.
                    result.MenZhenYJList = zhenYLst;//组装诊疗医嘱


                    LogUnitOSP.Info("挂号付款 ------成功返回 ");
                    // Success is code 1, with the response serialized to JSON as the payload.
                    return ToolMethod.PackResult(1, ToolMethod.ToJson(result), null);
                }
                catch (Exception exp)
                {
                    // Every exception is logged first and then returned as -4004 with its message,
                    // whichever branch runs.
                    LogUtils.Error("挂号支付失败！", exp);
                    if (committed)
                        return ToolMethod.PackResult(-4004, null, exp.Message);
                    Trans.Rollback();
                    // Before the commit, a refund is sent only when MenZhenJYLS is present and its
                    // amount is above zero.
                    if (req.MenZhenJYLS != null && req.MenZhenJYLS.JinE > 0)
                    {
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + req.MenZhenJYLS.ShangHuDDH + "#" + req.DingDanHao + "#1#" + req.MenZhenJYLS.JinE + "#" + req.MenZhenJYLS.LaiYuan);
                    }
                    return ToolMethod.PackResult(-4004, null, exp.Message);
                }
            }
        }
        #endregion





    }
}
