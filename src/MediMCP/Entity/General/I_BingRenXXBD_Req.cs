/*
 * Holder of eight properties with no logic.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_BingRenXXBD_Req
    {
        /// <summary>
        /// An int, so an unset LaiYuan reads as 0, the same as an explicit 0.
        /// </summary>
        public int LaiYuan { get; set; }
        public string BangDingXYHM { get; set; }
        public string BangDingYHHM { get; set; }
        public string BeiZhuXX { get; set; }
        public string BingRenXM { get; set; }
        public string JiuZhenKH { get; set; }
        public string ShouJiHM { get; set; }
        public string ZhengJianHM { get; set; }
    }
}
