/*
 * Holds three detail lists, of I_MenZhenCF, I_MenZhenSFMX and I_MenZhenYJ, beside summary amounts
 * and strings. FeiYongZE, ShouFeiJE and YouHuiJE are stored values, not sums of the lists.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranJieSuan_Rep
    {
        public DateTime? ShouFeiRQ { get; set; }
        /// <summary>
        /// The class does not create any of the three lists, so each is null, not empty, until
        /// assigned, and readers must check before iterating.
        /// </summary>
        public List<I_MenZhenCF> MenZhenCFList { get; set; }
        public List<I_MenZhenSFMX> MenZhenSFMXList { get; set; }
        public List<I_MenZhenYJ> MenZhenYJList { get; set; }
        public decimal? FeiYongZE { get; set; }
        public decimal? ShouFeiJE { get; set; }
        public decimal? YouHuiJE { get; set; }
        public string BingRenXM { get; set; }
        public string FeiYongLBDM { get; set; }
        public string FeiYongLBMC { get; set; }
        public string FeiYongXZDM { get; set; }
        public string FeiYongXZMC { get; set; }
        public string JiuZhenKH { get; set; }
    }
}
