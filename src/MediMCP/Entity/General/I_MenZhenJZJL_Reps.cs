/*
 * Six properties. JiuZhenSJ is a non-nullable DateTime, so an unset value reads as
 * DateTime.MinValue rather than null.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_MenZhenJZJL_Reps
    {
        public DateTime JiuZhenSJ { get; set; }
        public string JiuZhenJLID { get; set; }
        public string KeShiDM { get; set; }
        public string KeShiMC { get; set; }
        public string YiShengDM { get; set; }
        public string YiShengMC { get; set; }
    }
}
