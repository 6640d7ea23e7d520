/*
 * Ten properties with no logic, used as the element type of MenZhenSFMXList in I_MenZhenSF and
 * I_TranJieSuan_Rep.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenSFMX
    {
        /// <summary>
        /// The only numeric field, a decimal? that stays null until set.
        /// </summary>
        public decimal? JieSuanJE { get; set; }
        public string BingRenXM { get; set; }
        public string HeSuanDM { get; set; }
        public string HeSuanMC { get; set; }
        public string JiuZhenJLID { get; set; }
        public string JiuZhenKH { get; set; }
        public string QuYaoCK { get; set; }
        public string ShouFeiID { get; set; }
        public string ShouFeiMXID { get; set; }
        public string YuanShouFMXID { get; set; }
    }
}
