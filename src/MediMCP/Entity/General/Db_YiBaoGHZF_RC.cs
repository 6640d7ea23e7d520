/*
 * Flat holder of eighteen string properties with no constructor, methods or checks, so every
 * property is null until a caller sets it.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class Db_YiBaoGHZF_RC
    {
        public string aac002 { get; set; }
        public string agtOrdNum { get; set; }
        public string agtRefOrdNum { get; set; }
        public string akc190 { get; set; }
        public string app_code { get; set; }
        public string cinicCode { get; set; }
        public string hisOrdNum { get; set; }
        public string hospitalCode { get; set; }
        public string patId { get; set; }
        public string psRefOrdNum { get; set; }
        public string refundReason { get; set; }
        public string schemaId { get; set; }
        public string yad901 { get; set; }
        /// <summary>
        /// Amount and time are kept as text, not decimal or DateTime; nothing here parses them, so
        /// they keep whatever format the setter supplies.
        /// </summary>
        public string payAmt { get; set; }
        public string payMode { get; set; }
        public string payTime { get; set; }
        public string scheduleDate { get; set; }
        public string yad961 { get; set; }
    }
}
