/*
 * Has the same fields as the DBEntity_MivaNia Db_YiYuanDTPBXX plus DANGTIANPBRQ as a string;
 * ZHENLIAOFEI and ZHENLIAOJSF are non-nullable and default to 0.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.Entity.DBEntity_JiaXingSDRYY
{
    public class Db_YiYuanDTPBXX
    {
        public decimal ZHENLIAOFEI { get; set; }
        public decimal ZHENLIAOJSF { get; set; }
        public decimal? DANGTIANPBLBDM { get; set; }
        public string DANGTIANPBRQ { get; set; }
        public string ZHENLIAOFEIDM { get; set; }
        public string ZHENLIAOFEIGLDM { get; set; }
        public string ZHENLIAOJSFDM { get; set; }
        public string ZHENLIAOJSFGLDM { get; set; }
        public string ZHENLIAOFEIMC { get; set; }
        public string ZHENLIAOJSFMC { get; set; }
    }
}
