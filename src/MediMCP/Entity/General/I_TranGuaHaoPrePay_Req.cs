/*
 * Seven string properties, all null until set. The same seven names also appear on
 * I_TranGuaHaoFK_Req, which adds five more.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranGuaHaoPrePay_Req
    {
        public string DangTianPBID { get; set; }
        public string GuaHaoBC { get; set; }
        public string GuaHaoXH { get; set; }
        public string JiuZhenKH { get; set; }
        public string YiZhouPBID { get; set; }
        public string KeShiDM { get; set; }
        public string YiShengDM { get; set; }
    }
}
