/*
 * Three filters with no logic. HaoYuanLX is int?, so an absent value is null rather than 0.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranPaiBanHY_Req
    {
        public int? HaoYuanLX { get; set; }
        public string KeShiDM { get; set; }
        public string YiShengDM { get; set; }
    }
}
