/*
 * Holds 17 settable properties: JIUZHENRQ as nullable DateTime, CHUFUZBZ, GUAHAOID and JIUZHENID
 * as nullable decimals, and 13 strings.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.BizMenZhen.DBEntity
{
    public class Db_BingRenJZXX
    {
        public DateTime? JIUZHENRQ { get; set; }
        public decimal? CHUFUZBZ { get; set; }
        /// <summary>
        /// This is a nullable decimal here, so matching it against the string GUAHAOID of
        /// Db_BingRenJHXX needs a conversion first.
        /// </summary>
        public decimal? GUAHAOID { get; set; }
        public decimal? JIUZHENID { get; set; }
        public string BINGRENXM { get; set; }
        public string JIBINGDM { get; set; }
        public string JIBINGMC { get; set; }
        public string JIUZHENKH { get; set; }
        public string JIUZHENKSDM { get; set; }
        public string JIUZHENKSMC { get; set; }
        public string JIUZHENYSDM { get; set; }
        public string JIUZHENYSMC { get; set; }
        public string LINCHUANGZD { get; set; }
        public string TIZHENG { get; set; }
        public string YISHENGZT { get; set; }
        public string ZHUSU { get; set; }
        public string CHUANRANBBZ { get; set; }
    }
}
