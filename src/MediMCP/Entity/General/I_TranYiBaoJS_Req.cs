/*
 * Eleven properties, three of them nested objects (I_GuaHaoXX, I_JiaoYiLS, I_YeWuNR) that stay
 * null until set.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYiBaoJS_Req
    {
        public I_GuaHaoXX GuaHaoXX { get; set; }
        public I_JiaoYiLS JiaoYiLS { get; set; }
        public I_YeWuNR YeWuNR { get; set; }
        public decimal? ZongJinE { get; set; }
        public int ChangJing { get; set; }
        public string DingDanHao { get; set; }
        public string JiuZhenJLID { get; set; }
        public string JiuZhenXLH { get; set; }
        public string ShangHuDDH { get; set; }
        public string JiuZhenKH { get; set; }
        /// <summary>
        /// LaiYuan is a string here but an int in I_MenZhenJYLS and I_TranYuYueGH_Req, so moving it
        /// between them needs a conversion.
        /// </summary>
        public string LaiYuan { get; set; }
    }
}
