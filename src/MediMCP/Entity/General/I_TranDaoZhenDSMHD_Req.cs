/*
 * Six properties. JinE is a string here, unlike the decimal? JinE of I_MenZhenJYLS, which also has
 * LaiYuan, DingDanHao and ShangHuDDH.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranDaoZhenDSMHD_Req
    {
        public int LaiYuan { get; set; }
        public string DingDanHao { get; set; }
        public string JinE { get; set; }
        public string ShangHuDDH { get; set; }
        public string JiuZhenKH { get; set; }
        public string LiuShuiHao { get; set; }
    }
}
