/*
 * Two properties, a nullable date and a string, with no behavior.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenGH
    {
        public DateTime? JiuZhenRQ { get; set; }
        public string GuaHaoLB { get; set; }
    }
}
