/*
 * Five properties, one of them a nested I_GuaHaoXX that stays null until set; ChangJing is an int
 * defaulting to 0.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranMenZhenJFXX_Req
    {
        public I_GuaHaoXX GuaHaoXX { get; set; }
        public int ChangJing { get; set; }
        public string Empi { get; set; }
        public string JiuZhenJLID { get; set; }
        public string JiuZhenKH { get; set; }
    }
}
