/*
 * Static helpers on the partial BasicMethod class build a random code string of a requested length
 * and turn null or empty values into a default string. Two plain data holders carry a medical item
 * number with a quantity and the details of a clinical path. Several settings are read once, at
 * type initialization, into static read-only fields.
 */
namespace Brivivia.CSPAdapter.BizMenZhen
{
    #region using
    using System;
    using MediMCP.Entity.General;
    using Brivivia.CSPAdapter.ORM;
    using Brivivia.CSPAdapter.Common;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;
    using BizMenZhen.DBEntity;
    using Entity.DBEntity_MivaNia;
    #endregion using
    public partial class BasicMethod
    {
        /// <summary>
        /// 根据用户设置的长度获取相应的字符串
        /// </summary>
        public static string getStr(bool b, int n)
        {
            // The default set holds 35 characters, the digits 1 to 9 and A to Z, with no zero.
            string str = "123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if (b)
            {
                // When b is true, only the ten digits are drawn from.
                str = "1234567890";
            }

            StringBuilder sb = new StringBuilder();
            Random r = new Random();
            // When n is zero or negative, the loop never runs and an empty string is returned.
            for (int i = 0; i < n; i++)
            {
                // Next's upper bound is exclusive, so every index is a valid position; for
                // example, b true and n 4 gives four digits such as "3071".
                sb.Append(str.Substring(r.Next(0, str.Length), 1));
            }

            return sb.ToString();
        }
        public static string GetNull(object obj, string defaultStr = "")
        {
            // An object whose ToString is empty is treated like null, so GetNull(null, "0") and
            // GetNull("", "0") both return "0".
            if (obj == null || string.IsNullOrEmpty(obj.ToString()))
            {
                return defaultStr;
            }
            return obj.ToString();
        }

        public class Medical
        {
            /// <summary>
            /// 医疗序号
            /// </summary>
            public long MedicalNum { get; set; }

            /// <summary>
            /// 数量
            /// </summary>
            public int MedicalAmount { get; set; }
        }

        public class Clinic
        {
            /// <summary>
            /// 临床路径名称
            /// </summary>
            public string ClinicName { get; set; }

            /// <summary>
            /// 临床路径分类代码
            /// </summary>
            public int ClinicLargeCode { get; set; }

            /// <summary>
            /// 临床路径分类名称
            /// </summary>
            public string ClinicLargeName { get; set; }

            /// <summary>
            /// 临床路径价格
            /// </summary>
            public decimal ClinicPrice { get; set; }

            /// <summary>
            /// 临床路径单位
            /// </summary>
            public string ClinicUnit { get; set; }
        }

        private static readonly string VacuumNum =
        ToolMethod.DbConfigValue("23", "ZKCXQ1YLXH", "2", "0");
        private static readonly string VenousBlood =
            ToolMethod.DbConfigValue("23", "JMCXYLXH", "2", "0");
        private static readonly string VacuumBlood =
            ToolMethod.DbConfigValue("23", "ZKCXQ2YLXH", "2", "0");
        /// <summary>
        /// These flags are true only when the setting is exactly "1"; a missing setting falls back
        /// to "0" and gives false.
        /// </summary>
        private static readonly bool PiShiYPCKJF
         = ToolMethod.ConfigValue("PISHIYPCKJF", "0") == "1";
        private static readonly bool SaveYKJL = ToolMethod.ConfigValue("SaveYKJL", "0") == "1";
    }
}
