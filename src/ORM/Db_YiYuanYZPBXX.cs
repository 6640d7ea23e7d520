/*
 * AdapterContext_HisDb maps no set of this type, unlike Db_YiYuanDTPBXX, so it is only a plain
 * property bag there.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class Db_YiYuanYZPBXX
    {
        public decimal ZHENLIAOFEI { get; set; }
        public decimal ZHENLIAOJSF { get; set; }
        public decimal? YIZHOUPBLBDM { get; set; }
        /// <summary>
        /// YIZHOUSWXH and YIZHOUXWXH are strings, whereas YIZHOUSWZGXH and YIZHOUXWZGXH are
        /// nullable decimals, so combining them needs conversion.
        /// </summary>
        public string YIZHOUSWXH { get; set; }
        public decimal? YIZHOUSWZGXH { get; set; }
        public decimal? YIZHOUXQ { get; set; }
        public string YIZHOUXWXH { get; set; }
        public decimal? YIZHOUXWZGXH { get; set; }
        public string GUAHAOKSWZMC { get; set; }
        public string YIZHOUKSDM { get; set; }
        public string YIZHOUKSMC { get; set; }
        public string YIZHOUYSDM { get; set; }
        public string YIZHOUYSXM { get; set; }
        public string SCHEDULINGDATE { get; set; }
        public string YIZHOUPBID { get; set; }
    }
}
