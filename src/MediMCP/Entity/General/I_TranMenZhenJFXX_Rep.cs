/*
 * Ten properties with no behavior. ZongJinE is stored, not summed from ShouFeiGLJEList, and
 * FuKuanZT is an int that defaults to 0.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranMenZhenJFXX_Rep
    {
        public DateTime? JiuZhenSJ { get; set; }
        public List<V_ShouFeiGLJE> ShouFeiGLJEList { get; set; }
        public decimal? ZongJinE { get; set; }
        public int FuKuanZT { get; set; }
        public string ChuFangID { get; set; }
        public string JiuZhenJLID { get; set; }
        public string KeShiDM { get; set; }
        public string KeShiMC { get; set; }
        public string YiShengDM { get; set; }
        public string YiShengMC { get; set; }
    }
}
