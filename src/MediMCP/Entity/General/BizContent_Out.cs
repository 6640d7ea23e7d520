/*
 * Output shape with a nested Yad909 in yad909 and two strings, yad907 and yad908.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class BizContent_Out
    {
        public Yad909 yad909 { get; set; }
        public string yad907 { get; set; }
        public string yad908 { get; set; }
    }
}
