/*
 * Mapped to V_YIYUANGHYHLBXX_MCP with YOUHUILBDM and GUAHAOLBDM together as the key.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class Db_YiYuanGHYHLBXX
    {
        public decimal GUAHAOFEIZFBL { get; set; }
        public decimal ZHENLIAOFZFBL { get; set; }
        public decimal? GUAHAOLBDM { get; set; }
        public int YOUHUILBDM { get; set; }
    }
}
