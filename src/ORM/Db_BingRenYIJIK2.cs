/*
 * Property bag with two nullable decimals and six strings; YIJIID also appears on
 * Db_BingRenYIJIK1, though nothing here links the two types.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class Db_BingRenYIJIK2
    {
        public decimal? JIESUANJE { get; set; }
        public decimal? XIANGMUSL { get; set; }
        public string REQUESTMODE { get; set; }
        public string YIJIID { get; set; }
        public string XIANGMUDM { get; set; }
        public string XIANGMUGLDM { get; set; }
        public string XIANGMUGLMC { get; set; }
        public string XIANGMUMC { get; set; }
    }
}
