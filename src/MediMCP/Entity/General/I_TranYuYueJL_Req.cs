/*
 * Carries only JiuZhenKH, a string that is null until set.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYuYueJL_Req
    {
        public string JiuZhenKH { get; set; }
    }
}
