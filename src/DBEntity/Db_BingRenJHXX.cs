/*
 * Six settable properties; GUAHAOID is a string here, while Db_BingRenJZXX types its GUAHAOID as
 * nullable decimal.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.BizMenZhen.DBEntity
{
    public class Db_BingRenJHXX
    {
        public string GUAHAOID { get; set; }
        public DateTime? GUAHAORQ { get; set; }
        public string KESHIDM { get; set; }
        public string FENYUANDM { get; set; }
        public string JIUZHENKH { get; set; }
        public string BINGRENXM { get; set; }
    }
}
