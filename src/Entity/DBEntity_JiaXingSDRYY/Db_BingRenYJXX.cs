/*
 * Inherits ten string properties, such as DANJIA and ZHIXINGKSDM, from the DBEntity_MivaNia
 * Db_BingRenYJXX and adds thirty of its own. No name repeats, so nothing is hidden and the two
 * classes together make one field set.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.Entity.DBEntity_JiaXingSDRYY
{
    public class Db_BingRenYJXX : Brivivia.CSPAdapter.Entity.DBEntity_MivaNia.Db_BingRenYJXX
    {
        public DateTime? KAIDANRQ { get; set; }
        public DateTime? ZHIXINGRQ { get; set; }
        public string DANJULXDM { get; set; }
        public string JINE { get; set; }
        public string JIUZHENXH { get; set; }
        public string QIANGZHIZFBZ { get; set; }
        public string ZIFEIJE { get; set; }
        public string ZIFUBL { get; set; }
        public string ZIFUJE { get; set; }
        public string ZILIJE { get; set; }
        public string DANJULXMC { get; set; }
        public string GUAHAOID { get; set; }
        public string JIUZHENKH { get; set; }
        public string KAIDANKSDM { get; set; }
        public string KAIDANKSMC { get; set; }
        public string KAIDANYSDM { get; set; }
        public string KAIDANYSMC { get; set; }
        public string LINCHUANGZD { get; set; }
        /// <summary>
        /// SHOUFEIID is the only decimal declared here; JINE, ZIFEIJE, ZIFUBL, ZIFUJE and ZILIJE
        /// are strings, so arithmetic on them must parse them first.
        /// </summary>
        public decimal? SHOUFEIID { get; set; }
        public string TAOCANYLBM { get; set; }
        public string TAOCANYLMC { get; set; }
        public string YIJIMXID { get; set; }
        public string YIJISB { get; set; }
        public string YINGXIANGSQDID { get; set; }
        public string ZHENLIAODW { get; set; }
        public string ZHENLIAOGLMC { get; set; }
        public string ZHENLIAOMC { get; set; }
        public string ZHIXINGKSMC { get; set; }
        public string ZHIXINGYSDM { get; set; }
        public string ZHIXINGYSMC { get; set; }
    }
}
