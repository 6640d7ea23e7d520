/*
 * Two string properties, JiuZhenJLID and JiuZhenKH, with no logic.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYuJieSuan_Req
    {
        public string JiuZhenJLID { get; set; }
        public string JiuZhenKH { get; set; }
    }
}
