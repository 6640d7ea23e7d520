/*
 * Wrapper exposing one Db_YiBaoGHZF_RC through a lowercase property named input.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class Yad906GHZF
    {
        public Db_YiBaoGHZF_RC input { get; set; }
    }
}
