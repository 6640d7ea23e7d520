/*
 * Response property bag with one nullable decimal total, ZongJinE, and five strings; YeWuNR here
 * is a plain string, not the I_YeWuNR type.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_YiBaoFY_Rep
    {
        public decimal? ZongJinE { get; set; }
        public string JingBanRen { get; set; }
        public string JiuZhenXLH { get; set; }
        public string YiLiaoJGDM { get; set; }
        public string YiLiaoJGMC { get; set; }
        public string YeWuNR { get; set; }
    }
}
