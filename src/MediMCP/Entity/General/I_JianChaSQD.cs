/*
 * Sixteen properties with no behavior: a nullable date, one int and fourteen strings.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_JianChaSQD
    {
        public DateTime? KaiDanRQ { get; set; }
        /// <summary>
        /// An int defaulting to 0, so a missing ShuLiang cannot be told apart from zero.
        /// </summary>
        public int ShuLiang { get; set; }
        public string BeiZhu { get; set; }
        public string BingRenXM { get; set; }
        public string JiuZhenKH { get; set; }
        public string KeShiWZ { get; set; }
        public string SongJianKSDM { get; set; }
        public string SongJianKSMC { get; set; }
        public string XiangMuMC { get; set; }
        public string YeWuLX { get; set; }
        public string ZhiXingKSDM { get; set; }
        public string ZhiXingKSMC { get; set; }
        public string JianChaSQDID { get; set; }
        public string JiuZhenJLID { get; set; }
        public string TiaoMaHao { get; set; }
        /// <summary>
        /// ZhuangTai is a string here but an int in I_MenZhenSF and I_TranYuYueJL_Resp, so copying
        /// between them needs a conversion.
        /// </summary>
        public string ZhuangTai { get; set; }
    }
}
