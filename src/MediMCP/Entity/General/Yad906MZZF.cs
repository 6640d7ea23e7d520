/*
 * Wrapper exposing one Db_YiBaoMZZF_RC through a lowercase property named input.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class Yad906MZZF
    {
        public Db_YiBaoMZZF_RC input { get; set; }
    }
}
