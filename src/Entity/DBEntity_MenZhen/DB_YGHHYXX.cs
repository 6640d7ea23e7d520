/*
 * Five settable properties; GUAHAOBC is an int here but a string in Db_YiYuanGHHYXX, and JIUZHENSJ
 * is a non-nullable DateTime.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.Entity.DBEntity_MenZhen
{
    public class DB_YGHHYXX
    {
        public int GUAHAOBC { get; set; }
        public string GUAHAOXH { get; set; }
        public string GUAHAOYSGH { get; set; }
        public string PAIBANID { get; set; }
        public DateTime JIUZHENSJ { get; set; }
    }
}
