/*
 * Six properties; GUAHAOXH is a non-nullable decimal here, while DB_YGHHYXX holds GUAHAOXH as a
 * string.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.Entity.DBEntity_MenZhen
{
    public class Db_YiYuanGHHYXX
    {
        public decimal GUAHAOXH { get; set; }
        public string GUAHAOBC { get; set; }
        public string JIUZHENSJD { get; set; }
        public string YIZHOUKSDM { get; set; }
        public string YIZHOUPBID { get; set; }
        public string YIZHOUYSDM { get; set; }
    }
}
