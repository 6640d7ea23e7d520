/*
 * Eight properties with no logic.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenHY
    {
        /// <summary>
        /// RiQi is a non-nullable DateTime, so it holds DateTime.MinValue when unset. GuaHaoLB is
        /// an int here but a string in I_MenZhenGH and I_PaiBan.
        /// </summary>
        public DateTime RiQi { get; set; }
        public int GuaHaoLB { get; set; }
        public string DangTianPBID { get; set; }
        public string KeShiDM { get; set; }
        public string YiShengDM { get; set; }
        public string YiZhouPBID { get; set; }
        public string GuaHaoBC { get; set; }
        public string GuaHaoXH { get; set; }
    }
}
