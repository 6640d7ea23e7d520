/*
 * Five string properties with no logic; it holds the two fields of I_TranYuJieSuan_Req plus three
 * more, without inheriting from it.
 */
using System;
using System.Collections.Generic;
using MediMCP.Entity.General;

namespace MediMCP.Entity.General.Entity
{
    public class I_TranYuJieSuan_Req_Ex
    {
        public string BingRenXM { get; set; }
        public string JiuZhenJLID { get; set; }
        public string ChuFangID { get; set; }
        public string FeiYongLBDM { get; set; }
        public string JiuZhenKH { get; set; }
    }
}
