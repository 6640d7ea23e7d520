/*
 * Adds one string, ChuFangID, to what V_ShouFeiGLJE defines, and nothing else.
 */
using System;
using System.Collections.Generic;
using MediMCP.Entity.General;

namespace MediMCP.Entity.General.Entity
{
    public class V_ShouFeiGLJE_Ex : V_ShouFeiGLJE
    {
        public string ChuFangID { get; set; }
    }
}
