/*
 * Flat set of settable properties: KAIDANRQ as nullable DateTime, JIUZHENXH and SHENQINGDID as
 * nullable decimals, and the other ten as strings. There is no logic or validation, so any field
 * may be null.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.BizMenZhen.DBEntity
{
    public class Db_BingRenJCSQDXX
    {
        public DateTime? KAIDANRQ { get; set; }
        public decimal? JIUZHENXH { get; set; }
        public decimal? SHENQINGDID { get; set; }
        public string BEIZHUXX { get; set; }
        public string BINGRENXM { get; set; }
        public string JIUZHENKH { get; set; }
        public string KAIDANKSDM { get; set; }
        public string KAIDANKSMC { get; set; }
        public string XIANGMUMC { get; set; }
        public string YEWULX { get; set; }
        public string ZHIXINGKS { get; set; }
        public string ZHIXINGKSMC { get; set; }
        public string ZHIXINGKSWZ { get; set; }
    }
}
