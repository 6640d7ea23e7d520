/*
 * Has every property of I_TranMenZhenJFXX_Rep plus YiBaoBXJE, BingRenXM and ShiFouBHHS, but it
 * does not inherit from it, so converting between them means copying each property.
 */
using System;
using System.Collections.Generic;
using MediMCP.Entity.General;

namespace MediMCP.Entity.General.Entity
{
    public class I_TranMenZhenJFXX_Rep_Ex
    {
        public DateTime? JiuZhenSJ { get; set; }
        /// <summary>
        /// List&lt;T&gt; is invariant, so this list cannot be assigned where a
        /// List&lt;V_ShouFeiGLJE&gt; is expected, even though its element type derives from
        /// V_ShouFeiGLJE.
        /// </summary>
        public List<V_ShouFeiGLJE_Ex> ShouFeiGLJEList { get; set; }
        public decimal? YiBaoBXJE { get; set; }
        public decimal? ZongJinE { get; set; }
        public int FuKuanZT { get; set; }
        public string BingRenXM { get; set; }
        public string ChuFangID { get; set; }
        public string KeShiDM { get; set; }
        public string KeShiMC { get; set; }
        public string YiShengDM { get; set; }
        public string YiShengMC { get; set; }
        public string JiuZhenJLID { get; set; }
        public string ShiFouBHHS { get; set; }
    }
}
