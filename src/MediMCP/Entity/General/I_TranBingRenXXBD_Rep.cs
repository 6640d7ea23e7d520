/*
 * Holder of forty-eight properties: two nullable dates, one int and forty-five strings, with no
 * methods or validation.
 */
using System;
using System.Collections.Generic;

namespace MediMCP.Entity.General
{
    public class I_TranBingRenXXBD_Rep
    {
        /// <summary>
        /// ChuShengRQ is DateTime? here and a string in I_JianDangXX, so copying between them needs
        /// a parse or a format string.
        /// </summary>
        public DateTime? ChuShengRQ { get; set; }
        public DateTime? JianDangRQ { get; set; }
        /// <summary>
        /// An int, so an unset ZuoFeiBZ is 0; nothing here limits it to particular values.
        /// </summary>
        public int ZuoFeiBZ { get; set; }
        public string BaoMiJB { get; set; }
        public string BingRenXM { get; set; }
        public string DanWeiDM { get; set; }
        public string DanWeiMC { get; set; }
        public string DianHua { get; set; }
        /// <summary>
        /// Each DM and MC pair, such as FeiYongLBDM and FeiYongLBMC, is two independent strings;
        /// setting one never updates the other, so they can fall out of step.
        /// </summary>
        public string FeiYongLBDM { get; set; }
        public string FeiYongLBMC { get; set; }
        public string FeiYongXZDM { get; set; }
        public string FeiYongXZMC { get; set; }
        public string GuanXiDM { get; set; }
        public string GuanXiMC { get; set; }
        public string GuoJiDM { get; set; }
        public string GuoJiMC { get; set; }
        public string GuoMinShi { get; set; }
        public string HunYinDM { get; set; }
        public string HunYinMC { get; set; }
        public string JiGuanDM { get; set; }
        public string JiGuanMC { get; set; }
        public string JiWangShi { get; set; }
        public string JiaTingDH { get; set; }
        public string JiaTingDZ { get; set; }
        public string JiuZhenKH { get; set; }
        public string LianXiRDH { get; set; }
        public string LianXiRDZ { get; set; }
        public string LianXiRen { get; set; }
        public string MinZuDM { get; set; }
        public string MinZuMC { get; set; }
        public string SheBaoBH { get; set; }
        public string ShengFenDM { get; set; }
        public string ShengFenMC { get; set; }
        public string XingBieDM { get; set; }
        public string XingBieMC { get; set; }
        /// <summary>
        /// YiBaoBRXX is a single string; nothing here parses or structures its contents.
        /// </summary>
        public string YiBaoBRXX { get; set; }
        public string YiBaoKH { get; set; }
        public string ZhengJianHM { get; set; }
        public string ZhengJianLX { get; set; }
        public string ZhiYeDM { get; set; }
        public string ZhiYeMC { get; set; }
        public string DanWeiDH { get; set; }
        public string DanWeiDZ { get; set; }
        public string DanWeiYB { get; set; }
        public string JiaTingYB { get; set; }
        public string LianXiRYB { get; set; }
        public string XueXingDM { get; set; }
        public string XueXingMC { get; set; }
    }
}
