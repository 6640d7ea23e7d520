/*
 * All seven properties are strings, HAOYUANSYRQ included, so the date is kept as text and needs
 * parsing, unlike the DateTime in the DBEntity class of the same name.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.Entity.DBEntity_MivaNia
{
    public class Db_GuaHaoYSYHYXX
    {
        public string HAOYUANSYRQ { get; set; }
        public string PAIBANKSDM { get; set; }
        public string PAIBANYSGH { get; set; }
        public string HAOYUANSYSJ { get; set; }
        public string HAOYUANSYXH { get; set; }
        public string PAIBANGHLB { get; set; }
        public string PAIBANID { get; set; }
    }
}
