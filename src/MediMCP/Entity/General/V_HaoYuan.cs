/*
 * Both dates are non-nullable DateTime, so unset values read as DateTime.MinValue; the other three
 * fields are strings.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class V_HaoYuan
    {
        public DateTime JiuZhenRQ { get; set; }
        public DateTime RiQi { get; set; }
        public string GuaHaoBC { get; set; }
        public string JiuZhenSJFW { get; set; }
        public string GuaHaoXH { get; set; }
    }
}
