/*
 * Two string properties, null until set, and no behavior.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYiYuanPBXX_Req
    {
        public string KeShiDM { get; set; }
        public string YuYueGH { get; set; }
    }
}
