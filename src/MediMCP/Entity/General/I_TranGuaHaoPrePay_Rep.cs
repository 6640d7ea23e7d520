/*
 * Pairs a list of I_MenZhenYJ with ZongJinE; the total is not computed from the list.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranGuaHaoPrePay_Rep
    {
        public List<I_MenZhenYJ> MenZhenYJList { get; set; }
        public decimal? ZongJinE { get; set; }
    }
}
