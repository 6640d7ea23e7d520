/*
 * Fourteen string properties, all null until set, with no behavior.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class Db_YiBaoMZZF_RC
    {
        public string aac002 { get; set; }
        public string agtOrdNum { get; set; }
        public string akb020 { get; set; }
        public string akc190 { get; set; }
        public string app_code { get; set; }
        public string hisOrdId { get; set; }
        public string hospitalCode { get; set; }
        /// <summary>
        /// It is spelled patid here but patId in Db_YiBaoGHZF_RC, so a case-sensitive name match
        /// between the two classes would not pair them.
        /// </summary>
        public string patid { get; set; }
        public string refund_amount { get; set; }
        public string yad901 { get; set; }
        public string payAmt { get; set; }
        public string payMode { get; set; }
        public string payTime { get; set; }
        public string yad961 { get; set; }
    }
}
