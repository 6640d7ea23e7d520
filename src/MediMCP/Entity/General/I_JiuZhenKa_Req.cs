/*
 * Three string properties and nothing else; each is null until set.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_JiuZhenKa_Req
    {
        public string JianHuRZJH { get; set; }
        public string ShenFenZH { get; set; }
        public string XingMing { get; set; }
    }
}
