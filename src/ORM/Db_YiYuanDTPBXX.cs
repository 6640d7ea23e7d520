/*
 * AdapterContext_HisDb maps this type to view V_YIYUANDTPBXX_MCP with DANGTIANPBID as its key, so
 * EF needs that property filled to track a row.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class Db_YiYuanDTPBXX
    {
        /// <summary>
        /// ZHENLIAOFEI, ZHENLIAOJSF and the two int fields below are non-nullable, so a NULL in
        /// those view columns makes EF materialization throw.
        /// </summary>
        public decimal ZHENLIAOFEI { get; set; }
        public decimal ZHENLIAOJSF { get; set; }
        public decimal? DANGTIANPBLBDM { get; set; }
        public int DANGTIANSWXH { get; set; }
        public int DANGTIANXWXH { get; set; }
        public string DANGTIANKSDM { get; set; }
        public string DANGTIANKSMC { get; set; }
        public string DANGTIANPBID { get; set; }
        public string DANGTIANYSDM { get; set; }
        public string DANGTIANYSXM { get; set; }
        public string GUAHAOKSWZMC { get; set; }
        public string KEISHITSPB { get; set; }
        public string ZHENLIAOFEIGLMC { get; set; }
        public string ZHENLIAOFEIMC { get; set; }
        public string ZHENLIAOJSFGLMC { get; set; }
        public string ZHENLIAOJSFMC { get; set; }
        /// <summary>
        /// DANGTIANPBRQ is a string, not a date, so sorting or comparing by it is textual.
        /// </summary>
        public string DANGTIANPBRQ { get; set; }
        public string YIZHOUPBID { get; set; }
        public string ZHENLIAOFEIDM { get; set; }
        public string ZHENLIAOFEIGLDM { get; set; }
        public string ZHENLIAOJSFDM { get; set; }
        public string ZHENLIAOJSFGLDM { get; set; }
    }
}
