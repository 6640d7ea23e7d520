/*
 * Nine string properties and no logic; each is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class Db_YiBaoZFMX_RC
    {
        public string aac002 { get; set; }
        public string aac003 { get; set; }
        public string akb021 { get; set; }
        public string app_code { get; set; }
        /// <summary>
        /// A single string; nothing here splits, counts or checks its contents.
        /// </summary>
        public string hisOrdNums { get; set; }
        public string hospitalCode { get; set; }
        public string patid { get; set; }
        public string yad901 { get; set; }
        public string yad961 { get; set; }
    }
}
