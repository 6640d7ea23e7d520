/*
 * Holder of seven properties whose date and fee are nullable and stay null until set.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_GuaHaoXX
    {
        /// <summary>
        /// The whole object is nested as GuaHaoXX in I_TranMenZhenJFXX_Req and I_TranYiBaoJS_Req.
        /// </summary>
        public DateTime? JiuZhenRQ { get; set; }
        public decimal? ZhenLiaoFei { get; set; }
        public string DangTianPBID { get; set; }
        public string GuaHaoBC { get; set; }
        public string GuaHaoXH { get; set; }
        public string KeShiDM { get; set; }
        public string YiShengDM { get; set; }
    }
}
