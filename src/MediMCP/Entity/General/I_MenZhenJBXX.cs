/*
 * Seven string properties with no behavior; all are null until set, so a fresh instance carries no
 * identifiers.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenJBXX
    {
        public string BingRenJBXXID { get; set; }
        public string JiuZhenJLID { get; set; }
        public string JiBingDM { get; set; }
        public string JiBingICD { get; set; }
        public string JiBingMC { get; set; }
        public string JiBingMS { get; set; }
        public string JiuZhenKH { get; set; }
    }
}
