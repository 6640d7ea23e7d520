/*
 * Wrapper exposing one Db_YiBaoZFMX_RC through a lowercase property named input.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class Yad906ZFMX
    {
        public Db_YiBaoZFMX_RC input { get; set; }
    }
}
