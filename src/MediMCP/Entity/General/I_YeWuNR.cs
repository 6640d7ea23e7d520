/*
 * Property bag with one string, YongHuID, which is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_YeWuNR
    {
        public string YongHuID { get; set; }
    }
}
