/*
 * Five string properties. ChuShengRQ is a string here but DateTime? in I_TranBingRenXXBD_Rep, so
 * moving it between the two needs a parse.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_JianDangXX
    {
        public string ChuShengRQ { get; set; }
        public string HuanZheXM { get; set; }
        public string ShouJiHao { get; set; }
        public string XingBie { get; set; }
        public string ZhengJianHM { get; set; }
    }
}
