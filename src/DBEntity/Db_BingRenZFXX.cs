/*
 * Holds 32 settable properties: SHOUFEIRQ as nullable DateTime, thirteen nullable decimals from
 * BENNIANZHYE to ZILIJE, three plain ints and fifteen strings.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.BizMenZhen.DBEntity
{
    public class Db_BingRenZFXX
    {
        public DateTime? SHOUFEIRQ { get; set; }
        public decimal? BENNIANZHYE { get; set; }
        public decimal? BENNIANZHZF { get; set; }
        public decimal? FEIYONGZE { get; set; }
        public decimal? JIANMIANZE { get; set; }
        public decimal? LINIANZHYE { get; set; }
        public decimal? LINIANZHZF { get; set; }
        public decimal? SHOUFEIJE { get; set; }
        public decimal? SHOUFEIXMHJ { get; set; }
        public decimal? TONGCHOUJE { get; set; }
        public decimal? XIANJINZF { get; set; }
        public decimal? YIBAOBXJE { get; set; }
        public decimal? ZIFEIJE { get; set; }
        public decimal? ZILIJE { get; set; }
        /// <summary>
        /// JIAOYILX, TUIFEIBZ and ZUOFEIGH are plain int, so an object whose fields were never set
        /// reads 0, which looks the same as a stored 0.
        /// </summary>
        public int JIAOYILX { get; set; }
        public int TUIFEIBZ { get; set; }
        public int ZUOFEIGH { get; set; }
        public string BINGRENLBDM { get; set; }
        public string BINGRENLBMC { get; set; }
        public string BINGRENXM { get; set; }
        public string BINGRENXZDM { get; set; }
        public string BINGRENXZMC { get; set; }
        public string JIUZHENKH { get; set; }
        public string SHOUFEIFSDM { get; set; }
        public string SHOUFEIFSMC { get; set; }
        public string SHOUFEIID { get; set; }
        public string SHOUFEIXMMC { get; set; }
        public string YUANSHOUFEIID { get; set; }
        public string YUANSHOUFEIMXID { get; set; }
        /// <summary>
        /// JiuZhenJLID is the only mixed-case name here; the other properties are upper-case.
        /// </summary>
        public string JiuZhenJLID { get; set; }
        public string QUYAOCK { get; set; }
        public string SHOUFEIXMDM { get; set; }
    }
}
