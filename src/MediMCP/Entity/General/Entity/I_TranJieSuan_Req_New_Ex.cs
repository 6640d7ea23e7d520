/*
 * Request holder of eight properties that nests an I_MenZhenJYLS beside its own fields; no logic
 * copies values between them.
 */
using System;
using System.Collections.Generic;
using MediMCP.Entity.General;

namespace MediMCP.Entity.General.Entity
{
    public class I_TranJieSuan_Req_New_Ex
    {
        /// <summary>
        /// Null until assigned; its JinE is separate from the outer JinE, so setting one leaves the
        /// other unchanged.
        /// </summary>
        public I_MenZhenJYLS MenZhenJYLS { get; set; }
        public decimal? JinE { get; set; }
        public string BingRenXM { get; set; }
        public string ChuFangID { get; set; }
        public string DingDanHao { get; set; }
        public string FeiYongLBDM { get; set; }
        public string JiuZhenJLID { get; set; }
        public string JiuZhenKH { get; set; }
    }
}
