/*
 * Settles an outpatient charge paid at the clinic desk or through an online payment record. The
 * request is first pre-settled through JieSuanMX, and the amount it computes must equal the amount
 * paid. Inside one HIS database transaction the code then gets a new transaction serial number,
 * stamps it on the prescription and exam rows, optionally updates batch stock per prescription,
 * and calls the settlement procedure. When a payment record (MenZhenJYLS) is present, every
 * failure after the first payment-info check calls ToolMethod.TuiFEi with the same '#'-joined
 * fields before returning a negative code. Class-level flags and values (isUpdateFeiYongLB,
 * UpdatePCKCXX, ChangeYBFYLB, CAOZUOYDM, WEIXINJYLX, ZHIFUBAOJYLX) steer which optional steps run.
 */
#region NameSpace
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Data;
using Brivivia.CSPAdapter.ORM;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.BizHandler;
using MediMCP.Entity.General;
using MediMCP.Entity.General.Entity;
using System.Data.Common;
using System.Data.Entity;
#endregion

namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    public partial class OSPMenZhen : OSPBase
    {
        #region 门诊_结算

        /// <summary>
        /// 门诊诊间支付费用结算
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        public virtual OSPResult MenZhenJieSuan(string inData)
        {
            // Parsing happens outside the try block, so any exception thrown while converting
            // inData reaches the caller instead of becoming an error result.
            var i_in = inData.ToEntity<I_TranJieSuan_Req_New_Ex>();
            try
            {
                // 如果传入了门诊交易流水，则校验支付信息是否完整，不完整则无法继续操作
                if (i_in.MenZhenJYLS != null)
                {
                    // A payment record must carry the merchant order number, the order number and
                    // an amount, because the refund calls and the final account-detail update
                    // below read these fields. This check returns -1005 without a refund.
                    if (string.IsNullOrEmpty(i_in.MenZhenJYLS.ShangHuDDH)
                        || string.IsNullOrEmpty(i_in.MenZhenJYLS.DingDanHao)
                        || !i_in.MenZhenJYLS.JinE.HasValue)
                    {
                        return ToolMethod.PackResult(-1005, null, "门诊支付操作：支付信息为空，无法继续交易");
                    }
                }

                // The pre-settlement request copies only these five fields from the settlement
                // request.
                var i_in_yjs = new I_TranYuJieSuan_Req_Ex()
                {
                    BingRenXM = i_in.BingRenXM,
                    FeiYongLBDM = i_in.FeiYongLBDM,
                    JiuZhenJLID = i_in.JiuZhenJLID,
                    JiuZhenKH = i_in.JiuZhenKH,
                    ChuFangID = i_in.ChuFangID
                };

                // The response of JieSuanMX is used twice: its OutMsg is parsed below for the
                // charge amount and the prescription and exam lists, and it is returned as the
                // final success payload.
                var yjs_result = JieSuanMX(i_in_yjs.ToJson(), 0);
                if (yjs_result.ErrorCode < 0)
                {
                    if (i_in.MenZhenJYLS != null)
                    {
                        // The refund string joins six fields with '#': the current time as
                        // yyyyMMddHHmmss, the merchant order number from the payment record,
                        // DingDanHao from the request root rather than from the payment record,
                        // the literal 1, the paid amount and the payment source. Every later
                        // refund call builds the same string.
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + i_in.MenZhenJYLS.ShangHuDDH + "#" + i_in.DingDanHao + "#" + 1 + "#" + i_in.MenZhenJYLS.JinE + "#" + i_in.MenZhenJYLS.LaiYuan);
                    }
                    return yjs_result;
                }

                var out_jiesuan = yjs_result.OutMsg.ToEntity<I_TranJieSuan_Rep>();
                
                #region 预结算成功 ，接着处理缴费
                LogUtils.Debug("门诊缴费操作：预结算成功:");

                // The card number is converted through ChangeJiuZhenKH with "0". An empty result
                // falls back to the raw card number. A request with no card leaves this empty, and
                // that empty value then feeds the optional update SQL and the patient lookup.
                string JiuZhenKH = string.Empty;
                if (!string.IsNullOrEmpty(i_in.JiuZhenKH))
                {
                    JiuZhenKH = ChangeJiuZhenKH(i_in.JiuZhenKH, "0");
                    if (string.IsNullOrEmpty(JiuZhenKH))
                    {
                        JiuZhenKH = i_in.JiuZhenKH;
                    }
                }

                if (i_in.MenZhenJYLS != null)
                {
                    // The check is an exact match. For example, a computed 35.50 against a paid
                    // 35.49 triggers a refund and returns -1010 before any database write.
                    if (out_jiesuan.ShouFeiJE != i_in.MenZhenJYLS.JinE)
                    {
                        ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + i_in.MenZhenJYLS.ShangHuDDH + "#" + i_in.DingDanHao + "#1#" + i_in.MenZhenJYLS.JinE + "#" + i_in.MenZhenJYLS.LaiYuan);
                        return ToolMethod.PackResult(-1010, null, "门诊缴费支付操作：传入支付金额[" + i_in.MenZhenJYLS.JinE + "]与实际计算金额[" + out_jiesuan.ShouFeiJE + "]不符，无法继续交易");
                    }
                }
                else
                {
                    // Without a payment record, the computed amount is compared with the request's
                    // own JinE, and a mismatch returns -1010 with no refund.
                    if (out_jiesuan.ShouFeiJE != i_in.JinE)
                    {
                        return ToolMethod.PackResult(-1010, null, "门诊缴费支付操作：传入支付金额[" + Convert.ToString(i_in.JinE) + "]与实际计算金额[" + out_jiesuan.ShouFeiJE + "]不符，无法继续交易");
                    }
                }

                #region 开启事务
                // This accessor is used only for the optional fee-category update. It runs before
                // the HIS transaction below is opened.
                DBAccessor dbAccessor = new DBAccessor("ZJHIS");

                if (isUpdateFeiYongLB)
                {
                    // For every unsettled detail row (null shoufeiid) on prescriptions of the
                    // patient holding this card, zilije is set to jiesuanje and zifeije to zero.
                    // Single quotes in the card number are doubled before it is inlined.
                    string updateSql = "update mz_chufang2 set zilije = jiesuanje,zifeije = 0.0000 where chufangmxid in (SELECT chufangmxid FROM mz_chufang1 a, mz_chufang2 b, gy_bingrenxx c WHERE a.chufangid = b.chufangid AND a.bingrenid = c.bingrenid AND c.jiuzhenkh = '" + JiuZhenKH.Replace("'", "''") + "' AND nvl(a.shoufeiid, 'x') = 'x' )";
                    LogUtils.Info("更新费用类别为现金执行SQL:[" + updateSql + "]");
                    int updateResult = dbAccessor.ExecuteSql(updateSql);
                    // A zero-row update is only logged as a failure, and the settlement carries
                    // on.
                    string ifsuccess = updateResult > 0 ? "成功" : "失败";
                    LogUtils.Info("更新医保患者开立的处方数据结果:[" + ifsuccess + "]");
                }

                // Every later write goes through his_db, so the single Commit near the end
                // publishes all of them together and each Rollback discards them.
                using (AdapterContext_HisDb his_db = new AdapterContext_HisDb())
                {
                    DbContextTransaction hisTransaction = his_db.Database.BeginTransaction();
                    try
                    {
                        // These are the inputs to PRC_GY_GETORDER: campus "1" and table
                        // MZ_JIAOYILSH. The output buffer is pre-padded to 200 characters so the
                        // procedure has room to return its text.
                        List<DbParameter> list_param_ok = new List<DbParameter>()
                        {
                                his_db.CreateParameter(his_db,"@PARM_YUANQUID",DbType.AnsiString,"1",ParameterDirection.Input),
                                his_db.CreateParameter(his_db,"@PARM_BIAOMING",DbType.AnsiString,"MZ_JIAOYILSH",ParameterDirection.Input),
                                his_db.CreateParameter(his_db,"@PRM_APPCODE",DbType.Int32,-1,ParameterDirection.Output),
                                his_db.CreateParameter(his_db,"@PRM_DATABUFFER",DbType.AnsiString,string.Empty.PadRight(200),ParameterDirection.Output)
                        };
                        var pro_result = his_db.ExeProcedure(his_db, "PKG_GY_WEBJK.PRC_GY_GETORDER", list_param_ok.ToArray());
                        // Index 2 is the output status, and only "1" counts as success. On failure
                        // index 3 holds the message returned with -4002. On success index 3 holds
                        // the new serial number read below.
                        if (list_param_ok[2].Value.ToString() != "1")
                        {
                            hisTransaction.Rollback();
                            if (i_in.MenZhenJYLS != null)
                            {
                                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + i_in.MenZhenJYLS.ShangHuDDH + "#" + i_in.DingDanHao + "#1#" + i_in.MenZhenJYLS.JinE + "#" + i_in.MenZhenJYLS.LaiYuan);
                            }
                            return ToolMethod.PackResult(-4002, null, list_param_ok[3].Value.ToString());
                        }

                        var new_jysh = list_param_ok[3].Value.ToString();
                        string querySql = string.Empty;

                        // These builders produce quoted, comma-separated ID lists for SQL IN
                        // clauses. For example, prescriptions 101 and 102 become '101','102'.
                        StringBuilder sb_chufangid = new StringBuilder(), sb_yijiid = new StringBuilder();

                        // rowCount counts prescriptions plus exam items. For example, two
                        // prescriptions and one exam give 3, which is passed to the settlement
                        // procedure as PRM_ROWCOUNT.
                        int rowCount = 0;

                        //更新处方
                        if (out_jiesuan.MenZhenCFList != null)
                        {
                            foreach (var chufang in out_jiesuan.MenZhenCFList)
                            {
                                // The first ID is appended without a leading comma and each later
                                // ID with one. Embedded quotes are doubled because the list is
                                // inlined into SQL text.
                                if (string.IsNullOrEmpty(sb_chufangid.ToString()))
                                    sb_chufangid.Append("'" + (chufang.ChuFangID + "").Replace("'", "''") + "'");
                                else
                                    sb_chufangid.Append(",'" + (chufang.ChuFangID + "").Replace("'", "''") + "'");
                                rowCount++;
                            }
                        }
                        if (out_jiesuan.MenZhenYJList != null)
                        {
                            foreach (var yiji in out_jiesuan.MenZhenYJList)
                            {
                                if (string.IsNullOrEmpty(sb_yijiid.ToString()))
                                    sb_yijiid.Append("'" + (yiji.YiJiID + "").Replace("'", "''") + "'");
                                else
                                    sb_yijiid.Append(",'" + (yiji.YiJiID + "").Replace("'", "''") + "'");
                                rowCount++;
                            }
                        }

                        // The serial number is bound as a parameter, while the ID list is inlined
                        // into the IN clause. This update and the exam update below are skipped
                        // when their lists are empty.
                        if (!string.IsNullOrEmpty(sb_chufangid.ToString()))
                        {
                            list_param_ok.Clear();
                            list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_JIAOYILSH", DbType.AnsiString, new_jysh, ParameterDirection.Input));
                            querySql = string.Format("UPDATE MZ_CHUFANG1 SET JIAOYILSH = :PARM_JIAOYILSH WHERE CHUFANGID IN ({0}) ", sb_chufangid.ToString());
                            int cfUpdate = his_db.ExecuteSql(his_db, querySql, list_param_ok.ToArray());
                        }
                        if (!string.IsNullOrEmpty(sb_yijiid.ToString()))
                        {
                            list_param_ok.Clear();
                            list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_JIAOYILSH", DbType.AnsiString, new_jysh, ParameterDirection.Input));
                            querySql = string.Format("UPDATE MZ_YIJI1 SET JIAOYILSH = :PARM_JIAOYILSH WHERE YIJIID IN ({0}) ", sb_yijiid.ToString());
                            int yjUpdate = his_db.ExecuteSql(his_db, querySql, list_param_ok.ToArray());
                        }

                        // 更新处方关联的批次库存信息   

                        LogUtils.Info("是否更新处方批次库存信息:" + (UpdatePCKCXX ? "是" : "否"));
                        // Batch stock is updated only when the UpdatePCKCXX flag is set, one
                        // procedure call per prescription.
                        if (UpdatePCKCXX)
                        {
                            // Removing the quotes recovers the bare IDs. For example, '101','102'
                            // becomes 101,102, which splits into two IDs.
                            string allCFID = sb_chufangid.ToString().Replace("'", "");
                            if (allCFID.Length > 0)
                            {
                                LogUtils.Info("更新处方批次库存信息...");
                                string[] arrCFID = allCFID.ToString().Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                LogUtils.Info(string.Format("处方条数:{0}", arrCFID.Length));
                                foreach (string chuFangID in arrCFID)
                                {
                                    try
                                    {
                                        list_param_ok.Clear();
                                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_CHUFANGID", DbType.AnsiString, chuFangID, ParameterDirection.Input));
                                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_DATABUFFER", DbType.AnsiString, string.Empty.PadRight(2000), ParameterDirection.Output));
                                        // PRC_DDJY_YAOPINPCKCXX reports problems through its
                                        // 2000-character output buffer rather than through a
                                        // status code.
                                        his_db.ExeProcedure(his_db, "PRC_DDJY_YAOPINPCKCXX", list_param_ok.ToArray());

                                        string updatePCKCXXResult = Convert.ToString(list_param_ok.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value);
                                        // Any non-blank text in the buffer is treated as a failure
                                        // message. The loop then rolls back, refunds and returns
                                        // -4004 at the first failing prescription, so later
                                        // prescriptions are not processed.
                                        if (!string.IsNullOrWhiteSpace(updatePCKCXXResult))
                                        {
                                            string errMsg = "更新处方批次库存信息失败，处方ID=[" + chuFangID + "]，原因：" + updatePCKCXXResult;
                                            LogUtils.Error(errMsg);
                                            hisTransaction.Rollback();
                                            if (i_in.MenZhenJYLS != null)
                                                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + i_in.MenZhenJYLS.ShangHuDDH + "#" + i_in.DingDanHao + "#1#" + i_in.MenZhenJYLS.JinE + "#" + i_in.MenZhenJYLS.LaiYuan);
                                            return ToolMethod.PackResult(-4004, null, errMsg);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A thrown exception for one prescription gets the same
                                        // rollback, refund and -4004 result, with the exception
                                        // text included in the logged message.
                                        string errMsg = string.Format("更新处方批次库存信息失败，处方ID=[{0}]，异常：{1}", chuFangID, ex);
                                        LogUtils.Error(errMsg);
                                        hisTransaction.Rollback();
                                        if (i_in.MenZhenJYLS != null)
                                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + i_in.MenZhenJYLS.ShangHuDDH + "#" + i_in.DingDanHao + "#1#" + i_in.MenZhenJYLS.JinE + "#" + i_in.MenZhenJYLS.LaiYuan);
                                        return ToolMethod.PackResult(-4004, null, errMsg);
                                    }
                                }
                            }
                        }

                        /*增加变更患者医保性质*/
                        list_param_ok.Clear();
                        // The patient row is read through DbAccess, not his_db, using the
                        // converted card number, and the first matching row is taken. Its
                        // BINGRENID, FEIYONGLB and FEIYONGXZ feed the settlement procedure.
                        list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_JIUZHENKH", DbType.AnsiString, JiuZhenKH, ParameterDirection.Input));
                        querySql = "SELECT * FROM V_BINGRENXX_MCP A WHERE A.JIUZHENKH=:PARM_JIUZHENKH ";
                        var brjbxx_dbmodel = DbAccess.ExecuteList<Db_BingRenXX>(querySql, list_param_ok.ToArray()).FirstOrDefault();
                        // When ChangeYBFYLB is set and the requested fee category is not "01", the
                        // loaded patient object is switched to category "01" and nature "XJ01".
                        // Those values reach the database as the settlement procedure's fee
                        // parameters.
                        if (this.ChangeYBFYLB && i_in_yjs.FeiYongLBDM != "01")
                        {
                            try
                            {
                                /*变更费用类别+费用信息*/
                                brjbxx_dbmodel.FEIYONGLB = "01";
                                brjbxx_dbmodel.FEIYONGXZ = "XJ01";

                                // This statement runs only when at least one prescription was
                                // collected. The exam branch below likewise needs at least one
                                // exam item.
                                if (!string.IsNullOrEmpty(sb_chufangid.ToString()))
                                {
                                    list_param_ok.Clear();
                                    list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_SFZH", DbType.AnsiString, brjbxx_dbmodel.ZHENGJIANHM, ParameterDirection.Input));
                                    list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_XM", DbType.AnsiString, brjbxx_dbmodel.XINGMING, ParameterDirection.Input));
                                    querySql = string.Format(" SELECT  TO_CHAR(NVL(LXDH,'0')) ShouJiHM,TO_CHAR(JZKH) JiuZhenKH,TO_CHAR(FEIYONGXZ) JiuZhenKLX,FEIYONGXZ FeiYongLX,FEIYONGXZ KaLeiXing,XIUGAISJ CaoZuoSJ FROM GY_BRJBXXK  where (SFZH =:PARM_SFZH) AND NVL(ZFPB,0) = 0 and xingming=:PARM_XM ", sb_chufangid.ToString());
                                    his_db.ExecuteSql(his_db, querySql, list_param_ok.ToArray());
                                }
                                if (!string.IsNullOrEmpty(sb_yijiid.ToString()))
                                {
                                    list_param_ok.Clear();
                                    list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_JZKH", DbType.AnsiString, JiuZhenKH, ParameterDirection.Input));
                                    list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_SFZH", DbType.AnsiString, brjbxx_dbmodel.ZHENGJIANHM, ParameterDirection.Input));
                                    list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_XM", DbType.AnsiString, brjbxx_dbmodel.XINGMING, ParameterDirection.Input));
                                    querySql = string.Format(" SELECT count(*) FROM GY_BRJBXXK  where  JZKH =:PARM_JZKH and  sfzh=:PARM_SFZH and xm=:PARM_XM AND NVL(ZFPB,0) = 0", sb_yijiid.ToString());
                                    his_db.ExecuteSql(his_db, querySql, list_param_ok.ToArray());
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any error here is logged with both ID lists and rethrown as a
                                // generic exception. The outer catch of this transaction turns it
                                // into a rollback, a refund and -4003.
                                LogUtils.Info("处方ID:[" + sb_chufangid.ToString() + "],医技ID:[" + sb_yijiid.ToString() + "];变更医保性质失败!" + ex.Message);
                                throw new Exception("变更医保性质失败!");
                            }
                        }

                        //进行缴纳费用
                        list_param_ok.Clear();
                        // The settlement procedure gets fixed values for campus ("1"), application
                        // ("0101") and workstation ("13"), the operator from CAOZUOYDM, and the
                        // new serial number.
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_YUANQUID", DbType.AnsiString, "1", ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_YINGYONGID", DbType.AnsiString, "0101", ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_BINGRENID", DbType.AnsiString, brjbxx_dbmodel.BINGRENID, ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_FEIYONGLB", DbType.AnsiString, brjbxx_dbmodel.FEIYONGLB, ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_FEIYONGXZ", DbType.AnsiString, brjbxx_dbmodel.FEIYONGXZ, ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_SHOUFEIREN", DbType.AnsiString, CAOZUOYDM, ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_JIAOYILSH", DbType.AnsiString, new_jysh, ParameterDirection.Input));

                        //支付方式
                        string zhifufs = string.Empty;
                        // Without a payment record, the amount stays 0 and the payment method is
                        // "1".
                        decimal zhiFuJE = default(decimal);
                        if (i_in.MenZhenJYLS != null)
                        {
                            // Source 1 maps to WEIXINJYLX. Any other value, for example 0 or 2,
                            // maps to ZHIFUBAOJYLX.
                            switch (i_in.MenZhenJYLS.LaiYuan)
                            {
                                case 1:
                                    zhifufs = WEIXINJYLX;
                                    break;
                                default:
                                    zhifufs = ZHIFUBAOJYLX;
                                    break;
                            }
                            // JinE has a value here because the check at the top rejects a payment
                            // record without one.
                            zhiFuJE = i_in.MenZhenJYLS.JinE.Value;
                        }
                        else
                        {
                            zhifufs = "1";
                        }

                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_ZHIFUFSID", DbType.AnsiString, zhifufs, ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_JINE", DbType.Decimal, zhiFuJE, ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_GONGZUOZID", DbType.AnsiString, "13", ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_ROWCOUNT", DbType.Int32, rowCount, ParameterDirection.Input));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_APPCODE", DbType.Int32, -1, ParameterDirection.Output));
                        list_param_ok.Add(his_db.CreateParameter(his_db, "@PRM_DATABUFFER", DbType.AnsiString, string.Empty.PadRight(2000), ParameterDirection.Output));

                        // The debug line lists every input except the amount and writes the
                        // workstation as the number 13.
                        LogUtils.Debug(string.Format("门诊缴费调用存储过程:PKG_GY_WEBJK.PRC_MZ_WEBJS\r\nPRM_YUANQUID:'1';PRM_YINGYONGID:'0101';PRM_BINGRENID:'{0}';PRM_FEIYONGLB:'{1}';PRM_FEIYONGXZ:'{2}';PRM_SHOUFEIREN:'{3}';PRM_JIAOYILSH:'{4}';PRM_ZHIFUFSID:'{5}';PRM_GONGZUOZID:'{6}';PRM_ROWCOUNT:'{7}';", brjbxx_dbmodel.BINGRENID, brjbxx_dbmodel.FEIYONGLB, brjbxx_dbmodel.FEIYONGXZ, CAOZUOYDM, new_jysh, zhifufs, 13, rowCount));
                        var pro_result_js = his_db.ExeProcedure(his_db, "PKG_GY_WEBJK.PRC_MZ_WEBJS", list_param_ok.ToArray());

                        // Output parameters are found by name rather than position. Any status
                        // other than "1" rolls back, refunds and returns the buffer text with
                        // -4004.
                        if (list_param_ok.Where(e => e.ParameterName == "@PRM_APPCODE").ToList()[0].Value.ToString() != "1")
                        {
                            hisTransaction.Rollback();

                            if (i_in.MenZhenJYLS != null)
                            {
                                ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + i_in.MenZhenJYLS.ShangHuDDH + "#" + i_in.DingDanHao + "#1#" + i_in.MenZhenJYLS.JinE + "#" + i_in.MenZhenJYLS.LaiYuan);
                            }
                            return ToolMethod.PackResult(-4004, null, list_param_ok.Where(e => e.ParameterName == "@PRM_DATABUFFER").ToList()[0].Value.ToString());
                        }

                        #region 当传入了交易流水和商户订单号时 需要去顺便更新交易流水表中 字符1 存储支付宝的联机交易号
                        // For a payment record, the merchant order number goes into zifu2 and the
                        // order number into zifu1 of the account-detail rows. The rows are located
                        // by the shoufeiid values on the settled prescriptions, the exams, or
                        // both, and the statement text is chosen by which ID lists are non-empty.
                        if (i_in.MenZhenJYLS != null)
                        {
                            if (!string.IsNullOrEmpty(sb_chufangid.ToString())
                                && !string.IsNullOrEmpty(sb_yijiid.ToString()))
                            {
                                querySql = string.Format(
                                    "UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH " +
                                    "WHERE SHOUFEIID IN (select shoufeiid from mz_chufang1 b where b.chufangid in ({0}) " +
                                    "union select shoufeiid from mz_yiji1 c where c.yijiid in ({1}) )", sb_chufangid, sb_yijiid);
                            }
                            else if (!string.IsNullOrEmpty(sb_chufangid.ToString())
                                && string.IsNullOrEmpty(sb_yijiid.ToString()))
                            {
                                querySql = string.Format(
                                    "UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH " +
                                    " WHERE SHOUFEIID IN (select shoufeiid from mz_chufang1 b where b.chufangid in ({0}) )"
                                    , sb_chufangid.ToString());
                            }
                            else if (string.IsNullOrEmpty(sb_chufangid.ToString())
                                && !string.IsNullOrEmpty(sb_yijiid.ToString()))
                            {
                                querySql = string.Format(
                                    "UPDATE gy_zhanghujymx SET zifu2 = :PARM_ZFB_SHDH,zifu1=:PARM_DDH " +
                                    " WHERE SHOUFEIID IN (" +
                                    "   select shoufeiid from mz_yiji1 c where c.yijiid in ({0}) )"
                                    , sb_yijiid.ToString());
                            }

                            list_param_ok.Clear();
                            list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_ZFB_SHDH", DbType.AnsiString, i_in.MenZhenJYLS.ShangHuDDH, ParameterDirection.Input));
                            list_param_ok.Add(his_db.CreateParameter(his_db, ":PARM_DDH", DbType.AnsiString, i_in.MenZhenJYLS.DingDanHao, ParameterDirection.Input));

                            LogUtils.Debug(querySql + ":" + i_in.MenZhenJYLS.ShangHuDDH);
                            his_db.ExecuteSql(his_db, querySql, list_param_ok.ToArray());
                        }
                        #endregion

                        #region 结算成功
                        // This is the only commit. On success the caller receives the
                        // pre-settlement response serialized to JSON.
                        hisTransaction.Commit();
                        return ToolMethod.PackResult(1, ToolMethod.ToJson(out_jiesuan), null);
                        #endregion

                    }
                    catch (Exception ex)
                    {
                        // Any exception inside the transaction, including the rethrow from the
                        // fee-category step, rolls back, refunds when paid online, and returns
                        // -4003 with the detailed exception text.
                        hisTransaction.Rollback();
                        if (i_in.MenZhenJYLS != null)
                        {
                            ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + i_in.MenZhenJYLS.ShangHuDDH + "#" + i_in.DingDanHao + "#" + 1 + "#" + i_in.MenZhenJYLS.JinE + "#" + i_in.MenZhenJYLS.LaiYuan);
                        }
                        return ToolMethod.PackResult(-4003, null, "门诊结算操作异常:" + LogUtils.GetDetailException(ex));
                    }
                }
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                // This catch handles exceptions raised before the transaction opens, such as
                // during pre-settlement parsing, the amount check or the optional update. It
                // refunds when a payment record exists and returns -4004.
                if (i_in.MenZhenJYLS != null)
                {
                    ToolMethod.TuiFEi(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + i_in.MenZhenJYLS.ShangHuDDH + "#" + i_in.DingDanHao + "#" + 1 + "#" + i_in.MenZhenJYLS.JinE + "#" + i_in.MenZhenJYLS.LaiYuan);
                }
                return ToolMethod.PackResult(-4004, null, "门诊结算操作异常:" + LogUtils.GetDetailException(ex));
            }
        }

        #endregion
    }
}
