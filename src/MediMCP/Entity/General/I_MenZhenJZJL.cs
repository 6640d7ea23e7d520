/*
 * Seventeen properties with no methods: one nullable date, one int and fifteen strings.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenJZJL
    {
        public DateTime? JiuZhenRQ { get; set; }
        /// <summary>
        /// An int, so 0 is both the default and any explicit 0.
        /// </summary>
        public int ChuanRanBBZ { get; set; }
        public string BingRenXM { get; set; }
        public string JiBingDM { get; set; }
        public string JiBingMC { get; set; }
        public string JiuZhenKH { get; set; }
        public string JiuZhenKSDM { get; set; }
        public string JiuZhenKSMC { get; set; }
        public string LiChuangZD { get; set; }
        public string TiZheng { get; set; }
        public string YiShengZT { get; set; }
        public string ZhuSu { get; set; }
        public string ZhuZhiYSDM { get; set; }
        public string ZhuZhiYSMC { get; set; }
        public string ChuFuZhen { get; set; }
        /// <summary>
        /// GuaHaoID and JiuZhenJLID are plain strings; nothing here links this record to other
        /// classes that carry the same names.
        /// </summary>
        public string GuaHaoID { get; set; }
        public string JiuZhenJLID { get; set; }
    }
}
