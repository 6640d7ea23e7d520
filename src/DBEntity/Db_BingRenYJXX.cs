/*
 * Set of 40 settable properties: KAIDANRQ and ZHIXINGRQ as nullable DateTime; DANJIA, JINE,
 * SHULIANG, ZIFEIJE, ZIFUBL, ZIFUJE and ZILIJE as nullable decimals; and 31 strings. The
 * DBEntity_JiaXingSDRYY class of the same name gets these names from itself and its
 * DBEntity_MivaNia base, but types those seven fields as strings and SHOUFEIID as nullable
 * decimal, so values copied between the two need conversion.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.BizMenZhen.DBEntity
{
    public class Db_BingRenYJXX
    {
        public DateTime? KAIDANRQ { get; set; }
        public DateTime? ZHIXINGRQ { get; set; }
        /// <summary>
        /// These numbers are nullable, so a missing value stays null rather than 0, and any sum
        /// over them has to handle null.
        /// </summary>
        public decimal? DANJIA { get; set; }
        public decimal? JINE { get; set; }
        public decimal? SHULIANG { get; set; }
        public decimal? ZIFEIJE { get; set; }
        public decimal? ZIFUBL { get; set; }
        public decimal? ZIFUJE { get; set; }
        public decimal? ZILIJE { get; set; }
        public string DANJULXDM { get; set; }
        public string JIUZHENXH { get; set; }
        public string SHOUFEIID { get; set; }
        public string TAOCANYLSL { get; set; }
        public string TAOCANYLXH { get; set; }
        public string YANGBENLX { get; set; }
        public string YIJISB { get; set; }
        public string ZHENLIAODM { get; set; }
        public string ZHENLIAOGLDM { get; set; }
        public string DANJULXMC { get; set; }
        public string GUAHAOID { get; set; }
        public string HUAYANDBH { get; set; }
        public string HUAYANFL { get; set; }
        public string JIUZHENKH { get; set; }
        public string KAIDANKSDM { get; set; }
        public string KAIDANKSMC { get; set; }
        public string KAIDANYSDM { get; set; }
        public string KAIDANYSMC { get; set; }
        public string LINCHUANGZD { get; set; }
        public string QIANGZHIZFBZ { get; set; }
        public string TAOCANYLBM { get; set; }
        public string TAOCANYLMC { get; set; }
        public string YIJIMXID { get; set; }
        public string YINGXIANGSQDID { get; set; }
        public string ZHENLIAODW { get; set; }
        public string ZHENLIAOGLMC { get; set; }
        public string ZHENLIAOMC { get; set; }
        public string ZHIXINGKSDM { get; set; }
        public string ZHIXINGKSMC { get; set; }
        public string ZHIXINGYSDM { get; set; }
        public string ZHIXINGYSMC { get; set; }
    }
}
