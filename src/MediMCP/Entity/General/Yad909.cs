/*
 * Four string properties; TRADE_BALANCE is a string as well, so any arithmetic on it needs parsing
 * first.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class Yad909
    {
        public string TRADE_BALANCE { get; set; }
        public string WAIT_PAY_NO { get; set; }
        public string code { get; set; }
        public string message { get; set; }
    }
}
