/*
 * Four string properties with no logic; QuHaoMM matches the only field of I_TranYuYueGH_Rep.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranGuaHaoTH_Req
    {
        public string BingRenXM { get; set; }
        public string QuHaoMM { get; set; }
        public string GuaHaoID { get; set; }
        public string JiuZhenKH { get; set; }
    }
}
