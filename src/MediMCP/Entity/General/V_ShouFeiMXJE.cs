/*
 * Detail property bag: price, amount and quantity are nullable decimals and the other nine fields
 * are strings. Nothing here derives JinE from DanJia and ShuLiang, so each value is set
 * independently.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class V_ShouFeiMXJE
    {
        public decimal? DanJia { get; set; }
        public decimal? JinE { get; set; }
        public decimal? ShuLiang { get; set; }
        public string DanCiYL { get; set; }
        public string DanWei { get; set; }
        public string FaYaoBZ { get; set; }
        public string GeiYaoFS { get; set; }
        public string PinLvMC { get; set; }
        public string XiangMUGLDM { get; set; }
        public string XiangMuDM { get; set; }
        public string XiangMuMC { get; set; }
        public string YongLiangDW { get; set; }
    }
}
