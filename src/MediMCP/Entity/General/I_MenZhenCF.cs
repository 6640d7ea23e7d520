/*
 * Holder of fifty-three values: one nullable date, eight nullable decimals, seven ints and
 * thirty-seven strings. It has no methods and no checks that tie its values together, and it is
 * the element type of MenZhenCFList in I_TranJieSuan_Rep.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenCF
    {
        public DateTime? KaiDanRQ { get; set; }
        /// <summary>
        /// All eight amounts are decimal?, so null means not set. Nothing here computes JinE from
        /// DanJia and ShuLiang or checks that they agree: DanJia 2.5 with ShuLiang 4 may sit beside
        /// any JinE.
        /// </summary>
        public decimal? DanCiYL { get; set; }
        public decimal? DanJia { get; set; }
        public decimal? JinE { get; set; }
        public decimal? ShuLiang { get; set; }
        public decimal? ZiFeiJE { get; set; }
        public decimal? ZiFuBL { get; set; }
        public decimal? ZiFuJE { get; set; }
        public decimal? ZiLiJE { get; set; }
        /// <summary>
        /// These seven ints default to 0 when not assigned, which cannot be told apart from a real
        /// 0.
        /// </summary>
        public int CaoYaoCFTS { get; set; }
        /// <summary>
        /// Typed int, not EnumFaYaoZT; casting to that enum, whose members are 0 and 1, does not
        /// reject other values such as 2.
        /// </summary>
        public int FaYaoZT { get; set; }
        public int GuiDingBZBZ { get; set; }
        public int MeiTianCS { get; set; }
        public int WaiPeiCFBZ { get; set; }
        public int YongYaoTS { get; set; }
        public int ZuoFeiBZ { get; set; }
        public string BaoZhuangDW { get; set; }
        public string BingRenXM { get; set; }
        public string ChuFangID { get; set; }
        public string ChuFangMXID { get; set; }
        public string FuYaoTXSJ { get; set; }
        public string GeiYaoFS { get; set; }
        public string GuaHaoID { get; set; }
        public string JiuZhenJLID { get; set; }
        public string JiuZhenKH { get; set; }
        public string KaiDanKSDM { get; set; }
        public string KaiDanKSMC { get; set; }
        public string KaiDanYSDM { get; set; }
        public string KaiDanYSMC { get; set; }
        public string PinLvDM { get; set; }
        public string PinLvMC { get; set; }
        /// <summary>
        /// TaoCanSL and BaoZhuangSL are strings while ShuLiang is decimal?, so any arithmetic
        /// across them needs a parse first.
        /// </summary>
        public string TaoCanSL { get; set; }
        public string TaoCanYLMC { get; set; }
        public string TaoCanYLXH { get; set; }
        public string TiaoMaH { get; set; }
        public string YaoPinCDDM { get; set; }
        public string YaoPinCDMC { get; set; }
        public string YaoPinCFLX { get; set; }
        public string YaoPinDM { get; set; }
        public string YaoPinGG { get; set; }
        public string YaoPinGLDM { get; set; }
        public string YaoPinGLMC { get; set; }
        public string YaoPinJX { get; set; }
        public string YaoPinKFK { get; set; }
        public string YaoPinMC { get; set; }
        public string YiShengZT { get; set; }
        public string YongLiangDW { get; set; }
        public string YuanChuFID { get; set; }
        public string ZuiXiaoJLDW { get; set; }
        public string BaoZhuangSL { get; set; }
        public string QiangZhiZFBZ { get; set; }
        public string ShouFeiID { get; set; }
        public string ShouFeiMXID { get; set; }
    }
}
