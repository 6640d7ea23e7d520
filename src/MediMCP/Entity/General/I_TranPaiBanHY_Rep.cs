/*
 * Matches I_PaiBan property for property, except that it drops PaiBanSJFW and adds HaoYuans, a
 * list of V_HaoYuan. With no shared base class, mapping one to the other means copying the
 * nineteen common properties by hand.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranPaiBanHY_Rep
    {
        public DateTime PaiBanRQ { get; set; }
        /// <summary>
        /// Null until assigned; nothing here checks the number of entries against the ShangWu or
        /// XiaWu counters.
        /// </summary>
        public List<V_HaoYuan> HaoYuans { get; set; }
        public decimal ZhenLiaoFei { get; set; }
        public decimal ZhenLiaoJSF { get; set; }
        public int PaiBanLX { get; set; }
        public int ShangWuHYSYS { get; set; }
        public int ShangWuHYZS { get; set; }
        public int ShangWuTZZT { get; set; }
        public int XiaWuHYSYS { get; set; }
        public int XiaWuHYZS { get; set; }
        public int XiaWuTZZT { get; set; }
        public int XingQi { get; set; }
        public string DangTianPBID { get; set; }
        public string GuaHaoLB { get; set; }
        public string YiZhouPBID { get; set; }
        public string JiuZhenDD { get; set; }
        public string KeShiDM { get; set; }
        public string KeShiMC { get; set; }
        public string YiShengDM { get; set; }
        public string YiShengXM { get; set; }
    }
}
