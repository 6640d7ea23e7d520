/*
 * Static helpers used by the operation code: lookups in appSettings and in GY_CANSHU with
 * defaults, building OSPResult objects, a required-value check that throws, Newtonsoft JSON
 * extension methods, and refund calls. Every refund method ends in TuiFEiYB, which logs the
 * '#'-separated text, posts it unchanged to the TuiFeiURL setting and logs the reply.
 */
using System;
using System.Configuration;
using System.Data;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.BizMenZhen;
using Brivivia.CSPAdapter.ORM;
using Newtonsoft.Json;

namespace Brivivia.CSPAdapter.Common
{
    /// <summary>
    /// 公共方法：配置、结果打包、参数校验、JSON转换、退费
    /// </summary>
    public static class ToolMethod
    {
        /// <summary>
        /// 取宿主 appSettings 配置，未配置时返回默认值
        /// </summary>
        public static string ConfigValue(string key, string defaultValue = "")
        {
            // A missing key gives the default, but a key set to an empty string is returned as
            // empty.
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        /// <summary>
        /// 取HIS参数表 gy_canshu 中的参数，没有时返回默认值
        /// </summary>
        public static string DbConfigValue(string yingYongID, string canShuID, string canShuLX, string defaultValue)
        {
            DBAccessor db = new DBAccessor("ZJHIS");
            string value = db.ExecuteSingle<string>("SELECT TO_CHAR(CANSHUZHI) FROM GY_CANSHU WHERE YINGYONGID=:PARM_YINGYONGID AND CANSHUID=:PARM_CANSHUID AND CANSHULX=:PARM_CANSHULX",
                db.CreateParameter(":PARM_YINGYONGID", DbType.AnsiString, yingYongID, ParameterDirection.Input),
                db.CreateParameter(":PARM_CANSHUID", DbType.AnsiString, canShuID, ParameterDirection.Input),
                db.CreateParameter(":PARM_CANSHULX", DbType.AnsiString, canShuLX, ParameterDirection.Input));
            // Null and empty CANSHUZHI both fall back to defaultValue; TO_CHAR returns numeric
            // values as text.
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        public static OSPResult PackResult(int errorCode, string outMsg = null, string errorMsg = null)
        {
            return new OSPResult { ErrorCode = errorCode, OutMsg = outMsg, ErrorMsg = errorMsg };
        }

        /// <summary>
        /// 号源结果打包
        /// </summary>
        public static OSPResult PackResultHY(int errorCode, string outMsg, string errorMsg)
        {
            // Does nothing beyond PackResult, except that all three arguments are required.
            return PackResult(errorCode, outMsg, errorMsg);
        }

        /// <summary>
        /// 校验必填参数，为空时抛出异常
        /// </summary>
        public static void VerifyNullValue(string name, string value)
        {
            // An empty string counts as missing, the same as null; the message of this plain
            // Exception is what InnerJianDang returns.
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception(name + " 为空");
            }
        }

        public static T ToEntity<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 退费：时间#商户订单号#订单号#1#金额#来源
        /// </summary>
        public static void TuiFEi(string tuiFeiXX)
        {
            string msg = string.Empty;
            // The reply and the success flag are both thrown away, so a caller of TuiFEi cannot
            // tell whether the refund succeeded.
            TuiFEiYB(tuiFeiXX, ref msg);
        }

        /// <summary>
        /// 退费（带原因）：时间#商户订单号#订单号#1#金额#来源#原因
        /// </summary>
        public static void TuiFEiYY(string tuiFeiXX)
        {
            // The reason field is sent on inside the unchanged text; it gets no separate handling.
            TuiFEi(tuiFeiXX);
        }

        /// <summary>
        /// 退费并返回结果：成功返回"成功"，失败返回"失败"，msg 为支付平台的答复
        /// </summary>
        public static string TuiFEiYB(string tuiFeiXX, ref string msg)
        {
            LogUtils.Info("退费请求：" + tuiFeiXX);
            // If TuiFeiURL is not set, ConfigValue gives an empty string as the URL.
            msg = BasicMethod.HttpPost(ConfigValue("TuiFeiURL"), tuiFeiXX);
            LogUtils.Info("退费结果：" + msg);
            // Success depends only on the reply starting with "成功"; any other reply, such as an
            // error text, gives "失败".
            return msg.StartsWith("成功") ? "成功" : "失败";
        }
    }
}
