/*
 * Three strings and a nullable timestamp with no logic; CaoZuoSJ stays null unless assigned.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_JiuZhenKa
    {
        public string ShouJiHM { get; set; }
        public string JiuZhenKH { get; set; }
        public string JiuZhenKLX { get; set; }
        public DateTime? CaoZuoSJ { get; set; }
    }
}
