/*
 * Twelve properties with no logic, including a nested I_MenZhenJYLS that stays null until
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranGuaHaoFK_Req
    {
        public DateTime? JiuZhenRQ { get; set; }
        /// <summary>
        /// DingDanHao exists both here and inside MenZhenJYLS; they are separate strings and
        /// nothing keeps them equal.
        /// </summary>
        public I_MenZhenJYLS MenZhenJYLS { get; set; }
        public string BingRenXM { get; set; }
        public string DangTianPBID { get; set; }
        public string DingDanHao { get; set; }
        public string GuaHaoXH { get; set; }
        public string KeShiDM { get; set; }
        public string YiZhouPBID { get; set; }
        public string GuaHaoBC { get; set; }
        public string JiuZhenKH { get; set; }
        public string JiuZhenKLX { get; set; }
        public string YiShengDM { get; set; }
    }
}
