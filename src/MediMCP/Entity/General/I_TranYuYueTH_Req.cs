/*
 * Request property bag carrying a single string, QuHaoMM, with no validation.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYuYueTH_Req
    {
        public string QuHaoMM { get; set; }
    }
}
