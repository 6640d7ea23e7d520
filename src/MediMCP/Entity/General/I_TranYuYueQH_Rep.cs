/*
 * Property bag holding an I_MenZhenYJ list and four strings; the list starts null, not empty,
 * until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranYuYueQH_Rep
    {
        public List<I_MenZhenYJ> MenZhenYJList { get; set; }
        public string GuaHaoID { get; set; }
        public string GuaHaoXH { get; set; }
        public string HouZhenDD { get; set; }
        public string HouZhenSJ { get; set; }
    }
}
