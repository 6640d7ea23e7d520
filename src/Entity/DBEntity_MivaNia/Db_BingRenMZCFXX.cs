/*
 * Set of 49 settable properties: KAIDANRQ as nullable DateTime, SHOUFEIID as nullable decimal, and
 * every other field, quantities and amounts included, as a string.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.Entity.DBEntity_MivaNia
{
    public class Db_BingRenMZCFXX
    {
        public DateTime? KAIDANRQ { get; set; }
        public string BAOZHUANGDW { get; set; }
        public string BINGRENXM { get; set; }
        public string CHUFANGID { get; set; }
        public string CHUFANGMXID { get; set; }
        public string GEIYAOFS { get; set; }
        public string GUAHAOID { get; set; }
        public string JIUZHENKH { get; set; }
        public string KAIDANKSDM { get; set; }
        public string KAIDANKSMC { get; set; }
        public string KAIDANYSDM { get; set; }
        public string KAIDANYSMC { get; set; }
        public string MEITIANCS { get; set; }
        public string PINLVDM { get; set; }
        public string PINLVMC { get; set; }
        public string QIANGZHIZFBZ { get; set; }
        /// <summary>
        /// SHOUFEIID is a nullable decimal here, as in the DBEntity_JiaXingSDRYY Db_BingRenYJXX,
        /// but a string in the DBEntity classes Db_BingRenZFXX and Db_BingRenYJXX, so joining
        /// across them needs conversion.
        /// </summary>
        public decimal? SHOUFEIID { get; set; }
        public string TAOCANSL { get; set; }
        public string TAOCANYLMC { get; set; }
        public string TAOCANYLXH { get; set; }
        public string TIAOMAH { get; set; }
        public string WAIPEICFBZ { get; set; }
        public string YAOPINCDDM { get; set; }
        public string YAOPINCDMC { get; set; }
        public string YAOPINDM { get; set; }
        public string YAOPINGG { get; set; }
        public string YAOPINGLDM { get; set; }
        public string YAOPINGLMC { get; set; }
        public string YAOPINJX { get; set; }
        public string YAOPINMC { get; set; }
        /// <summary>
        /// This is spelled YISHENZT here but YISHENGZT in Db_BingRenJZXX, so the two are different
        /// property names.
        /// </summary>
        public string YISHENZT { get; set; }
        public string YONGLIANGDW { get; set; }
        public string YUANCHUFANGID { get; set; }
        public string ZUIXIAOJLDW { get; set; }
        public string BAOZHUANGSL { get; set; }
        public string CAOYAOCFTS { get; set; }
        public string DANCIYL { get; set; }
        /// <summary>
        /// DANJIA, JINE, SHULIANG, ZIFEIJE, ZIFUBL, ZIFUJE and ZILIJE are strings, so sums and
        /// comparisons must parse them, and a comparison on the raw strings orders them as text,
        /// not as numbers.
        /// </summary>
        public string DANJIA { get; set; }
        public string GUIDINGBZBZ { get; set; }
        public string JINE { get; set; }
        public string JIUZHENXH { get; set; }
        public string PINLVXQ { get; set; }
        public string SHULIANG { get; set; }
        public string YAOPINCFLX { get; set; }
        public string YONGYAOTS { get; set; }
        public string ZIFEIJE { get; set; }
        public string ZIFUBL { get; set; }
        public string ZIFUJE { get; set; }
        public string ZILIJE { get; set; }
    }
}
