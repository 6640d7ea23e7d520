/*
 * Five properties. JiuZhenKLX is an int here but a string in I_JiuZhenKa, I_TranGuaHaoFK_Req and
 * I_TranYuYueJL_Resp.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranBingRenXXBD_Req
    {
        public int JiuZhenKLX { get; set; }
        public string BingRenXM { get; set; }
        public string JiuZhenKH { get; set; }
        public string ShouJiHM { get; set; }
        public string ZhengJianHM { get; set; }
    }
}
