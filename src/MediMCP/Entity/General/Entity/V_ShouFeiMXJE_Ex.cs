/*
 * Adds one string, ChuFangID, to what V_ShouFeiMXJE defines, and nothing else.
 */
using System;
using System.Collections.Generic;
using MediMCP.Entity.General;

namespace MediMCP.Entity.General.Entity
{
    public class V_ShouFeiMXJE_Ex : V_ShouFeiMXJE
    {
        public string ChuFangID { get; set; }
    }
}
