/*
 * Groups a V_ShouFeiMXJE list under a code, a name and a nullable amount; the list starts null.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class V_ShouFeiGLJE
    {
        public List<V_ShouFeiMXJE> MingXiJEs { get; set; }
        public decimal? JinE { get; set; }
        public string GuiLeiDM { get; set; }
        public string GuiLeiMC { get; set; }
    }
}
