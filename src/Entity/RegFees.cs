/*
 * Sixteen settable properties, none nullable: six decimals, six ints and four strings, so unset
 * numbers read 0 and unset strings read null.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.Entity
{
    public class RegFees
    {
        public decimal ZHENLIAOFEIJE { get; set; }
        public decimal ZHENLIAOFEIYHJE { get; set; }
        public decimal ZHENLIAOFEIZFBL { get; set; }
        public decimal ZHENLIAOJSFJE { get; set; }
        public decimal ZHENLIAOJSFYHJE { get; set; }
        public decimal ZHENLIAOJSFZFBL { get; set; }
        /// <summary>
        /// The DM and GLDM fields are int here but strings in Db_YiYuanDTPBXX, so copying
        /// ZHENLIAOFEIDM across needs parsing, and a code such as "007" becomes 7.
        /// </summary>
        public int ZHENLIAOFEIDM { get; set; }
        public int ZHENLIAOFEIGLDM { get; set; }
        public int ZHENLIAOFEIYHLB { get; set; }
        public int ZHENLIAOJSFDM { get; set; }
        public int ZHENLIAOJSFGLDM { get; set; }
        public int ZHENLIAOJSFYHLB { get; set; }
        public string ZHENLIAOFEIGLMC { get; set; }
        public string ZHENLIAOFEIMC { get; set; }
        public string ZHENLIAOJSFGLMC { get; set; }
        public string ZHENLIAOJSFMC { get; set; }
    }
}
