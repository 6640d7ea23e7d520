/*
 * Builds outpatient billing responses from HIS prescription rows that caller-supplied SQL returns
 * on the "ZJHIS" connection. Every overload folds rows the same way. Each row finds or creates a
 * response record, then finds or creates a charge category under it keyed by YAOPINGLDM, appends a
 * detail line with the row's amount, and recomputes the category total and the record's ZongJinE
 * from scratch. The overloads differ in grouping key, since the single-argument one groups by
 * visit number JIUZHENXH and the others by prescription id CHUFANGID. They also differ in
 * rounding, in payment status and in optional row filtering. Calls share no state: each builds its
 * own accessor and result list.
 */
using Brivivia.CSPAdapter.ORM;
using MediMCP.Entity.General;
using MediMCP.Entity.General.Entity;
using SWSoft.Framework;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Brivivia.CSPAdapter.BizMenZhen
{
    public partial class BasicMethod
    {
        /// <summary>
        /// 通过动态SQL获取需要从HIS取的数据，并打乱
        /// </summary>
        /// <param name="dynamicSql"></param>
        /// <returns></returns>
        public static List<I_TranMenZhenJFXX_Rep_Ex> PackMenZhenCfxx(string dynamicSql)
        {
            // Each call creates its own accessor on the "ZJHIS" connection name, and dynamicSql is
            // run as given, without parameters.
            var dbAccessor = new DBAccessor("ZJHIS");
            var tranMenZhenJFXX_Reps = new List<I_TranMenZhenJFXX_Rep_Ex>();
            // The result is used as a table with Columns and Rows, so the filter pass below can
            // read raw columns before the rows are mapped to entities.
            var result = dbAccessor.ExecuteStoreQuery(dynamicSql);

            // needCheckPscb switches on filtering for the whole result: once any row qualifies,
            // only rows whose CHUFANGID is in checkChuFangIds are kept later. If it stays false,
            // every row is kept. The same id may be added more than once, which does not affect
            // the Contains check.
            bool needCheckPscb = false;
            List<string> checkChuFangIds = new List<string>();
            // The pass runs only when the result has a PISHIBZ column and PiShiYPCKJF is true.
            // Otherwise the list stays empty, needCheckPscb stays false and nothing is filtered.
            if (result.Columns.Contains("PISHIBZ") && PiShiYPCKJF)
            {
                foreach (System.Data.DataRow item in result.Rows)
                {
                    // A row with PISHIBZ "1" both turns filtering on and keeps its own
                    // prescription. Convert.ToString turns DBNull into an empty string, so null
                    // flags fall to the else branch.
                    if (Convert.ToString(item["PISHIBZ"]) == "1")
                    {
                        needCheckPscb = true;
                        checkChuFangIds.Add(Convert.ToString(item["CHUFANGID"]));
                    }
                    else
                    {
                        var yxjg = Convert.ToString(item["YXJG"]);
                        // Any YXJG starting with "1_" turns filtering on, but only "1_1" keeps the
                        // row's prescription. For example a "1_0" row enables filtering and is
                        // then dropped, unless another rule adds the same CHUFANGID.
                        if (yxjg.StartsWith("1_"))
                        {
                            needCheckPscb = true;
                        }
                        if (yxjg == "1_1")
                        {
                            checkChuFangIds.Add(Convert.ToString(item["CHUFANGID"]));
                        }
                        // GEIYAOFSDM "1" keeps the prescription but does not by itself turn
                        // filtering on, so if no other row enables it this entry changes nothing.
                        if (Convert.ToString(item["GEIYAOFSDM"]) == "1")
                        {
                            checkChuFangIds.Add(Convert.ToString(item["CHUFANGID"]));
                        }
                    }
                }
            }

            LogUtils.Info("处方数据库取数成功:" + result.Rows.Count);

            // Maps the same rows to Db_BingRenMZCFXX_Ex; the filter pass above only read the table
            // and did not remove rows from it.
            var cfxxList = ModelConvertHelper<Db_BingRenMZCFXX_Ex>.DataTableToModel(result);
            if (cfxxList.Count > 0)
            {
                foreach (var item in cfxxList)
                {
                    if (needCheckPscb)
                    {
                        if (!checkChuFangIds.Contains(item.CHUFANGID))
                        {
                            continue;
                        }
                    }
                    // Records are keyed by visit number, so several prescriptions of one visit
                    // share one record. Its ChuFangID, department, doctor, date and patient name
                    // come from the first kept row of that visit, and FuKuanZT is always 0 here.
                    if (tranMenZhenJFXX_Reps.Where(e => e.JiuZhenJLID == item.JIUZHENXH).ToList().Count == 0)
                    {
                        var cfxxModel = new I_TranMenZhenJFXX_Rep_Ex()
                        {
                            ChuFangID = item.CHUFANGID,
                            JiuZhenJLID = item.JIUZHENXH.ToString(),
                            FuKuanZT = 0,
                            KeShiDM = item.KAIDANKSDM,
                            KeShiMC = item.KAIDANKSMC,
                            YiShengDM = item.KAIDANYSDM,
                            YiShengMC = item.KAIDANYSMC,
                            JiuZhenSJ = item.KAIDANRQ,
                            BingRenXM = item.BINGRENXM
                        };
                        tranMenZhenJFXX_Reps.Add(cfxxModel);
                    }
                    // Linear scan over all records; only the record created for this visit
                    // matches, so the row's data lands in that one record.
                    foreach (var cfxx in tranMenZhenJFXX_Reps)
                    {
                        if (cfxx.JiuZhenJLID == item.JIUZHENXH)
                        {
                            if (cfxx.ShouFeiGLJEList == null)
                            {
                                cfxx.ShouFeiGLJEList = new List<V_ShouFeiGLJE_Ex>();
                            }
                            /// 在收费关联集合里是否存在
                            if (cfxx.ShouFeiGLJEList.Count == 0 || !cfxx.ShouFeiGLJEList.Where(w => w.GuiLeiDM == item.YAOPINGLDM).Any())
                            {
                                // A new category is seeded with the current row's CHUFANGID, so
                                // the append check below finds it already present.
                                cfxx.ShouFeiGLJEList.Add(new V_ShouFeiGLJE_Ex()
                                {
                                    GuiLeiDM = item.YAOPINGLDM,
                                    GuiLeiMC = item.YAOPINGLMC,
                                    ChuFangID = item.CHUFANGID
                                });
                            }
                            var shouFeiGlje = cfxx.ShouFeiGLJEList.Where(w => w.GuiLeiDM == item.YAOPINGLDM).FirstOrDefault();
                            // Collects each distinct prescription feeding the category as a
                            // comma-separated list. For example, rows (CF1, category A), (CF2, A)
                            // and (CF2, B) for one visit give A "CF1,CF2" and B "CF2". Matching is
                            // on whole split tokens, so "CF1" is not taken as present in "CF12".
                            if (!shouFeiGlje.ChuFangID.Split(',').Contains(item.CHUFANGID))
                            {
                                shouFeiGlje.ChuFangID = shouFeiGlje.ChuFangID + "," + item.CHUFANGID;
                            }
                            foreach (var shouFeiGLJE in cfxx.ShouFeiGLJEList)
                            {
                                if (shouFeiGLJE.GuiLeiDM == item.YAOPINGLDM)
                                {
                                    if (shouFeiGLJE.MingXiJEs == null)
                                        shouFeiGLJE.MingXiJEs = new List<V_ShouFeiMXJE>();

                                    // Each amount is rounded to two decimals with halves away from
                                    // zero before it is stored, so 2.345 becomes 2.35. Totals are
                                    // therefore sums of rounded lines: two lines of 1.005 give
                                    // 2.02, not the 2.01 that rounding their sum would give.
                                    var mingXiJes = new V_ShouFeiMXJE_Ex()
                                    {
                                        JinE = Math.Round(item.JINE, 2, MidpointRounding.AwayFromZero),
                                        DanWei = item.BAOZHUANGDW,
                                        XiangMuMC = item.YAOPINMC,
                                        ShuLiang = item.SHULIANG,
                                        ChuFangID = item.CHUFANGID,
                                    };
                                    shouFeiGLJE.MingXiJEs.Add(mingXiJes);

                                    // The category total is recomputed from all its lines after
                                    // each append rather than incremented, so it always equals the
                                    // sum of the current list.
                                    shouFeiGLJE.JinE = shouFeiGLJE.MingXiJEs.Sum(e => e.JinE);
                                }
                            }

                            // ZongJinE is likewise recomputed from the category totals on every
                            // row, and the value left after the last row is the record's final
                            // total.
                            cfxx.ZongJinE = cfxx.ShouFeiGLJEList.Sum(e => e.JinE);
                        }
                    }
                }
            }
            // Empty when the query returns no rows or when filtering drops every row.
            return tranMenZhenJFXX_Reps;
        }


        /// <summary>
        /// 通过动态SQL获取需要从HIS取的数据，并打乱
        /// </summary>
        /// <param name="dynamicSql"></param>
        /// <returns></returns>
        public static List<I_TranMenZhenJFXX_Rep> PackMenZhenCfxx(string dynamicSql, List<DbParameter> DbPara)
        {
            var tranMenZhenJFXX_Reps = new List<I_TranMenZhenJFXX_Rep>();
            var dbAccessor = new DBAccessor("ZJHIS");
            // Runs dynamicSql with the caller's parameters, and DbPara must not be null because
            // ToArray is called on it. Rows map straight to Db_BingRenMZCFXX, so no PISHIBZ
            // filtering happens here.
            var result = dbAccessor.ExecuteList<Db_BingRenMZCFXX>(dynamicSql, DbPara.ToArray());
            if (result.Count > 0)
            {
                foreach (var item in result)
                {
                    // Unlike the single-argument overload, records are keyed by prescription id,
                    // so one visit with two prescriptions yields two records.
                    if (tranMenZhenJFXX_Reps == null || tranMenZhenJFXX_Reps.Where(e => e.ChuFangID == item.CHUFANGID).ToList().Count == 0)
                    {
                        var cfxxModel = new I_TranMenZhenJFXX_Rep()
                        {
                            ChuFangID = item.CHUFANGID,
                            JiuZhenJLID = item.JIUZHENXH,
                            FuKuanZT = 0,
                            KeShiDM = item.KAIDANKSDM,
                            KeShiMC = item.KAIDANKSMC,
                            YiShengDM = item.KAIDANYSDM,
                            YiShengMC = item.KAIDANYSMC,
                            JiuZhenSJ = item.KAIDANRQ,
                        };
                        tranMenZhenJFXX_Reps.Add(cfxxModel);
                    }
                    foreach (var cfxx in tranMenZhenJFXX_Reps)
                    {
                        if (cfxx.ChuFangID == item.CHUFANGID)
                        {
                            // A category is created on the first row of a given YAOPINGLDM within
                            // a prescription, and later rows of that category only add detail
                            // lines. No prescription list is kept on the category here.
                            if (cfxx.ShouFeiGLJEList == null || cfxx.ShouFeiGLJEList.Where(e => e.GuiLeiDM == item.YAOPINGLDM).ToList().Count == 0)
                            {
                                if (cfxx.ShouFeiGLJEList == null)
                                    cfxx.ShouFeiGLJEList = new List<V_ShouFeiGLJE>();
                                var shouFeiGLJE = new V_ShouFeiGLJE()
                                {
                                    GuiLeiDM = item.YAOPINGLDM,
                                    GuiLeiMC = item.YAOPINGLMC,
                                };
                                cfxx.ShouFeiGLJEList.Add(shouFeiGLJE);
                            }
                            foreach (var shouFeiGLJE in cfxx.ShouFeiGLJEList)
                            {
                                if (shouFeiGLJE.GuiLeiDM == item.YAOPINGLDM)
                                {
                                    if (shouFeiGLJE.MingXiJEs == null)
                                        shouFeiGLJE.MingXiJEs = new List<V_ShouFeiMXJE>();

                                    // The amount is taken as returned, without rounding, so totals
                                    // can carry more than two decimals.
                                    var mingXiJes = new V_ShouFeiMXJE()
                                    {
                                        JinE = item.JINE,
                                        DanWei = item.BAOZHUANGDW,
                                        XiangMuMC = item.YAOPINMC,
                                        ShuLiang = item.SHULIANG,
                                    };
                                    shouFeiGLJE.MingXiJEs.Add(mingXiJes);

                                    shouFeiGLJE.JinE = shouFeiGLJE.MingXiJEs.Sum(e => e.JinE);
                                }
                            }

                            // Recomputed on every row, so after the last row it is the sum of all
                            // the prescription's line amounts.
                            cfxx.ZongJinE = cfxx.ShouFeiGLJEList.Sum(e => e.JinE);
                        }
                    }
                }
            }
            return tranMenZhenJFXX_Reps;
        }


        /// <summary>
        /// 通过动态SQL获取需要从HIS取的数据，并打乱
        /// </summary>
        /// <param name="dynamicSql"></param>
        /// <param name="fkzt">处方付款状态， 0 处方未付款 / 1 处方已付款 / 2 已自取单证</param>
        public static List<I_TranMenZhenJFXX_Rep_Ex> PackMenZhenCfxx(string dynamicSql, int fkzt)
        {
            var dbAccessor = new DBAccessor("ZJHIS");
            // Runs dynamicSql without parameters and groups by prescription id like the
            // parameterized overload.
            var result = dbAccessor.ExecuteList<Db_BingRenMZCFXX>(dynamicSql);
            var reps = new List<I_TranMenZhenJFXX_Rep_Ex>();
            if (result.Count > 0)
            {
                try
                {
                    foreach (var item in result)
                    {
                        if (reps.Where(e => e.ChuFangID == item.CHUFANGID).ToList().Count == 0)
                        {
                            // Payment status comes from SHOUFEIID: null, empty, "-1" or "0" force
                            // 0, and any other value takes fkzt. For example, with fkzt 1,
                            // SHOUFEIID "-1" gives 0 and "123" gives 1. YiBaoBXJE is copied only
                            // from the first row of each prescription.
                            var cfxxModel = new I_TranMenZhenJFXX_Rep_Ex()
                            {
                                ChuFangID = item.CHUFANGID,
                                JiuZhenJLID = item.JIUZHENXH,
                                FuKuanZT = string.IsNullOrEmpty(item.SHOUFEIID) || item.SHOUFEIID == "-1" || item.SHOUFEIID == "0" ? 0 : fkzt, //  0 处方未付款 / 1 处方已付款 / 2 已自取单证
                                KeShiDM = item.KAIDANKSDM,
                                KeShiMC = item.KAIDANKSMC,
                                YiShengDM = item.KAIDANYSDM,
                                YiShengMC = item.KAIDANYSMC,
                                JiuZhenSJ = item.KAIDANRQ,
                                YiBaoBXJE = item.YiBaoBXJE,
                            };
                            reps.Add(cfxxModel);
                        }
                        foreach (var cfxx in reps)
                        {
                            if (cfxx.ChuFangID == item.CHUFANGID)
                            {
                                if (cfxx.ShouFeiGLJEList == null || cfxx.ShouFeiGLJEList.Where(e => e.GuiLeiDM == item.YAOPINGLDM).ToList().Count == 0)
                                {
                                    if (cfxx.ShouFeiGLJEList == null)
                                        cfxx.ShouFeiGLJEList = new List<V_ShouFeiGLJE_Ex>();

                                    var shouFeiGLJE = new V_ShouFeiGLJE_Ex()
                                    {
                                        GuiLeiDM = item.YAOPINGLDM,
                                        GuiLeiMC = item.YAOPINGLMC,
                                    };
                                    cfxx.ShouFeiGLJEList.Add(shouFeiGLJE);
                                }
                                foreach (var shouFeiGLJE in cfxx.ShouFeiGLJEList)
                                {
                                    if (shouFeiGLJE.GuiLeiDM == item.YAOPINGLDM)
                                    {
                                        if (shouFeiGLJE.MingXiJEs == null)
                                            shouFeiGLJE.MingXiJEs = new List<V_ShouFeiMXJE>();

                                        // The amount is rounded to two decimals as in the
                                        // single-argument overload, and each line also carries
                                        // route, frequency, single dose and dose unit. DANCIYL is
                                        // stored as text through its ToString.
                                        var mingXiJes = new V_ShouFeiMXJE()
                                        {
                                            JinE = Math.Round(item.JINE, 2, MidpointRounding.AwayFromZero),
                                            DanWei = item.BAOZHUANGDW,
                                            XiangMuMC = item.YAOPINMC,
                                            ShuLiang = item.SHULIANG,
                                            GeiYaoFS = item.GEIYAOFS,
                                            PinLvMC = item.PINLVMC,
                                            DanCiYL = item.DANCIYL.ToString(),
                                            YongLiangDW = item.YONGLIANGDW,
                                        };
                                        shouFeiGLJE.MingXiJEs.Add(mingXiJes);

                                        // The category total is recomputed from all its lines
                                        // after each append, so it is the sum of rounded amounts.
                                        shouFeiGLJE.JinE = shouFeiGLJE.MingXiJEs.Sum(e => e.JinE);
                                    }
                                }

                                // The record total is the sum of the category totals, so the
                                // rounding applied per line carries through to ZongJinE.
                                cfxx.ZongJinE = cfxx.ShouFeiGLJEList.Sum(e => e.JinE);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            // Empty when the query returns no rows.
            return reps;
        }





        /// <summary>
        /// 通过动态SQL获取需要从HIS取的数据，并打乱
        /// </summary>
        /// <param name="dynamicSql"></param>
        /// <returns></returns>
        public static List<I_TranMenZhenJFXX_Rep> PackMenZhenCfxx_MivaNia(string dynamicSql, List<DbParameter> DbPara)
        {
            // Follows the parameterized overload, grouping by prescription id with FuKuanZT 0, and
            // DbPara must not be null. It differs only in the entity type and in parsing amount
            // and quantity from text.
            var tranMenZhenJFXX_Reps = new List<I_TranMenZhenJFXX_Rep>();
            var dbAccessor = new DBAccessor("ZJHIS");
            // Uses the MivaNia entity, whose JINE and SHULIANG are strings. decimal.Parse runs
            // under the current culture and throws on empty or non-numeric values, which aborts
            // the whole batch.
            var result = dbAccessor.ExecuteList<Brivivia.CSPAdapter.Entity.DBEntity_MivaNia.Db_BingRenMZCFXX>(dynamicSql, DbPara.ToArray());
            if (result.Count > 0)
            {
                foreach (var item in result)
                {
                    // Only the first row of each prescription sets the record's department, doctor
                    // and date.
                    if (tranMenZhenJFXX_Reps == null || tranMenZhenJFXX_Reps.Where(e => e.ChuFangID == item.CHUFANGID).ToList().Count == 0)
                    {
                        var cfxxModel = new I_TranMenZhenJFXX_Rep()
                        {
                            ChuFangID = item.CHUFANGID,
                            JiuZhenJLID = item.JIUZHENXH,
                            FuKuanZT = 0,
                            KeShiDM = item.KAIDANKSDM,
                            KeShiMC = item.KAIDANKSMC,
                            YiShengDM = item.KAIDANYSDM,
                            YiShengMC = item.KAIDANYSMC,
                            JiuZhenSJ = item.KAIDANRQ,
                        };
                        tranMenZhenJFXX_Reps.Add(cfxxModel);
                    }
                    foreach (var cfxx in tranMenZhenJFXX_Reps)
                    {
                        if (cfxx.ChuFangID == item.CHUFANGID)
                        {
                            if (cfxx.ShouFeiGLJEList == null || cfxx.ShouFeiGLJEList.Where(e => e.GuiLeiDM == item.YAOPINGLDM).ToList().Count == 0)
                            {
                                if (cfxx.ShouFeiGLJEList == null)
                                    cfxx.ShouFeiGLJEList = new List<V_ShouFeiGLJE>();
                                var shouFeiGLJE = new V_ShouFeiGLJE()
                                {
                                    GuiLeiDM = item.YAOPINGLDM,
                                    GuiLeiMC = item.YAOPINGLMC,
                                };
                                cfxx.ShouFeiGLJEList.Add(shouFeiGLJE);
                            }
                            foreach (var shouFeiGLJE in cfxx.ShouFeiGLJEList)
                            {
                                if (shouFeiGLJE.GuiLeiDM == item.YAOPINGLDM)
                                {
                                    if (shouFeiGLJE.MingXiJEs == null)
                                        shouFeiGLJE.MingXiJEs = new List<V_ShouFeiMXJE>();

                                    // Parsed amounts are not rounded, so totals keep the precision
                                    // of the text. For example, "12.5" and "3.125" in one category
                                    // give 15.625.
                                    var mingXiJes = new V_ShouFeiMXJE()
                                    {
                                        JinE = decimal.Parse(item.JINE),
                                        DanWei = item.BAOZHUANGDW,
                                        XiangMuMC = item.YAOPINMC,
                                        ShuLiang = decimal.Parse(item.SHULIANG),
                                    };
                                    shouFeiGLJE.MingXiJEs.Add(mingXiJes);

                                    shouFeiGLJE.JinE = shouFeiGLJE.MingXiJEs.Sum(e => e.JinE);
                                }
                            }

                            // Recomputed on every row from the category totals, so the last row of
                            // a prescription leaves its final total.
                            cfxx.ZongJinE = cfxx.ShouFeiGLJEList.Sum(e => e.JinE);
                        }
                    }
                }
            }
            return tranMenZhenJFXX_Reps;
        }
    }
}
