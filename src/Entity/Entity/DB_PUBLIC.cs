/*
 * Five generic settable columns: clum1 to clum3 as nullable int, clum4 as nullable decimal and
 * clum5 as string.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.Entity.Entity
{
    public class DB_PUBLIC
    {
        public decimal? clum4 { get; set; }
        public int? clum1 { get; set; }
        public int? clum2 { get; set; }
        public int? clum3 { get; set; }
        public string clum5 { get; set; }
    }
}
