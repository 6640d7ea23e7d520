/*
 * Fourteen properties with no logic.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYuYueJL_Resp
    {
        /// <summary>
        /// ZhenLiaoFei is a non-nullable decimal and ZhuangTai is an int, so both read 0 when
        /// unset.
        /// </summary>
        public decimal ZhenLiaoFei { get; set; }
        public int ZhuangTai { get; set; }
        public string GuaHaoID { get; set; }
        public string GuaHaoXH { get; set; }
        public string JiuZhenDD { get; set; }
        public string JiuZhenJLID { get; set; }
        public string JiuZhenKH { get; set; }
        public string JiuZhenKLX { get; set; }
        /// <summary>
        /// JiuZhenSJ is a string here but DateTime in I_MenZhenJZJL_Reps and DateTime? in
        /// I_TranMenZhenJFXX_Rep, so comparing them needs a parse.
        /// </summary>
        public string JiuZhenSJ { get; set; }
        public string KeShiDM { get; set; }
        public string KeShiMC { get; set; }
        public string QuHaoMM { get; set; }
        public string YiShengDM { get; set; }
        public string YiShengXM { get; set; }
    }
}
