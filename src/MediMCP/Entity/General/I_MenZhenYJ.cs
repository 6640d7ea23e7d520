/*
 * Holder of thirty-nine properties: two nullable dates, seven nullable amounts, two ints and
 * twenty-eight strings, with no behavior. It is the element type of MenZhenYJList in
 * I_TranGuaHaoFK_Rep, I_TranGuaHaoPrePay_Rep and I_TranJieSuan_Rep.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenYJ
    {
        public DateTime? KaiDanRQ { get; set; }
        public DateTime? ZhiXingRQ { get; set; }
        /// <summary>
        /// As in I_MenZhenCF, JinE is not derived from DanJia and ShuLiang; each value is stored as
        /// given.
        /// </summary>
        public decimal? DanJia { get; set; }
        public decimal? JinE { get; set; }
        public decimal? ShuLiang { get; set; }
        public decimal? ZiFeiJE { get; set; }
        public decimal? ZiFuBL { get; set; }
        public decimal? ZiFuJE { get; set; }
        public decimal? ZiLiJE { get; set; }
        /// <summary>
        /// DanJuLXDM and ZiDongZJ are ints, so each reads 0 when unset, while DanJuLXMC stays null.
        /// </summary>
        public int DanJuLXDM { get; set; }
        public int ZiDongZJ { get; set; }
        public string DanJuLXMC { get; set; }
        public string GuaHaoID { get; set; }
        public string JiuZhenKH { get; set; }
        public string KaiDanKSDM { get; set; }
        public string KaiDanKSMC { get; set; }
        public string KaiDanYSDM { get; set; }
        public string KaiDanYSMC { get; set; }
        public string LinChuangZD { get; set; }
        public string ShenQingDID { get; set; }
        public string YiJiMXID { get; set; }
        public string ZhenLiaoDW { get; set; }
        public string ZhenLiaoGLMC { get; set; }
        public string ZhenLiaoMC { get; set; }
        public string ZhiXingKSDM { get; set; }
        public string ZhiXingKSMC { get; set; }
        public string ZhiXingYSDM { get; set; }
        public string ZhiXingYSMC { get; set; }
        public string JiuZhenJLID { get; set; }
        public string QiangZhiZFBZ { get; set; }
        public string ShouFeiID { get; set; }
        public string ShouFeiMXID { get; set; }
        public string TaoCanYLBM { get; set; }
        public string TaoCanYLMC { get; set; }
        /// <summary>
        /// TaoCanYLSL is a string, not a number, so it must be parsed before any arithmetic with
        /// ShuLiang.
        /// </summary>
        public string TaoCanYLSL { get; set; }
        public string TaoCanYLXH { get; set; }
        public string YiJiID { get; set; }
        public string ZhenLiaoDM { get; set; }
        public string ZhenLiaoGLDM { get; set; }
    }
}
