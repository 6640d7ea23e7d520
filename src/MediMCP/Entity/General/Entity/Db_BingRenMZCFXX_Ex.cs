/*
 * Holds fourteen values with no methods: one nullable date, two decimals and eleven strings.
 */
using System;
using System.Collections.Generic;
using MediMCP.Entity.General;

namespace MediMCP.Entity.General.Entity
{
    public class Db_BingRenMZCFXX_Ex
    {
        public DateTime? KAIDANRQ { get; set; }
        /// <summary>
        /// JINE is a non-nullable decimal, so an unset value reads as 0 and looks like a real zero,
        /// while SHULIANG stays null.
        /// </summary>
        public decimal JINE { get; set; }
        public decimal? SHULIANG { get; set; }
        public string BAOZHUANGDW { get; set; }
        public string BINGRENXM { get; set; }
        public string CHUFANGID { get; set; }
        public string KAIDANKSDM { get; set; }
        public string KAIDANKSMC { get; set; }
        public string KAIDANYSDM { get; set; }
        public string KAIDANYSMC { get; set; }
        public string YAOPINGLDM { get; set; }
        public string YAOPINGLMC { get; set; }
        public string YAOPINMC { get; set; }
        public string JIUZHENXH { get; set; }
    }
}
