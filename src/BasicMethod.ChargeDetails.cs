/*
 * Turns outpatient medical-order and prescription rows read from the HIS database into
 * middle-layer charge objects. The two medical-order converters map each row to an I_MenZhenYJ.
 * When some lab rows still lack a charge id, they call BingRenBindChargeDetails, which gets tube
 * and blood-draw quantities from BindChargeCount and passes them to AddLabItemIntoOspChargeDetails
 * to extend the same list by reference. The group-version converter then rolls the items up into
 * category totals, while the prescription converter builds category totals directly from drug
 * rows. BingRenBindChargeDetails_MivaNia applies the same quantity rules to another row type, and
 * it does not filter out rows that already have a charge id.
 */
using MediMCP.Entity.General;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.Entity.DBEntity_MivaNia;
using Brivivia.CSPAdapter.ORM;
using Db_BingRenMZCFXX = Brivivia.CSPAdapter.ORM.Db_BingRenMZCFXX;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivivia.CSPAdapter.BizMenZhen
{
    public partial class BasicMethod
    {
        /// <summary>
        /// 集团版HIS转换为His中间层
        /// </summary>
        /// <param name="bingRenYjxx"></param>
        /// <param name="dbList_Yj"></param>
        /// <returns></returns>
        public static List<V_ShouFeiGLJE> DbToIYU_Details_Medicals(List<V_ShouFeiGLJE> bingRenYjxx, IList<Db_BingRenMZYJXX> dbList_Yj)
        {
            // Each source row becomes one item. Missing ids become empty strings, and YiJiMXID and
            // ShouFeiMXID join the id with the item or category code. int.Parse on DANJULXDM
            // throws if the code is null or not numeric, which fails the whole conversion.
            // Lab-category rows use the order id as the request id; other rows use the imaging
            // request id, or an empty string.
            List<I_MenZhenYJ> menZhenYjxx = dbList_Yj.Select(s => new I_MenZhenYJ
            {
                JiuZhenKH = s.JIUZHENKH,
                JiuZhenJLID = s.JIUZHENXH,
                YiJiID = s.YIJISB == null ? "" : s.YIJISB,
                YiJiMXID = s.YIJISB + s.ZHENLIAODM,
                GuaHaoID = s.GUAHAOID,
                ShouFeiID = s.SHOUFEIID == null ? "" : s.SHOUFEIID.ToString(),
                ShouFeiMXID = s.SHOUFEIID + s.ZHENLIAOGLDM,
                KaiDanKSDM = s.KAIDANKSDM,
                KaiDanKSMC = s.KAIDANKSMC,
                KaiDanYSDM = s.KAIDANYSDM,
                KaiDanYSMC = s.KAIDANYSMC,
                KaiDanRQ = s.KAIDANRQ,
                ZhiXingKSDM = s.ZHIXINGKSDM,
                ZhiXingKSMC = s.ZHIXINGKSMC,
                ZhiXingYSDM = s.ZHIXINGYSDM,
                ZhiXingYSMC = s.ZHIXINGYSMC,
                ZhiXingRQ = s.ZHIXINGRQ,
                ZhenLiaoGLDM = s.ZHENLIAOGLDM,
                ZhenLiaoGLMC = s.ZHENLIAOGLMC,
                ZhenLiaoDM = s.ZHENLIAODM,
                ZhenLiaoMC = s.ZHENLIAOMC,
                TaoCanYLXH = s.TAOCANYLXH ?? string.Empty,
                TaoCanYLMC = s.TAOCANYLMC,
                TaoCanYLBM = s.TAOCANYLBM,
                TaoCanYLSL = s.TAOCANYLSL,
                QiangZhiZFBZ = s.QIANGZHIZFBZ.ToString(),
                ZiFuBL = s.ZIFUBL,
                DanJia = s.DANJIA,
                ShuLiang = s.SHULIANG,
                ZhenLiaoDW = s.ZHENLIAODW,
                JinE = s.JINE,
                ZiLiJE = s.ZILIJE,
                ZiFeiJE = s.ZIFEIJE,
                ZiFuJE = s.ZIFUJE,
                LinChuangZD = s.LINCHUANGZD,
                DanJuLXDM = int.Parse(s.DANJULXDM),
                DanJuLXMC = s.DANJULXMC,
                ZiDongZJ = 0,
                ShenQingDID = s.ZHENLIAOGLDM == ToolMethod.ConfigValue("LabClass") ? s.YIJISB.ToString() : s.YINGXIANGSQDID ?? string.Empty,
            }).ToList();

            // An instance is needed because LabClass and the tube binding are instance members.
            // The check looks for lab items that have no charge id yet.
            var bm = new BasicMethod();
            if (menZhenYjxx.Where(w => w.ZhenLiaoGLDM == bm.LabClass && string.IsNullOrEmpty(w.ShouFeiID)).Count() > 0)
            {
                // The list is passed by ref, so any lab items added here are in menZhenYjxx before
                // the grouping below.
                bm.BingRenBindChargeDetails(ref menZhenYjxx, dbList_Yj);
            }

            // When there are no items, the caller's list is returned as it was passed in.
            if(menZhenYjxx!=null && menZhenYjxx.Count>0)
            {
                // Items are grouped by category code and name together. For example, two rows of
                // one category priced 20 and 15 give one entry with JinE 35 and two detail lines.
                // Items added by the tube binding are grouped along with the rest.
                bingRenYjxx = menZhenYjxx.GroupBy(g => new { g.ZhenLiaoGLDM, g.ZhenLiaoGLMC }).Select(s => new V_ShouFeiGLJE
                {
                    GuiLeiDM = s.Key.ZhenLiaoGLDM,
                    GuiLeiMC = s.Key.ZhenLiaoGLMC,
                    JinE = s.Sum(x => x.JinE),
                    MingXiJEs = s.Select(i => new V_ShouFeiMXJE { XiangMuDM = i.ZhenLiaoDM, XiangMuMC = i.ZhenLiaoMC, ShuLiang = i.ShuLiang, DanWei = i.ZhenLiaoDW, DanJia = i.DanJia, JinE = i.JinE }).ToList()
                }).ToList();
            }

            return bingRenYjxx;
        }


        /// <summary>
        /// 标准版HIS（）转换为His中间层
        /// </summary>
        /// <param name="bingRenYjxx"></param>
        /// <param name="dbList_Yj"></param>
        /// <returns></returns>
        public static List<I_MenZhenYJ> DbToI_Details_Medicals(List<I_MenZhenYJ> bingRenYjxx, IList<Db_BingRenMZYJXX> dbList_Yj)
        {
            // Rows with a missing or "-1" visit id borrow the first real visit id, so all items
            // share one visit. If no row has a real id, they get an empty id. The incoming list is
            // replaced, not extended.
            var yj = dbList_Yj.FirstOrDefault(w => w.JIUZHENXH != null && w.JIUZHENXH != "-1");
            bingRenYjxx = dbList_Yj.Select(s => new I_MenZhenYJ
            {
                JiuZhenKH = s.JIUZHENKH,
                JiuZhenJLID = (s.JIUZHENXH == null || s.JIUZHENXH == "-1") ? (yj == null ? string.Empty : yj.JIUZHENXH) : s.JIUZHENXH,
                YiJiID = s.YIJISB == null ? "" : s.YIJISB.ToString(),//一次医技单id
                YiJiMXID = s.YIJISB + s.ZHENLIAODM,//一次医技单检验子目编码 + 一次医技单检验子目名称
                GuaHaoID = s.GUAHAOID,//病人挂号id
                ShouFeiID = s.SHOUFEIID == null ? "" : s.SHOUFEIID.ToString(), //收费单id
                ShouFeiMXID = s.SHOUFEIID + s.ZHENLIAOGLDM,//收费单检验子目编码 + 收费单检验子目名称
                KaiDanKSDM = s.KAIDANKSDM,//开单科室
                KaiDanKSMC = s.KAIDANKSMC,
                KaiDanYSDM = s.KAIDANYSDM,//开单医生
                KaiDanYSMC = s.KAIDANYSMC,
                KaiDanRQ = s.KAIDANRQ,//开单日期
                ZhiXingKSDM = s.ZHIXINGKSDM,//执行科室
                ZhiXingKSMC = s.ZHIXINGKSMC,
                ZhiXingYSDM = s.ZHIXINGYSDM,//执行医生
                ZhiXingYSMC = s.ZHIXINGYSMC,
                ZhiXingRQ = s.ZHIXINGRQ,//执行日期
                ZhenLiaoGLDM = s.ZHENLIAOGLDM,//检验分类
                ZhenLiaoGLMC = s.ZHENLIAOGLMC,
                ZhenLiaoDM = s.ZHENLIAODM,//检验项子项编码
                ZhenLiaoMC = s.ZHENLIAOMC,
                TaoCanYLXH = s.TAOCANYLXH ?? string.Empty,
                TaoCanYLMC = s.TAOCANYLMC,
                TaoCanYLBM = s.TAOCANYLBM,
                TaoCanYLSL = s.TAOCANYLSL,
                QiangZhiZFBZ = s.QIANGZHIZFBZ.ToString(),
                ZiFuBL = s.ZIFUBL,//自负比列
                DanJia = s.DANJIA,
                ShuLiang = s.SHULIANG,
                ZhenLiaoDW = s.ZHENLIAODW,
                JinE = s.JINE,
                ZiLiJE = s.ZILIJE,//自理金额
                ZiFeiJE = s.ZIFEIJE,//自费金额
                ZiFuJE = s.ZIFUJE,//自付金额
                LinChuangZD = s.LINCHUANGZD,//检验临床诊断
                DanJuLXDM = int.Parse(s.DANJULXDM),//单据类型代码
                DanJuLXMC = s.DANJULXMC,
                ZiDongZJ = 0,
                ShenQingDID = s.ZHENLIAOGLDM == ToolMethod.ConfigValue("LabClass") ? s.YIJISB.ToString() : s.YINGXIANGSQDID ?? string.Empty,//检查申请单id
            }).ToList();


            // This is the same tube binding as the group-version path. It runs only while some lab
            // item is still uncharged.
            var bm = new BasicMethod();
            if (bingRenYjxx.Where(w => w.ZhenLiaoGLDM == bm.LabClass && string.IsNullOrEmpty(w.ShouFeiID)).Count() > 0)
            {
                bm.BingRenBindChargeDetails(ref bingRenYjxx, dbList_Yj);
            }
            return bingRenYjxx;
        }

        /// <summary>
        /// 绑定检验医技子表金额（非家医）
        /// </summary>
        /// <param name="ospChargeDetails"></param>
        /// <param name="hisChargeDetails"></param>
        public void BingRenBindChargeDetails(ref List<I_MenZhenYJ> ospChargeDetails, IList<Db_BingRenMZYJXX> hisChargeDetails)
        {
            // BindChargeCount returns null when it finds no uncharged lab quantity, and the list
            // is then left unchanged.
            List<Medical> medicals = BindChargeCount(hisChargeDetails.ToList());
            if (medicals != null)
                AddLabItemIntoOspChargeDetails(ref ospChargeDetails, medicals);
        }

        /// <summary>
        /// 绑定检验医技子表金额（家医）
        /// </summary>
        /// <param name="ospChargeDetails"></param>
        /// <param name="hisChargeDetails"></param>
        public virtual void BingRenBindChargeDetails_MivaNia(ref List<I_MenZhenYJ> ospChargeDetails, IEnumerable<Db_BingRenYJXX> hisChargeDetails)
        {
            // Keeps lab rows with a real item code and a nonzero price whose sample type occurs in
            // the listed string. It groups them by executing department, lab category, lab sheet
            // and sample type. For each row, the package quantity is used when a package id is
            // set, and the ordinary quantity otherwise. Each group yields its total and its
            // largest single quantity.
            var chargeCount = hisChargeDetails.Where(w => w.ZHENLIAOGLDM == LabClass && w.ZHENLIAODM != "0" && w.DANJIA != "0" && !string.IsNullOrEmpty(w.YANGBENLX) && "O,d,k,Q,C,c,f,*,".Contains(w.YANGBENLX)) //诊疗共用为检验的
                .GroupBy(g => new { g.ZHIXINGKSDM, g.HUAYANFL, g.HUAYANDBH, g.YANGBENLX })
                .Select(s => new
                {
                    sum = s.Sum(w => w.TAOCANYLXH != "0" && w.TAOCANYLXH != null && w.TAOCANYLSL != null ? Convert.ToInt32(w.TAOCANYLSL) : Convert.ToInt32(w.SHULIANG)),
                    bloodSum = s.Max(w => w.TAOCANYLXH != "0" && w.TAOCANYLXH != null && w.TAOCANYLSL != null ? Convert.ToInt32(w.TAOCANYLSL) : Convert.ToInt32(w.SHULIANG))
                });

            // The query is deferred, so Count() and the loop below each evaluate it over the
            // source rows.
            if (chargeCount != null && chargeCount.Count() > 0)
            {
                int sum = 0, bloodSum = 0;
                // Tubes add up across all groups, while the venous count is the largest single
                // quantity seen. For example, groups (total 3, max 2) and (total 1, max 1) give
                // sum 4 and bloodSum 2.
                foreach (var sampleGroup in chargeCount)
                {
                    sum += int.Parse(sampleGroup.sum.ToString());
                    if (bloodSum < sampleGroup.bloodSum)
                        bloodSum = int.Parse(sampleGroup.bloodSum.ToString());
                }
                // The venous count is capped at the tube total, and it is raised to one when tubes
                // are counted but no draw was.
                if (sum < bloodSum)
                    bloodSum = sum;
                if (sum > 0 && bloodSum == 0)
                    bloodSum = 1;

                if (sum > 0)
                {
                    // Three items are appended: the codes held in VacuumNum and VacuumBlood with
                    // quantity sum, and VenousBlood with bloodSum. Int64.Parse throws if any of
                    // these codes is not numeric.
                    List<Medical> medicals = new List<Medical>() { new Medical() { MedicalNum = Int64.Parse(VacuumNum), MedicalAmount = sum },
                    new Medical() { MedicalNum = Int64.Parse(VenousBlood), MedicalAmount = bloodSum } ,
                    new Medical() { MedicalNum = Int64.Parse(VacuumBlood), MedicalAmount = sum }};
                    AddLabItemIntoOspChargeDetails(ref ospChargeDetails, medicals);
                }
            }
        }

        /// <summary>
        /// 处理检验医技子表代替剂量
        /// </summary>
        /// <param name="hisChargeDetails"></param>
        /// <returns></returns>
        public virtual List<Medical> BindChargeCount(List<Db_BingRenMZYJXX> hisChargeDetails)
        {
            // Same rules as the MivaNia variant, but only rows with no charge id count, so items
            // already charged add no further tubes.
            var chargeCount = hisChargeDetails.Where(w =>
                 w.ZHENLIAOGLDM == LabClass &&
                 w.SHOUFEIID == null &&
                 w.ZHENLIAODM != "0" &&
                 w.DANJIA != 0 &&
                 !string.IsNullOrEmpty(w.YANGBENLX) &&
                 "O,d,k,Q,C,c,f,*,".Contains(w.YANGBENLX)//常规(包含血清)，尿常规，酶联免疫，化学检验，生化, 生理类型（心电）
                 )
                 .GroupBy(g => new { g.ZHIXINGKSDM, g.HUAYANFL, g.HUAYANDBH, g.YANGBENLX })//0科室，1检验分类，2化验参照单id，3样本类型（血清，麻醉）
                 .Select(s => new
                 {
                     sum = s.Sum(w => (w.TAOCANYLXH != "0" && w.TAOCANYLXH != null && w.TAOCANYLSL != null) ? (decimal?)Convert.ToInt32(w.TAOCANYLSL) : w.SHULIANG),
                     bloodSum = s.Max(w => (w.TAOCANYLXH != "0" && w.TAOCANYLXH != null && w.TAOCANYLSL != null) ? (decimal?)Convert.ToInt32(w.TAOCANYLSL) : w.SHULIANG)
                 });

            // Sum skips null quantities and gives 0 for an all-null group. Max gives null in that
            // case, and a comparison with null is false, so such a group leaves bloodSum
            // unchanged.
            if (chargeCount != null && chargeCount.Count() > 0)
            {
                int sum = 0, bloodSum = 0;
                foreach (var sampleGroup in chargeCount)
                {
                    // The decimal totals are converted as numbers, so a stored scale such as 2.00
                    // still counts as 2.
                    sum += Convert.ToInt32(sampleGroup.sum);
                    if (bloodSum < sampleGroup.bloodSum)
                        bloodSum = Convert.ToInt32(sampleGroup.bloodSum);
                }
                if (sum < bloodSum)
                    bloodSum = sum;
                if (sum > 0 && bloodSum == 0)
                    bloodSum = 1;

                // A total of zero or less yields no items.
                if (sum > 0)
                {
                    return new List<Medical>() { new Medical() { MedicalNum = Int64.Parse(VacuumNum), MedicalAmount = sum },
                    new Medical() { MedicalNum = Int64.Parse(VenousBlood), MedicalAmount = bloodSum } ,
                    new Medical() { MedicalNum = Int64.Parse(VacuumBlood), MedicalAmount = sum }};
                }
            }
            // Null means no countable lab quantity, and callers then add nothing.
            return null;
        }


        /// <summary>
        /// 集团版转换为中间层数据对象
        /// </summary>
        /// <param name="bingRenCfxx"></param>
        /// <param name="dbListCf"></param>
        /// <returns></returns>
        public static List<V_ShouFeiGLJE> DbToIYU_Details_Drugs(List<V_ShouFeiGLJE> bingRenCfxx, IList<Db_BingRenMZCFXX> dbListCf)
        {
            // The passed list is discarded, and categories are built fresh in the order they are
            // first seen.
            bingRenCfxx = new List<V_ShouFeiGLJE>();
            V_ShouFeiGLJE cfxx = null;
            V_ShouFeiMXJE cfmxxx = null;
            V_ShouFeiGLJE gl;
            // Every row is built as a one-detail category. That category is kept only when no
            // earlier row had the same code and name.
            foreach (var item in dbListCf)
            {
                cfxx = new V_ShouFeiGLJE();
                cfxx.GuiLeiDM = item.YAOPINGLDM;
                cfxx.GuiLeiMC = item.YAOPINGLMC;
                cfxx.MingXiJEs = new List<V_ShouFeiMXJE>();
                cfmxxx = new V_ShouFeiMXJE();

                cfmxxx.XiangMUGLDM = item.YAOPINGLDM;
                cfmxxx.XiangMuDM = item.YAOPINDM;
                cfmxxx.XiangMuMC = item.YAOPINMC;
                cfmxxx.DanWei = item.YAOPINDW;
                cfmxxx.ShuLiang = item.SHULIANG;
                cfmxxx.JinE = item.JINE;
                cfmxxx.DanJia = item.DANJIA;
                // A row without a charge id is marked not dispensed; any other row is marked
                // dispensed.
                cfmxxx.FaYaoBZ = item.SHOUFEIID == null ? EnumFaYaoZT.WeiFaYao.ToString() : EnumFaYaoZT.YiFaYao.ToString();
                cfmxxx.YongLiangDW = item.YONGLIANGDW;
                cfmxxx.GeiYaoFS = item.GEIYAOFS;

                cfxx.MingXiJEs.Add(cfmxxx);
                // Categories are matched on both code and name. A match adds this drug and its
                // amount to the existing category.
                gl=bingRenCfxx.Find(g => g.GuiLeiDM == item.YAOPINGLDM && g.GuiLeiMC == item.YAOPINGLMC);
                if (gl != null)
                {
                    gl.MingXiJEs.Add(cfmxxx);
                    gl.JinE += item.JINE;
                }
                else
                {
                    // A new category starts with this row's amount. For example, rows A 10, B 5
                    // and A 3 give A with JinE 13 and two details, and B with 5.
                    cfxx.JinE = item.JINE;
                    bingRenCfxx.Add(cfxx);
                }
            }
            return bingRenCfxx;
        }
    }
}
