/*
 * Works out the two outpatient registration fee lines, ZHENLIAOFEI and ZHENLIAOJSF, for one
 * booking, with two near-identical static methods of the partial BasicMethod class. Each method
 * starts from the schedule row's codes and amounts. It may then zero both amounts for a repeat
 * registration, substitute a holiday schedule row, and choose a discount category from config by
 * patient age and fee type. Last, it scales the amounts by pay ratios from a discount lookup. The
 * two methods differ in their input types and in how they read the ratios: one uses the EF
 * context, the other uses raw SQL through a DBAccessor on "ZJHIS".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.ORM;
using Brivivia.CSPAdapter.Entity;
using MediMCP.Entity.General;
using System.Data.Entity;

namespace Brivivia.CSPAdapter.BizMenZhen
{
    /// <summary>
    /// 门诊预约
    /// </summary>
    public partial class BasicMethod
    {
        /// <summary>
        ///     获取门诊预约挂号费用
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="Ac"></param>
        /// <param name="patientInfo"></param>
        /// <param name="dbYiYuanDtpbxx"></param>
        /// <param name="dbBingRenGhxxList"></param>
        /// <returns></returns>
        public static RegFees GetRegFees(I_MenZhenGH reg,
            AdapterContext_HisDb Ac, Db_BingRenXX patientInfo, Db_YiYuanDTPBXX dbYiYuanDtpbxx,
            IList<Db_BingRenGHXX> dbBingRenGhxxList)
        {
            // The starting fees come straight from the schedule row, and both pay ratios start at
            // 1. ZHENLIAOFEIDM is parsed with no empty check, so an empty or non-numeric code
            // throws FormatException. The other three codes fall back to 0 when null or empty.
            var regFees = new RegFees
            {
                ZHENLIAOFEIDM = int.Parse(dbYiYuanDtpbxx.ZHENLIAOFEIDM),
                ZHENLIAOFEIGLDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM)
                    ? 0
                    : int.Parse(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM),
                ZHENLIAOFEIGLMC = "诊疗费",
                ZHENLIAOFEIJE = dbYiYuanDtpbxx.ZHENLIAOFEI,
                ZHENLIAOFEIMC = dbYiYuanDtpbxx.ZHENLIAOFEIMC,
                ZHENLIAOFEIZFBL = 1,
                ZHENLIAOJSFDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOJSFDM)
                    ? 0
                    : int.Parse(dbYiYuanDtpbxx.ZHENLIAOJSFDM),
                ZHENLIAOJSFGLDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOJSFGLDM)
                    ? 0
                    : int.Parse(dbYiYuanDtpbxx.ZHENLIAOJSFGLDM),
                ZHENLIAOJSFGLMC="诊疗费",
                ZHENLIAOJSFJE = dbYiYuanDtpbxx.ZHENLIAOJSF,
                ZHENLIAOJSFMC = dbYiYuanDtpbxx.ZHENLIAOJSFMC,
                ZHENLIAOJSFZFBL = 1
            };

            // When AgainRegDeals is "1", the method returns inside this block. It then skips the
            // holiday, age and discount steps, so the discount category and discount amount fields
            // stay unset.
            if (ToolMethod.ConfigValue("AgainRegDeals") == "1")
            {
                // One row whose GUAHAOZFPB and GUAHAOTHBZ are both not 1 is enough to zero both
                // amounts. An empty list leaves the amounts as read from the schedule row.
                if (dbBingRenGhxxList.Count(w => w.GUAHAOZFPB != 1 && w.GUAHAOTHBZ != 1) >= 1)
                {
                    regFees.ZHENLIAOJSFJE = 0;
                    regFees.ZHENLIAOFEIJE = 0;
                }

                return regFees;
            }

            // BINGRENYHLBDM is turned into text and parsed, so a null or non-integer value throws
            // here. The age rules below may replace this category, and only a value above 0
            // applies the discount at the end.
            var gspCategory = int.Parse(patientInfo.BINGRENYHLBDM.ToString());
            // reg.JiuZhenRQ.Value throws if the visit date is null. The holiday override is
            // considered only for GuaHaoLB "1" or "3" on a day that GetHoliday reports as a
            // holiday.
            if (GetHoliday(reg.JiuZhenRQ.Value) && (reg.GuaHaoLB == "1" || reg.GuaHaoLB == "3"))
            {
                var regCategory = Convert.ToInt32(reg.GuaHaoLB);
                var beginDateTime = reg.JiuZhenRQ.Value.Date;
                // The date's 00:00:00 time text is replaced with 23:59:59, so the range from
                // beginDateTime to endDateTime covers the whole visit day.
                var endDateTime = Convert.ToDateTime(beginDateTime.ToString("yyyy-MM-dd HH:mm:ss").Replace("00:00:00", "23:59:59"));

                // The whole view is loaded into memory before filtering, because LINQ to Entities
                // cannot translate DateTime.Parse on the text column DANGTIANPBRQ. Only the first
                // match in the view's order is used.
                var detail = Ac.Db_V_YIYUANDTPBXX_MCP.AsNoTracking().ToList().Where(w => w.DANGTIANPBLBDM == regCategory &&
                                                                                         DateTime.Parse(w.DANGTIANPBRQ) >= beginDateTime &&
                                                                                         DateTime.Parse(w.DANGTIANPBRQ) <= endDateTime)
                                         .FirstOrDefault();
                // If no holiday row matches, the regular schedule fees from the initializer stay
                // in place.
                if (detail != null)
                {
                    regFees.ZHENLIAOFEIDM = int.Parse(detail.ZHENLIAOFEIDM);
                    regFees.ZHENLIAOFEIGLDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM)
                        ? 0
                        : int.Parse(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM);
                    regFees.ZHENLIAOFEIGLMC = "诊疗费";
                    regFees.ZHENLIAOFEIJE = detail.ZHENLIAOFEI;
                    regFees.ZHENLIAOFEIMC = detail.ZHENLIAOFEIMC;
                    regFees.ZHENLIAOFEIZFBL = 1;
                    regFees.ZHENLIAOJSFDM = string.IsNullOrEmpty(detail.ZHENLIAOJSFDM) ? 0 : int.Parse(detail.ZHENLIAOJSFDM);
                    regFees.ZHENLIAOJSFGLDM = string.IsNullOrEmpty(detail.ZHENLIAOJSFGLDM) ? 0 : int.Parse(detail.ZHENLIAOJSFGLDM);
                    regFees.ZHENLIAOJSFGLMC = "诊疗费";
                    regFees.ZHENLIAOJSFJE = detail.ZHENLIAOJSF;
                    regFees.ZHENLIAOJSFMC = detail.ZHENLIAOJSFMC;
                }

                // This ratio is reset to 1 whether or not a holiday row was found.
                regFees.ZHENLIAOJSFZFBL = 1;
            }

            //老年人判断
            var elderlyAge = Convert.ToInt32(ToolMethod.ConfigValue("RegOlderAge", "60"));
            // GetAge returns text. If it contains 岁, the part before it is parsed, so "65岁" gives
            // 65. Any other text counts as age 0.
            var age = GetAge(patientInfo.CHUSHENRQ);
            var ageint = Convert.ToInt32(age.Contains("岁") ? age.Substring(0, age.IndexOf("岁", StringComparison.Ordinal)) : "0");
            if (ageint >= elderlyAge)
            {
                // RegGSPCategory is a #-delimited list. For example, "#1#3#" matches schedule
                // category 3, but the surrounding # signs keep it from matching 13.
                if (ToolMethod.ConfigValue("RegGSPCategory").Contains("#" + dbYiYuanDtpbxx.DANGTIANPBLBDM.ToString() + "#"))
                {
                    // Fee type "1" takes its category from OwnRegGSPCategroy, and fee type "84"
                    // takes it from MedicareRegGSPCategroy. A missing key gives 0, which turns off
                    // the discount step below. Other fee types keep the patient's own category.
                    if (patientInfo.FEIYONGLB == "1")
                        gspCategory =
                            Convert.ToInt32(ToolMethod.ConfigValue("OwnRegGSPCategroy",
                                "0"));
                    if (patientInfo.FEIYONGLB == "84")
                        gspCategory =
                            Convert.ToInt32(ToolMethod.ConfigValue("MedicareRegGSPCategroy", "0"));
                }
            }

            var hospitalGsp = Convert.ToInt32(ToolMethod.ConfigValue("HospitalGSP", "0"));
            var zhenliaofzfbl = (decimal) 1;
            var guahaofeizfbl = (decimal) 1;
            // The ratio lookup is skipped only when HospitalGSP is 1, FEIYONGLB is "-6" and
            // FEIYONGXZ is "BYTC". Both ratios then stay 1, so the amounts are unchanged, but the
            // discount category fields are still filled when gspCategory is above 0.
            if (!(hospitalGsp == 1 && patientInfo.FEIYONGLB == "-6" && patientInfo.FEIYONGXZ == "BYTC"))
            {
                // The query is filtered in the database before ToList, and the first matching row
                // supplies both ratios. If no row matches, both ratios stay 1.
                var detail = Ac.Db_V_YIYUANGHYHLBXX_MCP.Where(w => w.YOUHUILBDM == gspCategory && w.GUAHAOLBDM == dbYiYuanDtpbxx.DANGTIANPBLBDM).AsNoTracking().ToList().FirstOrDefault();
                if (detail != null)
                {
                    zhenliaofzfbl = detail.ZHENLIAOFZFBL;
                    guahaofeizfbl = detail.GUAHAOFEIZFBL;
                }
            }

            // Each discount amount is computed from the amount before it is overwritten, so the
            // order of these lines matters. For example, an amount of 10 with ratio 0.8 gives a
            // discount of 2 and a payable amount of 8. The JSF pair is scaled by GUAHAOFEIZFBL.
            if (gspCategory > 0)
            {
                regFees.ZHENLIAOFEIYHLB = gspCategory;
                regFees.ZHENLIAOFEIYHJE = regFees.ZHENLIAOFEIJE * (1 - zhenliaofzfbl);
                regFees.ZHENLIAOFEIZFBL = zhenliaofzfbl;
                regFees.ZHENLIAOFEIJE = regFees.ZHENLIAOFEIJE * zhenliaofzfbl;
                regFees.ZHENLIAOJSFYHLB = gspCategory;
                regFees.ZHENLIAOJSFYHJE = regFees.ZHENLIAOJSFJE * (1 - guahaofeizfbl);
                regFees.ZHENLIAOJSFZFBL = guahaofeizfbl;
                regFees.ZHENLIAOJSFJE = regFees.ZHENLIAOJSFJE * guahaofeizfbl;
            }

            return regFees;
        }

        /// <summary>
        ///     特定医院专用方法
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="Ac"></param>
        /// <param name="patientInfo"></param>
        /// <param name="dbYiYuanDtpbxx"></param>
        /// <param name="dbBingRenGhxxList"></param>
        /// <returns></returns>
        public static RegFees GetRegFees_JiaXingSDRYY(I_TranYuYueQH_Req reg,
           AdapterContext_HisDb Ac, Db_BingRenXX patientInfo, Brivivia.CSPAdapter.Entity.DBEntity_JiaXingSDRYY.Db_YiYuanDTPBXX dbYiYuanDtpbxx,
           IList<Db_BingRenGHXX> dbBingRenGhxxList)
        {
            // This method follows GetRegFees step for step. It takes an I_TranYuYueQH_Req request
            // and the JiaXingSDRYY variant of the schedule entity.
            var regFees = new RegFees
            {
                ZHENLIAOFEIDM = int.Parse(dbYiYuanDtpbxx.ZHENLIAOFEIDM),
                ZHENLIAOFEIGLDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM)
                    ? 0
                    : int.Parse(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM),
                ZHENLIAOFEIGLMC = "诊疗费",
                ZHENLIAOFEIJE = dbYiYuanDtpbxx.ZHENLIAOFEI,
                ZHENLIAOFEIMC = dbYiYuanDtpbxx.ZHENLIAOFEIMC,
                ZHENLIAOFEIZFBL = 1,
                ZHENLIAOJSFDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOJSFDM)
                    ? 0
                    : int.Parse(dbYiYuanDtpbxx.ZHENLIAOJSFDM),
                ZHENLIAOJSFGLDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOJSFGLDM)
                    ? 0
                    : int.Parse(dbYiYuanDtpbxx.ZHENLIAOJSFGLDM),
                ZHENLIAOJSFGLMC = "诊疗费",
                ZHENLIAOJSFJE = dbYiYuanDtpbxx.ZHENLIAOJSF,
                ZHENLIAOJSFMC = dbYiYuanDtpbxx.ZHENLIAOJSFMC,
                ZHENLIAOJSFZFBL = 1
            };

            // Same repeat-registration rule as above: one qualifying row zeroes both amounts, and
            // the method returns before any discount is applied.
            if (ToolMethod.ConfigValue("AgainRegDeals") == "1")
            {
                if (dbBingRenGhxxList.Count(w => w.GUAHAOZFPB != 1 && w.GUAHAOTHBZ != 1) >= 1)
                {
                    regFees.ZHENLIAOJSFJE = 0;
                    regFees.ZHENLIAOFEIJE = 0;
                }

                return regFees;
            }

            var gspCategory = int.Parse(patientInfo.BINGRENYHLBDM.ToString());
            // Same holiday rule as above, for GuaHaoLB "1" or "3". It throws if the visit date is
            // null.
            if (GetHoliday(reg.JiuZhenRQ.Value) && (reg.GuaHaoLB == "1" || reg.GuaHaoLB == "3"))
            {
                var regCategory = Convert.ToInt32(reg.GuaHaoLB);
                var beginDateTime = reg.JiuZhenRQ.Value.Date;
                var endDateTime = Convert.ToDateTime(beginDateTime.ToString("yyyy-MM-dd HH:mm:ss").Replace("00:00:00", "23:59:59"));

                // The whole view is read into memory so that DateTime.Parse can be applied to
                // DANGTIANPBRQ, and the first row matching the day and category is used.
                var detail = Ac.Db_V_YIYUANDTPBXX_MCP.AsNoTracking().ToList().Where(w => w.DANGTIANPBLBDM == regCategory &&
                                                                                         DateTime.Parse(w.DANGTIANPBRQ) >= beginDateTime &&
                                                                                         DateTime.Parse(w.DANGTIANPBRQ) <= endDateTime)
                                         .FirstOrDefault();
                if (detail != null)
                {
                    regFees.ZHENLIAOFEIDM = int.Parse(detail.ZHENLIAOFEIDM);
                    regFees.ZHENLIAOFEIGLDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM)
                        ? 0
                        : int.Parse(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM);
                    regFees.ZHENLIAOFEIGLMC = "诊疗费";
                    regFees.ZHENLIAOFEIJE = detail.ZHENLIAOFEI;
                    regFees.ZHENLIAOFEIMC = detail.ZHENLIAOFEIMC;
                    regFees.ZHENLIAOFEIZFBL = 1;
                    regFees.ZHENLIAOJSFDM = string.IsNullOrEmpty(detail.ZHENLIAOJSFDM) ? 0 : int.Parse(detail.ZHENLIAOJSFDM);
                    regFees.ZHENLIAOJSFGLDM = string.IsNullOrEmpty(detail.ZHENLIAOJSFGLDM) ? 0 : int.Parse(detail.ZHENLIAOJSFGLDM);
                    regFees.ZHENLIAOJSFGLMC = "诊疗费";
                    regFees.ZHENLIAOJSFJE = detail.ZHENLIAOJSF;
                    regFees.ZHENLIAOJSFMC = detail.ZHENLIAOJSFMC;
                }

                // As above, this ratio is reset to 1 whether or not a holiday row was found.
                regFees.ZHENLIAOJSFZFBL = 1;
            }

            //老年人判断
            var elderlyAge = Convert.ToInt32(ToolMethod.ConfigValue("RegOlderAge", "60"));
            var age = GetAge(patientInfo.CHUSHENRQ);
            // The age text is parsed up to 岁, and text without 岁 counts as 0.
            var ageint = Convert.ToInt32(age.Contains("岁") ? age.Substring(0, age.IndexOf("岁", StringComparison.Ordinal)) : "0");
            if (ageint >= elderlyAge)
            {
                // The #-delimited membership test is the same as above. FEIYONGLB "1" and "84"
                // each pick their category from their own config key.
                if (ToolMethod.ConfigValue("RegGSPCategory").Contains("#" + dbYiYuanDtpbxx.DANGTIANPBLBDM.ToString() + "#"))
                {
                    if (patientInfo.FEIYONGLB == "1")
                        gspCategory =
                            Convert.ToInt32(ToolMethod.ConfigValue("OwnRegGSPCategroy",
                                "0"));
                    if (patientInfo.FEIYONGLB == "84")
                        gspCategory =
                            Convert.ToInt32(ToolMethod.ConfigValue("MedicareRegGSPCategroy", "0"));
                }
            }

            var hospitalGsp = Convert.ToInt32(ToolMethod.ConfigValue("HospitalGSP", "0"));
            var zhenliaofzfbl = (decimal)1;
            var guahaofeizfbl = (decimal)1;
            // The exemption condition is the same as above. Outside it, the ratios are read with
            // raw SQL instead of the EF set.
            if (!(hospitalGsp == 1 && patientInfo.FEIYONGLB == "-6" && patientInfo.FEIYONGXZ == "BYTC"))
            {
                var parms = new List<System.Data.Common.DbParameter>();
                var dbAccessor = new DBAccessor("ZJHIS");
                // Both parameters are bound as AnsiString input parameters, the first carrying the
                // integer gspCategory. Their names must match the colon-prefixed placeholders in
                // the query below.
                parms.Add(dbAccessor.CreateParameter(":PARM_YOUHUILBDM", System.Data.DbType.AnsiString, gspCategory, System.Data.ParameterDirection.Input));
                parms.Add(dbAccessor.CreateParameter(":PARM_GUAHAOLBDM", System.Data.DbType.AnsiString, dbYiYuanDtpbxx.DANGTIANPBLBDM, System.Data.ParameterDirection.Input));

                // Only the first returned row is used. If no row comes back, both ratios stay 1.
                var detail = dbAccessor.ExecuteList<Db_YiYuanGHYHLBXX>(" SELECT * FROM V_YIYUANGHYHLBXX_MCP A where YOUHUILBDM=:PARM_YOUHUILBDM  and GUAHAOLBDM=:PARM_GUAHAOLBDM", parms.ToArray()).FirstOrDefault();
                if (detail != null)
                {
                    zhenliaofzfbl = detail.ZHENLIAOFZFBL;
                    guahaofeizfbl = detail.GUAHAOFEIZFBL;
                }
            }

            // The discount split is the same as above: the discount amount is taken from the
            // original amount first, then the amount is scaled to the payable share.
            if (gspCategory > 0)
            {
                regFees.ZHENLIAOFEIYHLB = gspCategory;
                regFees.ZHENLIAOFEIYHJE = regFees.ZHENLIAOFEIJE * (1 - zhenliaofzfbl);
                regFees.ZHENLIAOFEIZFBL = zhenliaofzfbl;
                regFees.ZHENLIAOFEIJE = regFees.ZHENLIAOFEIJE * zhenliaofzfbl;
                regFees.ZHENLIAOJSFYHLB = gspCategory;
                regFees.ZHENLIAOJSFYHJE = regFees.ZHENLIAOJSFJE * (1 - guahaofeizfbl);
                regFees.ZHENLIAOJSFZFBL = guahaofeizfbl;
                regFees.ZHENLIAOJSFJE = regFees.ZHENLIAOJSFJE * guahaofeizfbl;
            }

            return regFees;
        }

    }
}
