/*
 * Seventeen string properties that mix lower-case codes like aac002 with camelCase names like
 * hospitalCode. Even regFee, beginTime, endTime and scheduleDate are text, so an amount or time
 * must be parsed before any arithmetic or comparison.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class Db_YiBaoGHMX_RC
    {
        public string aac002 { get; set; }
        public string aac003 { get; set; }
        public string akb021 { get; set; }
        public string app_code { get; set; }
        public string deptCode { get; set; }
        public string doctorCode { get; set; }
        public string hisOrdNum { get; set; }
        public string hospitalCode { get; set; }
        public string patid { get; set; }
        public string schemaId { get; set; }
        public string timeFlag { get; set; }
        public string yad901 { get; set; }
        public string beginTime { get; set; }
        public string endTime { get; set; }
        public string regFee { get; set; }
        public string scheduleDate { get; set; }
        public string yad961 { get; set; }
    }
}
