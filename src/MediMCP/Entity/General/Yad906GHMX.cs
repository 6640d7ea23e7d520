/*
 * Wrapper exposing one Db_YiBaoGHMX_RC through a lowercase property named input.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class Yad906GHMX
    {
        public Db_YiBaoGHMX_RC input { get; set; }
    }
}
