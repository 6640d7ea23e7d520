/*
 * Five properties. ShouFeiJE and YouHuiJE are stored as given, not derived from ShouFeiGLJEList,
 * which is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYuJieSuan_Rep
    {
        public List<V_ShouFeiGLJE> ShouFeiGLJEList { get; set; }
        public decimal? ShouFeiJE { get; set; }
        public decimal? YouHuiJE { get; set; }
        public string JiuZhenXLH { get; set; }
        public string YouHuiSM { get; set; }
    }
}
