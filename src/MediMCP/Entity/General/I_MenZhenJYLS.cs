/*
 * Holder of four properties, nested as MenZhenJYLS in I_TranGuaHaoFK_Req and
 * I_TranJieSuan_Req_New_Ex.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenJYLS
    {
        public decimal? JinE { get; set; }
        public int LaiYuan { get; set; }
        public string DingDanHao { get; set; }
        public string ShangHuDDH { get; set; }
    }
}
