/*
 * Two string properties, SHOUFEIID and YIJIID, with no logic.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class Db_BingRenYIJIK1
    {
        public string SHOUFEIID { get; set; }
        public string YIJIID { get; set; }
    }
}
