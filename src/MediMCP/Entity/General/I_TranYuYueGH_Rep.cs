/*
 * Holds one string, QuHaoMM, which is null until set.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYuYueGH_Rep
    {
        public string QuHaoMM { get; set; }
    }
}
