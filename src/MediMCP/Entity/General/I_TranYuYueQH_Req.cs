/*
 * Request property bag with a nullable date, a nested I_MenZhenJYLS object and six strings.
 * JiuZhenRQ is DateTime?, so an absent date stays null rather than DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYuYueQH_Req
    {
        public DateTime? JiuZhenRQ { get; set; }
        public I_MenZhenJYLS MenZhenJYLS { get; set; }
        public string BingRenXM { get; set; }
        public string DingDanHao { get; set; }
        public string QuHaoMM { get; set; }
        public string GuaHaoBC { get; set; }
        public string GuaHaoLB { get; set; }
        public string JiuZhenKH { get; set; }
    }
}
