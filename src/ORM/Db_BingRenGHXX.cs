/*
 * The three int fields are non-nullable, so an unset value reads as 0, the same as a stored 0.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class Db_BingRenGHXX
    {
        public int GUAHAOTHBZ { get; set; }
        public int GUAHAOZFPB { get; set; }
        public int JIUZHENBZ { get; set; }
        public string BINGRENXM { get; set; }
        public string JIUZHENKH { get; set; }
    }
}
