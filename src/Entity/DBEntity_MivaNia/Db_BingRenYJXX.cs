/*
 * Ten string properties, which the DBEntity_JiaXingSDRYY Db_BingRenYJXX inherits; DANJIA and
 * SHULIANG are text here, unlike the nullable decimals in the DBEntity Db_BingRenYJXX.
 */
using System;
using System.Collections.Generic;

namespace Brivivia.CSPAdapter.Entity.DBEntity_MivaNia
{
    public class Db_BingRenYJXX
    {
        public string DANJIA { get; set; }
        public string TAOCANYLSL { get; set; }
        public string TAOCANYLXH { get; set; }
        public string YANGBENLX { get; set; }
        public string ZHENLIAODM { get; set; }
        public string ZHENLIAOGLDM { get; set; }
        public string HUAYANDBH { get; set; }
        public string HUAYANFL { get; set; }
        public string SHULIANG { get; set; }
        public string ZHIXINGKSDM { get; set; }
    }
}
