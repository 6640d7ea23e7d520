/*
 * Holder of thirty-one properties: a nullable date, a list of I_MenZhenSFMX, twelve nullable
 * amounts, five ints and twelve strings. It has no methods, so no total is derived from the detail
 * list.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenSF
    {
        public DateTime? ShouFeiRQ { get; set; }
        /// <summary>
        /// The class never creates this list, so it is null until assigned; code that adds items
        /// must create it first.
        /// </summary>
        public List<I_MenZhenSFMX> MenZhenSFMXList { get; set; }
        /// <summary>
        /// None of the twelve amounts is computed from the others, so FeiYongZE and ShouFeiJE can
        /// be set independently and nothing checks that they balance.
        /// </summary>
        public decimal? BenNianZHYE { get; set; }
        public decimal? BenNianZHZF { get; set; }
        public decimal? JianMianJE { get; set; }
        public decimal? LiNianZHYE { get; set; }
        public decimal? LiNianZHZF { get; set; }
        public decimal? TongChouZF { get; set; }
        public decimal? YiBaoBXJE { get; set; }
        public decimal? ZiFeiJE { get; set; }
        public decimal? ZiFuJE { get; set; }
        public decimal? ZiLiJE { get; set; }
        public decimal? FeiYongZE { get; set; }
        public decimal? ShouFeiJE { get; set; }
        public int ChongXiaoBZ { get; set; }
        public int JiaoYiLX { get; set; }
        public int TuiFeiBZ { get; set; }
        public int ZhiFuZT { get; set; }
        public int ZhuangTai { get; set; }
        public string BingRenXM { get; set; }
        public string JiuZhenKH { get; set; }
        public string ShouFeiFS { get; set; }
        public string ShouFeiLBDM { get; set; }
        public string ShouFeiLBMC { get; set; }
        public string YuanShouFID { get; set; }
        public string FeiYongLBDM { get; set; }
        public string FeiYongLBMC { get; set; }
        public string FeiYongXZDM { get; set; }
        public string FeiYongXZMC { get; set; }
        public string JiuZhenJLID { get; set; }
        public string ShouFeiID { get; set; }
    }
}
