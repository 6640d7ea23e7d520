/*
 * Property bag with one nullable decimal, XIANGMUDJ, and four strings; an unset XIANGMUDJ stays
 * null rather than zero.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class DB_GUAHAO2
    {
        public decimal? XIANGMUDJ { get; set; }
        public string XIANGMUDM { get; set; }
        public string XIANGMUGLDM { get; set; }
        public string XIANGMUGLMC { get; set; }
        public string XIANGMUMC { get; set; }
    }
}
