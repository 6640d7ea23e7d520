/*
 * Property bag with one nullable date, YUYUERQ1, and six string fields, each null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class Db_BingRenGHYYXX
    {
        public DateTime? YUYUERQ1 { get; set; }
        public string GUAHAOXH { get; set; }
        public string PAIBANXH { get; set; }
        public string XINGMING { get; set; }
        public string YUYUEXH { get; set; }
        public string YUYUELB { get; set; }
        public string ZHUANGTAI { get; set; }
    }
}
