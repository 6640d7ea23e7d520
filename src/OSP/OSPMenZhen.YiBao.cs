/*
 * Implements the medical-insurance steps of outpatient registration and payment: pre-settlement,
 * settlement, registration cancellation and refund. Each method turns its input (a JSON entity or
 * a '#'-separated string) into a request object and serialises it to JSON. It signs that JSON with
 * PrivateKeyPem through AlipaySignature and posts "bizcontent=<json>&sign=<hex>" to YinHaiURL with
 * BasicMethod.HttpPost. Replies are read as BizContent_Out; a call counts as successful only when
 * yad907 is "1" and yad909.code is "0". Three of the methods first resolve the card number and
 * look the patient up in V_BINGRENXX_MCP, and settlement also records the payment in
 * gy_zhanghujymx on the ZJHIS connection. Every outcome is returned through ToolMethod.PackResult,
 * with 1 for success and negative codes for failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.ORM;
using Brivivia.CSPAdapter.Common;
using MediMCP.Entity.General;

namespace Brivivia.CSPAdapter.BizMenZhen.OSP
{
    public partial class OSPMenZhen : OSPBase
    {
        #region 阿里
        /// <summary>
        /// 医保申请交易
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        public virtual OSPResult YiBaoYuJieSuan(string inData)
        {
            // Builds a pre-settlement request for either a registration (ChangJing 1) or an
            // outpatient payment (any other value), and returns the pending order number and
            // amount from the reply. It returns -1001 for failed validation or any caught
            // exception, -3002 when no patient matches the card, -4004 when the remote call or its
            // inner result fails, and 1 with the serialised I_YiBaoFY_Rep on success.
            string bizcontentjson = string.Empty;
            string cspouttext = string.Empty;
            LogUtils.Info("医保预结算明细入参：" + inData);
           // Deserialisation sits outside the try blocks, so an exception thrown here leaves this
           // method instead of becoming a -1001 result.
           I_TranMenZhenJFXX_Req jiaofeixx = ToolMethod.ToEntity<I_TranMenZhenJFXX_Req>(inData);

            I_YiBaoFY_Rep rep = new I_YiBaoFY_Rep();
            try
            {
                // Only the card number and the scene are checked up front. The registration fields
                // used later are not checked, so a null GuaHaoXX in scene 1 surfaces as an
                // exception inside the second try and comes back as -1001.
                ToolMethod.VerifyNullValue("JiuZhenKH", jiaofeixx.JiuZhenKH);
                ToolMethod.VerifyNullValue("ChangJing", jiaofeixx.ChangJing.ToString());
            }
            catch (Exception exp)
            {
                return ToolMethod.PackResult(-1001, null, exp.Message);
            }

            // The card number from the request is the fallback: ChangeJiuZhenKH with "0" may map
            // it to another number, and an empty result keeps the original.
            string JiuZhenKH = jiaofeixx.JiuZhenKH;
            if (!string.IsNullOrEmpty(jiaofeixx.JiuZhenKH))
            {
                JiuZhenKH = ChangeJiuZhenKH(jiaofeixx.JiuZhenKH, "0");
                if (string.IsNullOrEmpty(JiuZhenKH))
                {
                    JiuZhenKH = jiaofeixx.JiuZhenKH;
                }
            }

            #region 请求银海交易

            try
            {
                // Parameterised lookup by card number; the view row supplies the patient ID, name
                // and ID-document number sent to the remote service.
                string sql = @"SELECT * FROM V_BINGRENXX_MCP  A    where A.JIUZHENKH=:PARM_JIUZHENKH ";

                List<System.Data.Common.DbParameter> dbParams = new List<System.Data.Common.DbParameter>();
                dbParams.Add(DbAccess.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, JiuZhenKH, ParameterDirection.Input));
                //基本业务数据
                IList<Db_BingRenXX> bingRenList = DbAccess.ExecuteList<Db_BingRenXX>(sql, dbParams.ToArray());

                // After this check FirstOrDefault below cannot return null; when several rows
                // match the card, only the first one is used.
                if (bingRenList.Count == 0)
                {
                    return ToolMethod.PackResult(-3002, null, "根据传入的就诊卡号未找到相关病人信息");
                }


                // ChangJing 1 builds a registration-detail request from GuaHaoXX; every other
                // value, including 0, goes to the payment-detail branch, which identifies the bill
                // by JiuZhenJLID instead.
                if (jiaofeixx.ChangJing == 1) //挂号明细
                {
                    BizContentGHMX_IN yibaoghmx_in = new BizContentGHMX_IN();
                    yibaoghmx_in.resultType = "json";
                    yibaoghmx_in.yad900 = "hoslife";
                    // The outer yad901 is a request serial made of a 14-digit local timestamp
                    // (yyyyMMddHHmmss) followed by BasicMethod.getStr(true, 4), and yad904 is a
                    // separate getStr(true, 10) value. Both are generated anew on every call.
                    yibaoghmx_in.yad901 = DateTime.Now.ToString("yyyyMMddHHmmss") + BasicMethod.getStr(true, 4);
                    yibaoghmx_in.yad902 = "XARSZFB060";
                    yibaoghmx_in.yad904 = BasicMethod.getStr(true, 10);
                    Db_YiBaoGHMX_RC yibaoghmx_rc = new Db_YiBaoGHMX_RC();

                    //固定内容
                    yibaoghmx_rc.hospitalCode = YHHospitalID;
                    // hospitalCode, the fixed yad961 value "20" and App_Code are set identically
                    // in every request of this class; only the transaction code in yad902 and the
                    // business fields differ.
                    yibaoghmx_rc.yad961 = "20";
                    yibaoghmx_rc.app_code = App_Code;
                    //业务相关
                    yibaoghmx_rc.patid = bingRenList.FirstOrDefault().BINGRENID;
                    yibaoghmx_rc.hisOrdNum = jiaofeixx.GuaHaoXX.GuaHaoXH;
                    yibaoghmx_rc.schemaId = jiaofeixx.GuaHaoXX.DangTianPBID;
                    yibaoghmx_rc.deptCode = jiaofeixx.GuaHaoXX.KeShiDM;
                    yibaoghmx_rc.doctorCode = jiaofeixx.GuaHaoXX.YiShengDM;
                    // JiuZhenRQ goes through ToString and DateTime.Parse, so its text must be
                    // parseable under the current culture; a failure throws and becomes -1001.
                    // scheduleDate keeps only the date, while beginTime and endTime both get the
                    // same full timestamp, so a visit at 09:30 yields "... 09:30:00" for both.
                    yibaoghmx_rc.scheduleDate = DateTime.Parse(jiaofeixx.GuaHaoXX.JiuZhenRQ.ToString()).ToString("yyyy-MM-dd");
                    yibaoghmx_rc.timeFlag = jiaofeixx.GuaHaoXX.GuaHaoBC;
                    yibaoghmx_rc.beginTime = DateTime.Parse(jiaofeixx.GuaHaoXX.JiuZhenRQ.ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    yibaoghmx_rc.endTime = DateTime.Parse(jiaofeixx.GuaHaoXX.JiuZhenRQ.ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    // A missing ZhenLiaoFei is sent as "0", because GetValueOrDefault yields 0 for
                    // a null fee.
                    yibaoghmx_rc.regFee = jiaofeixx.GuaHaoXX.ZhenLiaoFei.GetValueOrDefault().ToString();
                    yibaoghmx_rc.akb021 = YHHosiptalName;
                    yibaoghmx_rc.aac003 = bingRenList.FirstOrDefault().XINGMING;

                    // This inner yad901 is separate from the outer serial of the same name; it
                    // carries the caller's Empi.
                    yibaoghmx_rc.yad901 = jiaofeixx.Empi;
                    yibaoghmx_rc.aac002 = bingRenList.FirstOrDefault().ZHENGJIANHM;

                    Yad906GHMX ghmx = new Yad906GHMX();
                    ghmx.input = yibaoghmx_rc;

                    yibaoghmx_in.yad906 = ghmx;
                    bizcontentjson = ToolMethod.ToJson(yibaoghmx_in);
                }
                else//支付明细
                {
                    BizContentZFMX_IN yibaoghmx_in = new BizContentZFMX_IN();
                    yibaoghmx_in.resultType = "json";
                    yibaoghmx_in.yad900 = "hoslife";
                    yibaoghmx_in.yad901 = DateTime.Now.ToString("yyyyMMddHHmmss") + BasicMethod.getStr(true, 4);
                    yibaoghmx_in.yad902 = "XARSZFB070";
                    yibaoghmx_in.yad904 = BasicMethod.getStr(true, 10);
                    Db_YiBaoZFMX_RC yibaoghmx_rc = new Db_YiBaoZFMX_RC();

                    //固定内容
                    yibaoghmx_rc.hospitalCode = YHHospitalID;
                    yibaoghmx_rc.yad961 = "20";
                    yibaoghmx_rc.app_code = App_Code;
                    //业务相关
                    yibaoghmx_rc.patid = bingRenList.FirstOrDefault().BINGRENID;
                    // The payment branch sends JiuZhenJLID as hisOrdNums and reads nothing from
                    // GuaHaoXX, so that object may be absent here.
                    yibaoghmx_rc.hisOrdNums = jiaofeixx.JiuZhenJLID;
                    yibaoghmx_rc.yad901 = jiaofeixx.Empi;

                    yibaoghmx_rc.aac002 = bingRenList.FirstOrDefault().ZHENGJIANHM;
                    yibaoghmx_rc.akb021 = YHHosiptalName;
                    yibaoghmx_rc.aac003 = bingRenList.FirstOrDefault().XINGMING;

                    Yad906ZFMX ghmx = new Yad906ZFMX();
                    ghmx.input = yibaoghmx_rc;

                    yibaoghmx_in.yad906 = ghmx;
                    bizcontentjson = ToolMethod.ToJson(yibaoghmx_in);
                }

                //加签
                string signtext = AlipaySignature.RSASignCharSet(bizcontentjson, PrivateKeyPem, "UTF-8", "RSA");
                // RSASignCharSet signs the exact JSON text with PrivateKeyPem and returns Base64,
                // which is decoded and re-encoded as hex for the sign parameter. The JSON must not
                // change after signing, or the signature no longer matches the bizcontent sent.
                string yiliaoqm = AlipaySignature.ByteToHexString(Convert.FromBase64String(signtext));


                // The body is "bizcontent=" plus the JSON text and "&sign=" plus the hex
                // signature, posted as one string.
                StringBuilder yibaoreqstr = new StringBuilder();
                yibaoreqstr.Append("bizcontent=" + bizcontentjson) ;
                yibaoreqstr.Append("&sign=" + yiliaoqm);

                #region 请求银海交易
                LogUtils.Info("银海交易入参地址：" +  YinHaiURL + ";  入参"+ yibaoreqstr.ToString());
                cspouttext = BasicMethod.HttpPost(YinHaiURL, yibaoreqstr.ToString());
                // The reply text is logged before parsing, so a reply that fails to deserialise
                // can still be inspected in the log.
                LogUtils.Info("银海交易出参1：" + cspouttext);
                #endregion
                #region 解析银海交易
                BizContent_Out yiliaoreqout = ToolMethod.ToEntity<BizContent_Out>(cspouttext);
                // There are two status levels. yad907 "1" means the outer exchange succeeded, and
                // yad908 holds its error text otherwise. yad909 carries the business result and is
                // checked next against code "0"; a missing yad909 throws and yields -1001.
                if (yiliaoreqout.yad907 != "1")
                {
                    return ToolMethod.PackResult(-4004, null, "和银海交易失败:" + yiliaoreqout.yad908);
                }

                #endregion
                string ORDERID = string.Empty;
                decimal total_amount = 0;
                // Both scenes read the same reply fields: WAIT_PAY_NO becomes the order number and
                // TRADE_BALANCE the total.
                if (jiaofeixx.ChangJing == 1)//获取挂号结算明细,
                {
                    if (yiliaoreqout.yad909.code != "0")
                    {
                        return ToolMethod.PackResult(-4004, null, "获取医保明细失败:" + yiliaoreqout.yad909.message);
                    }
                    ORDERID = yiliaoreqout.yad909.WAIT_PAY_NO;
                    // decimal.Parse uses the current culture, so "12.50" becomes 12.50, while an
                    // empty or non-numeric balance throws and is reported as -1001.
                    total_amount = decimal.Parse(yiliaoreqout.yad909.TRADE_BALANCE);
                }
                else
                {
                    if (yiliaoreqout.yad909.code != "0")
                    {
                        return ToolMethod.PackResult(-4004, null, "获取医保明细失败:" + yiliaoreqout.yad909.message);
                    }

                    ORDERID = yiliaoreqout.yad909.WAIT_PAY_NO;
                    total_amount = decimal.Parse(yiliaoreqout.yad909.TRADE_BALANCE);

                }
                // JiuZhenXLH carries WAIT_PAY_NO; the settlement method sends its request's
                // JiuZhenXLH as akc190. JingBanRen takes CAOZUOYDM and YeWuNR is left empty.
                rep.JiuZhenXLH = ORDERID;
                rep.JingBanRen = CAOZUOYDM;
                rep.YiLiaoJGDM = YHHospitalID;
                rep.YiLiaoJGMC = YHHosiptalName;
                rep.ZongJinE = total_amount;
                rep.YeWuNR = "";
                #endregion
            }
            catch (Exception exp)
            {
                return ToolMethod.PackResult(-1001, null, exp.Message);
            }

            // Success packs the response serialised to JSON as the result data.
            return ToolMethod.PackResult(1, ToolMethod.ToJson(rep), null);
        }

        /// <summary>
        /// 医保结算交易
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        public virtual OSPResult YiBaoJieSuan(string inData)
        {
            // Confirms a paid insurance order with the remote service and then records the payment
            // in HIS. Unlike pre-settlement, nothing is validated up front, and deserialisation
            // happens outside any try block. When the remote side rejects the settlement, or
            // writing the HIS record throws, a '#'-joined record is passed to ToolMethod.TuiFEiYY
            // before the error is returned.
            I_TranYiBaoJS_Req jiaofeixx = ToolMethod.ToEntity<I_TranYiBaoJS_Req>(inData);
            string bizcontentjson = string.Empty;
            string cspouttext = string.Empty;
            string JiuZhenKH = string.Empty;
            #region 重新获取就诊卡号
            // An empty card number skips the mapping, and the lookup below then runs with an empty
            // value.
            if (!string.IsNullOrEmpty(jiaofeixx.JiuZhenKH))
            {
                JiuZhenKH = ChangeJiuZhenKH(jiaofeixx.JiuZhenKH, "0");
                if (string.IsNullOrEmpty(JiuZhenKH))
                {
                    JiuZhenKH = jiaofeixx.JiuZhenKH;
                }
            }
            #endregion
            #region 请求银海交易
            try
            {
                string sql = @"SELECT * FROM V_BINGRENXX_MCP  A    where A.JIUZHENKH=:PARM_JIUZHENKH ";

                List<System.Data.Common.DbParameter> dbParams = new List<System.Data.Common.DbParameter>();
                dbParams.Add(DbAccess.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, JiuZhenKH, ParameterDirection.Input));
                //基本业务数据
                IList<Db_BingRenXX> bingRenList = DbAccess.ExecuteList<Db_BingRenXX>(sql, dbParams.ToArray());

                if (bingRenList.Count == 0)
                {
                    return ToolMethod.PackResult(-3002, null, "根据传入的就诊卡号未找到相关病人信息");
                }


                // ChangJing 1 confirms a registration payment with GuaHaoXX data; any other value
                // confirms an outpatient bill by JiuZhenJLID. Both use payMode "20" and send
                // ZongJinE, DingDanHao and the payment time from JiaoYiLS.
                if (jiaofeixx.ChangJing == 1) //挂号缴费
                {
                    BizContentGHZF_IN yibaoghmx_in = new BizContentGHZF_IN();
                    yibaoghmx_in.resultType = "json";
                    yibaoghmx_in.yad900 = "hoslife";
                    yibaoghmx_in.yad901 = DateTime.Now.ToString("yyyyMMddHHmmss") + BasicMethod.getStr(true, 4);
                    yibaoghmx_in.yad902 = "XARSZFB061";
                    yibaoghmx_in.yad904 = BasicMethod.getStr(true, 10);
                    Db_YiBaoGHZF_RC yibaoghmx_rc = new Db_YiBaoGHZF_RC();
                    //固定内容
                    yibaoghmx_rc.hospitalCode = YHHospitalID;
                    yibaoghmx_rc.yad961 = "20";
                    yibaoghmx_rc.app_code = App_Code;
                    //业务相关
                    yibaoghmx_rc.hisOrdNum = jiaofeixx.GuaHaoXX.GuaHaoXH;
                    yibaoghmx_rc.schemaId = jiaofeixx.GuaHaoXX.DangTianPBID;
                    yibaoghmx_rc.patId = bingRenList.FirstOrDefault().BINGRENID;
                    // Here JiuZhenRQ is sent in its plain ToString form, not reformatted as in
                    // pre-settlement.
                    yibaoghmx_rc.scheduleDate = jiaofeixx.GuaHaoXX.JiuZhenRQ.ToString();
                    // akc190 takes the JiuZhenXLH supplied by the caller, the same field name that
                    // pre-settlement fills with WAIT_PAY_NO.
                    yibaoghmx_rc.akc190 = jiaofeixx.JiuZhenXLH;
                    yibaoghmx_rc.payMode = "20";
                    yibaoghmx_rc.payAmt = jiaofeixx.ZongJinE.ToString();
                    yibaoghmx_rc.agtOrdNum = jiaofeixx.DingDanHao;
                    yibaoghmx_rc.payTime = jiaofeixx.JiaoYiLS.JiaoYiFHRQ.ToString();
                    // YeWuNR and JiaoYiLS must be present in both branches; a null one throws
                    // inside the try and yields -1001.
                    yibaoghmx_rc.yad901 = jiaofeixx.YeWuNR.YongHuID;
                    yibaoghmx_rc.aac002 = bingRenList.FirstOrDefault().ZHENGJIANHM;

                    Yad906GHZF ghmx = new Yad906GHZF();
                    ghmx.input = yibaoghmx_rc;

                    yibaoghmx_in.yad906 = ghmx;
                    bizcontentjson = ToolMethod.ToJson(yibaoghmx_in);
                }
                else//门诊就诊
                {
                    BizContentMZZF_IN yibaoghmx_in = new BizContentMZZF_IN();
                    yibaoghmx_in.resultType = "json";
                    yibaoghmx_in.yad900 = "hoslife";
                    yibaoghmx_in.yad901 = DateTime.Now.ToString("yyyyMMddHHmmss") + BasicMethod.getStr(true, 4);
                    yibaoghmx_in.yad902 = "XARSZFB071";
                    yibaoghmx_in.yad904 = BasicMethod.getStr(true, 10);
                    Db_YiBaoMZZF_RC yibaoghmx_rc = new Db_YiBaoMZZF_RC();
                    //固定内容
                    yibaoghmx_rc.hospitalCode = YHHospitalID;
                    yibaoghmx_rc.yad961 = "20";
                    yibaoghmx_rc.app_code = App_Code;
                    //业务相关
                    yibaoghmx_rc.patid = bingRenList.FirstOrDefault().BINGRENID;
                    yibaoghmx_rc.hisOrdId = jiaofeixx.JiuZhenJLID;
                    yibaoghmx_rc.akc190 = jiaofeixx.JiuZhenXLH;
                    yibaoghmx_rc.payMode = "20";
                    yibaoghmx_rc.payAmt = jiaofeixx.ZongJinE.ToString();
                    yibaoghmx_rc.agtOrdNum = jiaofeixx.DingDanHao;
                    yibaoghmx_rc.payTime = jiaofeixx.JiaoYiLS.JiaoYiFHRQ.ToString();
                    yibaoghmx_rc.yad901 = jiaofeixx.YeWuNR.YongHuID;
                    yibaoghmx_rc.aac002 = bingRenList.FirstOrDefault().ZHENGJIANHM;

                    Yad906MZZF ghmx = new Yad906MZZF();
                    ghmx.input = yibaoghmx_rc;

                    yibaoghmx_in.yad906 = ghmx;
                    bizcontentjson = ToolMethod.ToJson(yibaoghmx_in);
                }

                //加签
                string signtext = AlipaySignature.RSASignCharSet(bizcontentjson, PrivateKeyPem, "UTF-8", "RSA");
                string yiliaoqm = AlipaySignature.ByteToHexString(Convert.FromBase64String(signtext));


                StringBuilder yibaoreqstr = new StringBuilder();
                yibaoreqstr.Append("bizcontent=" + bizcontentjson);
                yibaoreqstr.Append("&sign=" + yiliaoqm);
                #region 请求银海交易
                LogUtils.Info("银海交易入参：" + yibaoreqstr.ToString());
                cspouttext = BasicMethod.HttpPost(YinHaiURL, yibaoreqstr.ToString());
                LogUtils.Info("银海交易出参：" + cspouttext);
                #endregion
                #region 解析银海交易
                BizContent_Out yiliaoreqout = ToolMethod.ToEntity<BizContent_Out>(cspouttext);
                // The TuiFEiYY record is timestamp # ShangHuDDH # DingDanHao # 1 # ZongJinE #
                // LaiYuan # reason. For example, amount 25.00 with LaiYuan "2" gives
                // "<timestamp>#<ShangHuDDH>#<DingDanHao>#1#25.00#2#<failure text>". A record is
                // sent for both status failures, but not when an exception is thrown in this
                // block.
                if (yiliaoreqout.yad907 != "1")
                {
                    ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + jiaofeixx.ShangHuDDH + "#" + jiaofeixx.DingDanHao + "#1#" + jiaofeixx.ZongJinE.ToString() + "#" + jiaofeixx.LaiYuan + "#和银海交易失败" + yiliaoreqout.yad908);
                    return ToolMethod.PackResult(-4004, null, "和银海交易失败:" + yiliaoreqout.yad908);
                }
                if (yiliaoreqout.yad909.code != "0")
                {
                    ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + jiaofeixx.ShangHuDDH + "#" + jiaofeixx.DingDanHao + "#1#" + jiaofeixx.ZongJinE.ToString() + "#" + jiaofeixx.LaiYuan + "#医保结算失败:" + yiliaoreqout.yad909.message);
                    return ToolMethod.PackResult(-4004, null, "医保结算失败:" + yiliaoreqout.yad909.message);
                }
                #endregion
            }
            catch (Exception exp)
            {
                return ToolMethod.PackResult(-1001, null, exp.Message);
            }

            #endregion
            //写HIS交易明细 往gy_zhanghujymx 插入数据
            try
            {
                // The HIS record is written through a separate DBAccessor on the "ZJHIS"
                // connection, and only after the remote settlement succeeded.
                DBAccessor dba = new DBAccessor("ZJHIS");
                // The row key comes from the database function fun_gy_getorder, and most columns
                // are constants. The operation time is bound as text and converted by to_date,
                // whose mask must stay in step with the "yyyy-MM-dd HH:mm:ss" format used below.
                string sql = @"insert into gy_zhanghujymx (ZHANGHUJYMXID,YUANQUID,YINGYONGID,JIAOYIJE,CAOZUOSJ,
CAOZUOYUAN,ZIFU1,ZIFU2,ZIFU6,ZHIFUFS,ZHANGHUID,GUAHAOBZ,YEWULX,TUIFEIBZ,ZUOFEIBZ)values(fun_gy_getorder('','GY_ZHANGHUJYMX',10),1,'0101',:PARM_JIAOYIJE,to_date(:PARM_CAOZUOSJ,'yyyy-mm-dd hh24:mi:ss'),'33336',
:PARM_ZIFU1,:PARM_ZIFU2,:PARM_ZIFU6,:PARM_ZHIFUFS,'12',0,'消费',0,0)";
                List<System.Data.Common.DbParameter> insertParams = new List<System.Data.Common.DbParameter>();
                insertParams.Add(dba.CreateParameter(":PARM_JIAOYIJE", DbType.Decimal, jiaofeixx.ZongJinE, ParameterDirection.Input));
                insertParams.Add(dba.CreateParameter(":PARM_CAOZUOSJ", DbType.AnsiString, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ParameterDirection.Input));
                insertParams.Add(dba.CreateParameter(":PARM_ZIFU1", DbType.AnsiString, jiaofeixx.DingDanHao, ParameterDirection.Input));
                insertParams.Add(dba.CreateParameter(":PARM_ZIFU2", DbType.AnsiString, jiaofeixx.ShangHuDDH, ParameterDirection.Input));
                insertParams.Add(dba.CreateParameter(":PARM_ZIFU6", DbType.AnsiString, jiaofeixx.JiuZhenXLH, ParameterDirection.Input));
                // LaiYuan "2" selects the payment type configured under ZHIFUBAOJYLX; any other
                // value, including null, uses WEIXINJYLX.
                insertParams.Add(dba.CreateParameter(":PARM_ZHIFUFS", DbType.AnsiString, jiaofeixx.LaiYuan == "2" ? ToolMethod.ConfigValue("ZHIFUBAOJYLX") : ToolMethod.ConfigValue("WEIXINJYLX"), ParameterDirection.Input));
                int insertedRows = dba.ExecuteSql(sql, insertParams.ToArray());
                // A zero row count returns -1002 without calling TuiFEiYY, whereas an exception
                // from the insert goes through the catch below, which does call it.
                if (insertedRows <= 0)
                {
                    return ToolMethod.PackResult(-1002, null, "his交易明细写入失败!");
                }

            }
            catch (Exception exp)
            {
                // Same record layout as for the remote failures, with the exception message as the
                // reason.
                ToolMethod.TuiFEiYY(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + jiaofeixx.ShangHuDDH + "#" + jiaofeixx.DingDanHao + "#1#" + jiaofeixx.ZongJinE.ToString() + "#" + jiaofeixx.LaiYuan + "#" + exp.Message);
                return ToolMethod.PackResult(-1001, null, exp.Message);
            }
            // Success carries the literal text "成功" rather than a serialised response.
            return ToolMethod.PackResult(1, "成功", null);
        }



        /// <summary>
        /// 医保退号交易
        /// </summary>
        /// <param name="inData">就诊卡号#就诊ID#就诊序列号#挂号序号#挂号流水号#退号原因#操作员</param>
        /// <returns></returns>
        public virtual OSPResult YiBaoTuiHao(string inData)
        {
            // Cancels a registration with the remote service from a '#'-separated string laid out
            // as in the summary. Split keeps empty fields, so "A##C" gives three entries with an
            // empty second one. Fewer than seven fields make an index below throw inside the try,
            // which returns -1001.
            string[] tuihaoreq = inData.Split(new char[] { '#' });

            string bizcontentjson = string.Empty;
            string cspouttext = string.Empty;
            string JiuZhenKH = string.Empty;
            #region 重新获取就诊卡号
            // Field 0 is the card number, mapped with the same fallback as in the other methods.
            if (!string.IsNullOrEmpty(tuihaoreq[0]))
            {
                JiuZhenKH = ChangeJiuZhenKH(tuihaoreq[0], "0");
                if (string.IsNullOrEmpty(JiuZhenKH))
                {
                    JiuZhenKH = tuihaoreq[0];
                }
            }
            #endregion
            #region 请求银海交易
            try
            {
                string sql = @"SELECT * FROM V_BINGRENXX_MCP  A    where A.JIUZHENKH=:PARM_JIUZHENKH ";

                List<System.Data.Common.DbParameter> dbParams = new List<System.Data.Common.DbParameter>();
                dbParams.Add(DbAccess.CreateParameter(":PARM_JIUZHENKH", DbType.AnsiString, JiuZhenKH, ParameterDirection.Input));
                //基本业务数据
                IList<Db_BingRenXX> bingRenList = DbAccess.ExecuteList<Db_BingRenXX>(sql, dbParams.ToArray());

                if (bingRenList.Count == 0)
                {
                    return ToolMethod.PackResult(-3002, null, "根据传入的就诊卡号未找到相关病人信息");
                }

                #region 挂号退号
                // The cancellation reuses the registration-payment request types, but with its own
                // transaction code in yad902.
                BizContentGHZF_IN yibaoghmx_in = new BizContentGHZF_IN();
                yibaoghmx_in.resultType = "json";
                yibaoghmx_in.yad900 = "hoslife";
                yibaoghmx_in.yad901 = DateTime.Now.ToString("yyyyMMddHHmmss") + BasicMethod.getStr(true, 4);
                yibaoghmx_in.yad902 = "XARSZFB073";
                yibaoghmx_in.yad904 = BasicMethod.getStr(true, 10);
                Db_YiBaoGHZF_RC yibaoghmx_rc = new Db_YiBaoGHZF_RC();
                //固定内容
                yibaoghmx_rc.hospitalCode = YHHospitalID;
                yibaoghmx_rc.yad961 = "20";
                yibaoghmx_rc.app_code = App_Code;
                // Fields map as follows: 1 to cinicCode, 2 to akc190, 3 to psRefOrdNum, 4 to
                // agtRefOrdNum, 5 to refundReason and 6 to the inner yad901. Any further fields
                // are ignored.
                yibaoghmx_rc.cinicCode = tuihaoreq[1];
                yibaoghmx_rc.patId = bingRenList.FirstOrDefault().BINGRENID;
                yibaoghmx_rc.akc190 = tuihaoreq[2];
                yibaoghmx_rc.psRefOrdNum = tuihaoreq[3];
                yibaoghmx_rc.agtRefOrdNum = tuihaoreq[4];
                yibaoghmx_rc.refundReason = tuihaoreq[5];
                yibaoghmx_rc.yad901 = tuihaoreq[6];
                yibaoghmx_rc.aac002 = bingRenList.FirstOrDefault().ZHENGJIANHM;

                Yad906GHZF ghmx = new Yad906GHZF();
                ghmx.input = yibaoghmx_rc;

                yibaoghmx_in.yad906 = ghmx;
                bizcontentjson = ToolMethod.ToJson(yibaoghmx_in);

                #endregion

                //加签
                string signtext = AlipaySignature.RSASignCharSet(bizcontentjson, PrivateKeyPem, "UTF-8", "RSA");
                // Signing and posting follow the same steps as in pre-settlement, including the
                // hex form of the signature.
                string yiliaoqm = AlipaySignature.ByteToHexString(Convert.FromBase64String(signtext));


                StringBuilder yibaoreqstr = new StringBuilder();
                yibaoreqstr.Append("bizcontent=" + bizcontentjson);
                yibaoreqstr.Append("&sign=" + yiliaoqm);
                #region 请求银海交易
                LogUtils.Info("银海交易入参：" + yibaoreqstr.ToString());
                cspouttext = BasicMethod.HttpPost(YinHaiURL, yibaoreqstr.ToString());
                LogUtils.Info("银海交易出参：" + cspouttext);
                #endregion

                #region 解析银海交易
                BizContent_Out yiliaoreqout = ToolMethod.ToEntity<BizContent_Out>(cspouttext);
                // Both status levels are checked as in settlement, but here a failure writes no
                // TuiFEiYY record, and success records nothing in HIS.
                if (yiliaoreqout.yad907 != "1")
                {
                    return ToolMethod.PackResult(-4004, null, "和银海交易失败:" + yiliaoreqout.yad908);
                }
                if (yiliaoreqout.yad909.code != "0")
                {
                    return ToolMethod.PackResult(-4004, null, "医保结算失败:" + yiliaoreqout.yad909.message);
                }
                #endregion
            }
            catch (Exception exp)
            {
                return ToolMethod.PackResult(-1001, null, exp.Message);
            }

            #endregion

            return ToolMethod.PackResult(1, "成功", null);
        }
        /// <summary>
        /// 医保退费交易
        /// </summary>
        /// <param name="inData"></param>就诊序列号#退款金额#商户订单号#订单号#原订单号#用户ID
        /// <returns></returns>
        public virtual OSPResult YiBaoTuiFei(string inData)
        {
            // Refunds an outpatient payment from a '#'-separated string of which fields 0 to 3 are
            // used: serial, refund amount, merchant order number and order number. The request is
            // built and signed first, then ToolMethod.TuiFEiYB is called, and the remote refund is
            // sent only if that call does not report "失败".
            string[] tuifeireq = inData.Split(new char[] { '#' });

            string bizcontentjson = string.Empty;
            string cspouttext = string.Empty;

            #region 请求银海交易
            try
            {

                // No patient lookup is done. The business part carries only akc190, refund_amount
                // and akb020, which repeats the hospital code.
                BizContentMZZF_IN yibaoghmx_in = new BizContentMZZF_IN();
                yibaoghmx_in.resultType = "json";
                yibaoghmx_in.yad900 = "hoslife";
                yibaoghmx_in.yad901 = DateTime.Now.ToString("yyyyMMddHHmmss") + BasicMethod.getStr(true, 4);
                yibaoghmx_in.yad902 = "XARSZFB072";
                yibaoghmx_in.yad904 = BasicMethod.getStr(true, 10);
                Db_YiBaoMZZF_RC yibaoghmx_rc = new Db_YiBaoMZZF_RC();
                //固定内容
                yibaoghmx_rc.hospitalCode = YHHospitalID;
                yibaoghmx_rc.yad961 = "20";
                yibaoghmx_rc.app_code = App_Code;
                yibaoghmx_rc.akc190 = tuifeireq[0];
                yibaoghmx_rc.refund_amount = tuifeireq[1];
                yibaoghmx_rc.akb020 = YHHospitalID;
                Yad906MZZF ghmx = new Yad906MZZF();
                ghmx.input = yibaoghmx_rc;

                yibaoghmx_in.yad906 = ghmx;
                bizcontentjson = ToolMethod.ToJson(yibaoghmx_in);


                //加签
                string signtext = AlipaySignature.RSASignCharSet(bizcontentjson, PrivateKeyPem, "UTF-8", "RSA");
                string yiliaoqm = AlipaySignature.ByteToHexString(Convert.FromBase64String(signtext));

                StringBuilder yibaoreqstr = new StringBuilder();
                yibaoreqstr.Append("bizcontent=" + bizcontentjson);
                yibaoreqstr.Append("&sign=" + yiliaoqm);


                string msg = string.Empty;
                // The record passed to TuiFEiYB is timestamp # field 2 # field 3 # 1 # field 1 # 2
                // # field 0 repeated three times. For input "S#5.00#M#O#P#U" it becomes
                // "<timestamp>#M#O#1#5.00#2#S#S#S", and fields 4 and 5 are not used.
                string res = ToolMethod.TuiFEiYB(DateTime.Now.ToString("yyyyMMddHHmmss") + "#" + tuifeireq[2] + "#" + tuifeireq[3] + "#1#" + tuifeireq[1] + "#2#" +tuifeireq[0]+"#" + tuifeireq[0]+"#"+ tuifeireq[0], ref msg);

                // Only the exact result "失败" stops the method, returning -4004 with the text
                // TuiFEiYB placed in msg; any other result goes on to the remote refund.
                if (res=="失败")
                {
                    return ToolMethod.PackResult(-4004, null, msg);
                }

                #region 请求银海交易
                LogUtils.Info("银海交易入参：" + yibaoreqstr.ToString());
                cspouttext = BasicMethod.HttpPost(YinHaiURL, yibaoreqstr.ToString());
                LogUtils.Info("银海交易出参：" + cspouttext);
                #endregion

                #region 解析银海交易
                BizContent_Out yiliaoreqout = ToolMethod.ToEntity<BizContent_Out>(cspouttext);
                // The TuiFEiYB step stands whatever the remote service answers; a rejection here
                // returns -4004 and makes no further call.
                if (yiliaoreqout.yad907 != "1")
                {
                    return ToolMethod.PackResult(-4004, null, "和银海交易失败:" + yiliaoreqout.yad908);
                }
                if (yiliaoreqout.yad909.code != "0")
                {
                    return ToolMethod.PackResult(-4004, null, "医保结算失败:" + yiliaoreqout.yad909.message);
                }
                #endregion
            }
            catch (Exception exp)
            {
                // This is the only method in the class that logs the stack trace before packing
                // the exception message as -1001.
                LogUtils.Info(exp.StackTrace);
                return ToolMethod.PackResult(-1001, null, exp.Message);
            }

            #endregion

            // Success carries the literal text "成功", the same as settlement and cancellation.
            return ToolMethod.PackResult(1, "成功", null);
        }
        #endregion
    }
}
