/*
 * Holds JIUZHENKH, ZHENGJIANHM, PAIBANID and the HAOYUANSY fields as settable properties; only
 * HAOYUANSYRQ is typed, as nullable DateTime, and the rest are strings.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.BizMenZhen.DBEntity
{
    public class Db_BingRenGHYYJLXX
    {
        public string JIUZHENKH { get; set; }
        public string ZHENGJIANHM { get; set; }
        public DateTime? HAOYUANSYRQ { get; set; }
        public string HAOYUANSYXH { get; set; }
        public string HAOYUANSYSJ { get; set; }
        public string PAIBANID { get; set; }
    }
}
