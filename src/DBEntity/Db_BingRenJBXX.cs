/*
 * Settable properties only: three nullable decimals (JIUZHENXH, ZHENDUANXH, ZHONGXIYBZ) and four
 * strings, so null marks a missing number instead of zero.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.BizMenZhen.DBEntity
{
    public class Db_BingRenJBXX
    {
        public decimal? JIUZHENXH { get; set; }
        public decimal? ZHENDUANXH { get; set; }
        public decimal? ZHONGXIYBZ { get; set; }
        public string ICD10M { get; set; }
        public string ZHENDUANDM { get; set; }
        public string ZHENDUANMC { get; set; }
        public string ZHENDUANMS { get; set; }
    }
}
