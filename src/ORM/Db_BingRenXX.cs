/*
 * Flat property bag with no logic: one nullable date, one nullable decimal and forty strings, each
 * null until assigned. Only JIANDANGRQ and BINGRENYHLBDM are typed; every other value, including
 * date-like ones, is kept as text.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.ORM
{
    public class Db_BingRenXX
    {
        public DateTime? JIANDANGRQ { get; set; }
        /// <summary>
        /// A nullable decimal, not an int or string, so comparing it with integer or text codes
        /// needs a conversion.
        /// </summary>
        public decimal? BINGRENYHLBDM { get; set; }
        public string BAOMIJB { get; set; }
        public string BINGRENID { get; set; }
        public string DANWEIBH { get; set; }
        public string FEIYONGLBMC { get; set; }
        public string FEIYONGXZMC { get; set; }
        public string GONGZUODW { get; set; }
        public string GUANXI { get; set; }
        public string GUANXIMC { get; set; }
        public string GUOJI { get; set; }
        public string GUOJIDM { get; set; }
        public string GUOMINSHI { get; set; }
        public string HUNYIN { get; set; }
        public string HUNYINDM { get; set; }
        public string JIATINGDH { get; set; }
        public string JIATINGDZ { get; set; }
        public string JIGUANMC { get; set; }
        public string JIUZHENKH { get; set; }
        public string JIWANGSHI { get; set; }
        public string LIANXIRDH { get; set; }
        public string LIANXIRDZ { get; set; }
        public string LIANXIREN { get; set; }
        public string MINZU { get; set; }
        public string MINZUDM { get; set; }
        public string SHEBAOBH { get; set; }
        public string SHENGFEN { get; set; }
        public string SHENGFENDM { get; set; }
        public string XINGBIE { get; set; }
        public string XINGBIEDM { get; set; }
        public string XINGMING { get; set; }
        public string YIBAOBRXX { get; set; }
        public string YIBAOKH { get; set; }
        public string ZHENGJIANHM { get; set; }
        public string ZHENGJIANLX { get; set; }
        public string ZHIYE { get; set; }
        public string ZHIYEDM { get; set; }
        public string ZUOFEIBZ { get; set; }
        /// <summary>
        /// CHUSHENRQ is a string while JIANDANGRQ is DateTime?, so any date comparison on it needs
        /// parsing with a known format first.
        /// </summary>
        public string CHUSHENRQ { get; set; }
        public string FEIYONGLB { get; set; }
        public string FEIYONGXZ { get; set; }
        public string JIGUANDM { get; set; }
    }
}
