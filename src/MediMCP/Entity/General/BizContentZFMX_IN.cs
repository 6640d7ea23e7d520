/*
 * Holds a nested Yad906ZFMX in yad906 plus five strings; a null yad906 is not rejected, because
 * the class has no checks.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class BizContentZFMX_IN
    {
        public Yad906ZFMX yad906 { get; set; }
        public string resultType { get; set; }
        public string yad900 { get; set; }
        public string yad901 { get; set; }
        public string yad902 { get; set; }
        public string yad904 { get; set; }
    }
}
