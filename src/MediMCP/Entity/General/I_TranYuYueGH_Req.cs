/*
 * Twelve properties with no validation.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYuYueGH_Req
    {
        /// <summary>
        /// YuYueRQ is a non-nullable DateTime that defaults to DateTime.MinValue, while JiuZhenRQ
        /// is nullable and defaults to null, so only JiuZhenRQ can show that no value was given.
        /// </summary>
        public DateTime YuYueRQ { get; set; }
        public DateTime? JiuZhenRQ { get; set; }
        public int LaiYuan { get; set; }
        public string BingRenXM { get; set; }
        public string DianHua { get; set; }
        public string GuaHaoXH { get; set; }
        public string KeShiDM { get; set; }
        public string YiZhouPBID { get; set; }
        public string GuaHaoBC { get; set; }
        public string JiuZhenKH { get; set; }
        public string YiShengDM { get; set; }
        public string ZhengJianHM { get; set; }
    }
}
