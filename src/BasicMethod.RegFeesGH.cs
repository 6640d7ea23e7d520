/*
 * Computes the registration fee record for an outpatient visit. A treatment fee and a second fee
 * item are copied from a day-schedule row, may be replaced on holidays, and are then scaled by
 * self-pay ratios for the patient's discount category. GetRegFeesGH works on one schedule row plus
 * the patient's registrations, and can stop early with both fees waived under the AgainRegDeals
 * setting. GetRegFees takes lists and reads their first entries. Otherwise both run the same
 * order: holiday override, the age rule that may swap the discount category, the ratio lookup
 * unless the HospitalGSP exemption applies, then the discount split.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using MediMCP.Entity.General;
using Brivivia.CSPAdapter.ORM;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.Entity;
using Brivivia.CSPAdapter.Entity.Entity;

namespace Brivivia.CSPAdapter.BizMenZhen
{
    /// <summary>
    /// 门诊处理类
    /// </summary>
    public partial class BasicMethod
    {
        /// <summary>
        /// 获取挂号费
        /// </summary>
        /// <param name="reg">门诊挂号实体</param>
        /// <param name="patientInfo">患者信息</param>
        /// <param name="dbYiYuanDtpbxx">医院当天排班信息（必须要有）</param>
        /// <param name="dbBingRenGhxxList">患者挂号信息</param>
        /// <returns>挂号费</returns>
        public static RegFees GetRegFeesGH(I_TranGuaHaoFK_Req reg, AdapterContext_HisDb Ac, Db_BingRenXX patientInfo, Brivivia.CSPAdapter.Entity.DBEntity_MivaNia.Db_YiYuanDTPBXX dbYiYuanDtpbxx, IList<Db_BingRenGHXX> dbBingRenGhxxList)
        {
            // The treatment fee code has no empty check, so the schedule must supply it as integer
            // text.
            var feesEntity = new RegFees
            {
                ZHENLIAOFEIDM = int.Parse(dbYiYuanDtpbxx.ZHENLIAOFEIDM),
                ZHENLIAOFEIGLDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM) ? 0 : int.Parse(dbYiYuanDtpbxx.ZHENLIAOFEIGLDM),
                ZHENLIAOFEIGLMC = "诊疗费",
                ZHENLIAOFEIJE = dbYiYuanDtpbxx.ZHENLIAOFEI,
                ZHENLIAOFEIMC = dbYiYuanDtpbxx.ZHENLIAOFEIMC,
                ZHENLIAOFEIZFBL = 1,

                ZHENLIAOJSFDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOJSFDM) ? 0 : int.Parse(dbYiYuanDtpbxx.ZHENLIAOJSFDM),
                ZHENLIAOJSFGLDM = string.IsNullOrEmpty(dbYiYuanDtpbxx.ZHENLIAOJSFGLDM) ? 0 : int.Parse(dbYiYuanDtpbxx.ZHENLIAOJSFGLDM),
                ZHENLIAOJSFGLMC = "诊疗费",
                ZHENLIAOJSFJE = dbYiYuanDtpbxx.ZHENLIAOJSF,
                ZHENLIAOJSFMC = dbYiYuanDtpbxx.ZHENLIAOJSFMC,
                ZHENLIAOJSFZFBL = 1
            };

            if (ToolMethod.ConfigValue("AgainRegDeals") == "1")
            {
                // One registration in the list with both GUAHAOZFPB and GUAHAOTHBZ different
                // from 1 is enough to waive both fees.
                if (dbBingRenGhxxList.Count(w => w.GUAHAOZFPB != 1 && w.GUAHAOTHBZ != 1) >= 1)
                {
                    // Only the amounts are zeroed; codes and names stay, so the returned record
                    // still names both items but charges nothing.
                    feesEntity.ZHENLIAOJSFJE = 0;
                    feesEntity.ZHENLIAOFEIJE = 0;
                }

                // Under this setting the method returns here in both cases, so the holiday item,
                // age rule and discount ratios are not applied.
                return feesEntity;
            }


            // Starts from the patient's own discount category; BINGRENYHLBDM is turned to text and
            // parsed, so it must hold an integer value.
            var gspCategory = int.Parse(patientInfo.BINGRENYHLBDM.ToString());
            #region 节假日挂号处理

            // GetHoliday decides from the visit date alone; JiuZhenRQ is cast to DateTime, so it
            // must hold a date.
            var holiday = GetHoliday((DateTime)reg.JiuZhenRQ);

            //专家挂号 和 专科挂号处理
            if (holiday)
            {
                // Only registrations without a specific doctor (empty code or "*") get the holiday
                // item; those naming a doctor keep the schedule's second fee item.
                if (string.IsNullOrEmpty(reg.YiShengDM) || reg.YiShengDM == "*")
                {
                    // Reads the charge item number stored for clinic category row "2"; if that row
                    // is missing, the schedule values stay.
                    const string sql1 = "Select  GHF_YLXH as clum1  From Gh_Mzlbk Where Mzlbxh = :PARM_MZLBXH";
                    var dbAccessor = new DBAccessor("ZJHIS");
                    var pars = new List<System.Data.Common.DbParameter>();
                    pars.Add(dbAccessor.CreateParameter(
                            ":PARM_MZLBXH", System.Data.DbType.AnsiString, "2",
                            System.Data.ParameterDirection.Input));
                    var publics = dbAccessor.ExecuteList<DB_PUBLIC>(sql1, pars.ToArray());
                    if (publics.Any())
                    {
                        // 查询医疗项目对象
                        const string sql2 = " Select sfxm as clum2,ylxh as  clum3,dj as clum4,ylmc as clum5 From Gy_Ylsf Where Ylxh = :PARM_YLXH";
                        // The parameter list is reused, so it is cleared first; otherwise the
                        // second query would also be sent :PARM_MZLBXH.
                        pars.Clear();
                        pars.Add(dbAccessor.CreateParameter(
                                ":PARM_YLXH", System.Data.DbType.AnsiString, publics.FirstOrDefault().clum1,
                                System.Data.ParameterDirection.Input));
                        var publics2 = dbAccessor.ExecuteList<DB_PUBLIC>(sql2, pars.ToArray());

                        // The first matching charge item supplies code (ylxh), group code (sfxm),
                        // price (dj) and name (ylmc) through the DB_PUBLIC aliases clum3, clum2,
                        // clum4 and clum5.
                        feesEntity.ZHENLIAOJSFDM = publics2.FirstOrDefault().clum3.Value;
                        feesEntity.ZHENLIAOJSFGLDM = publics2.FirstOrDefault().clum2.Value;
                        feesEntity.ZHENLIAOJSFGLMC = "诊疗费";
                        feesEntity.ZHENLIAOJSFJE = publics2.FirstOrDefault().clum4.Value;
                        feesEntity.ZHENLIAOJSFMC = publics2.FirstOrDefault().clum5;
                        feesEntity.ZHENLIAOJSFZFBL = 1;
                    }
                }
            }
            #endregion

            //老人处理
            var regOlderAge = Convert.ToInt32(ToolMethod.ConfigValue("RegOlderAge", "60"));
            // GetAge returns text; only the part before 岁 is used as the age in years.
            var age = GetAge(patientInfo.CHUSHENRQ);
            // Example: "72岁" gives 72, which passes the default threshold of 60; text without 岁
            // counts as 0.
            if (Convert.ToInt32(age.Contains("岁") ? age.Substring(0, age.IndexOf("岁", StringComparison.Ordinal)) : "0") >= regOlderAge)
            {
                // The setting is a '#'-delimited list; wrapping the category in '#' makes "#1#"
                // match only category 1, not a "1" inside "#12#".
                if (ToolMethod.ConfigValue("RegGSPCategory").Contains("#" + dbYiYuanDtpbxx.DANGTIANPBLBDM + "#"))
                {
                    // Only fee types "1" and "84" swap the category, each from its own setting;
                    // other fee types keep the patient's category, and a setting of 0 turns the
                    // discount block below off.
                    if (patientInfo.FEIYONGLB == "1") gspCategory = Convert.ToInt32(ToolMethod.ConfigValue("OwnRegGSPCategroy", "0"));
                    if (patientInfo.FEIYONGLB == "84") gspCategory = Convert.ToInt32(ToolMethod.ConfigValue("MedicareRegGSPCategroy", "0"));
                }
            }

            //北仑平台挂号消费免收医疗异地就医备案费
            int beilunGSP = Convert.ToInt32(ToolMethod.ConfigValue("HospitalGSP", "0"));
            // Ratios are the share the patient pays; 1 means full price and stays when no lookup
            // is done or no row matches.
            decimal youhuiBlZhenLiao = 1;
            decimal youhuiBlGuaHao = 1;
            // For this setting, fee type and insurance nature the lookup is skipped, so both
            // ratios stay 1 and the discount block changes no amounts, though it still records the
            // category.
            if (beilunGSP == 1 && patientInfo.FEIYONGLB == "-6" && patientInfo.FEIYONGXZ == "BYTC")
            {
            }
            else
            {
                //按查表获取减免比例
                List<System.Data.Common.DbParameter> pars = new List<System.Data.Common.DbParameter>();
                DBAccessor dbAccessor = new DBAccessor("ZJHIS");
                pars.Add(dbAccessor.CreateParameter(":PARM_YOUHUILBDM", System.Data.DbType.AnsiString,
                    gspCategory,
                    System.Data.ParameterDirection.Input));
                pars.Add(dbAccessor.CreateParameter(":PARM_GUAHAOLBDM", System.Data.DbType.AnsiString,
                    dbYiYuanDtpbxx.DANGTIANPBLBDM,
                    System.Data.ParameterDirection.Input));
                // Only the first row matching both the discount category and the schedule category
                // is used.
                var ghyhlbxx = dbAccessor.ExecuteList<Db_YiYuanGHYHLBXX>(" SELECT * FROM V_YIYUANGHYHLBXX_MCP A where YOUHUILBDM=:PARM_YOUHUILBDM  and GUAHAOLBDM=:PARM_GUAHAOLBDM", pars.ToArray()).FirstOrDefault();
                if (ghyhlbxx != null)
                {
                    youhuiBlZhenLiao = ghyhlbxx.ZHENLIAOFZFBL;
                    youhuiBlGuaHao = ghyhlbxx.GUAHAOFEIZFBL;
                }
            }


            //享受优惠的减免处理
            if (gspCategory > 0)
            {
                //诊疗费
                feesEntity.ZHENLIAOFEIYHLB = gspCategory;
                // The discount amount must be computed before the fee is scaled, since the line
                // after next overwrites ZHENLIAOFEIJE. Example: a fee of 10 with ratio 0.8 gives a
                // discount of 2 and a charge of 8.
                feesEntity.ZHENLIAOFEIYHJE = feesEntity.ZHENLIAOFEIJE * (1 - youhuiBlZhenLiao);
                feesEntity.ZHENLIAOFEIZFBL = youhuiBlZhenLiao;
                feesEntity.ZHENLIAOFEIJE = feesEntity.ZHENLIAOFEIJE * youhuiBlZhenLiao;

                //挂号费（专家、专科）
                feesEntity.ZHENLIAOJSFYHLB = gspCategory;
                // Same split for the second item, using GUAHAOFEIZFBL instead of the treatment
                // ratio.
                feesEntity.ZHENLIAOJSFYHJE = feesEntity.ZHENLIAOJSFJE * (1 - youhuiBlGuaHao);
                feesEntity.ZHENLIAOJSFZFBL = youhuiBlGuaHao;
                feesEntity.ZHENLIAOJSFJE = feesEntity.ZHENLIAOJSFJE * youhuiBlGuaHao;
            }
            // With gspCategory 0 or below, amounts and ratios from the schedule or holiday item
            // are returned unscaled.
            return feesEntity;
        }

        /// <summary>
        /// 获取挂号费
        /// </summary>
        public static RegFees GetRegFees(I_MenZhenGH reg, AdapterContext_HisDb Ac, IList<Db_BingRenXX> patientInfo, IList<Db_YiYuanDTPBXX> dbYiYuanDTPBXX)
        {
            // Every value comes from the first schedule entry, so the list must not be empty; both
            // treatment fee codes are parsed without an empty check and must be integer text.
            var feesEntity = new RegFees
            {
                ZHENLIAOFEIDM = int.Parse(dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOFEIDM),
                ZHENLIAOFEIGLDM = int.Parse(dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOFEIGLDM),
                ZHENLIAOFEIGLMC = "诊疗费",
                ZHENLIAOFEIJE = dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOFEI,
                ZHENLIAOFEIMC = dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOFEIMC,
                ZHENLIAOFEIZFBL = 1,

                ZHENLIAOJSFDM = string.IsNullOrEmpty(dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOJSFDM) ? 0 : int.Parse(dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOJSFDM),
                ZHENLIAOJSFGLDM = string.IsNullOrEmpty(dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOJSFGLDM) ? 0 : int.Parse(dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOJSFGLDM),
                ZHENLIAOJSFGLMC = "诊疗费",
                ZHENLIAOJSFJE = dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOJSF,
                ZHENLIAOJSFMC = dbYiYuanDTPBXX.FirstOrDefault().ZHENLIAOJSFMC,
                ZHENLIAOJSFZFBL = 1
            };

            // The discount category comes from the first patient in the list.
            var gspCategory = int.Parse(patientInfo.FirstOrDefault().BINGRENYHLBDM.ToString());
        #region 节假日挂号处理
        // Here the holiday rule depends on the requested registration category, not the doctor:
        // only categories "1" and "3" replace the fee items.
        if (GetHoliday((DateTime)reg.JiuZhenRQ) && (reg.GuaHaoLB == "1" || reg.GuaHaoLB == "3"))
        {
            var regCategory = Convert.ToInt32(reg.GuaHaoLB);
            var beginDateTime = ((DateTime)reg.JiuZhenRQ).Date;
            // beginDateTime is already at midnight, so swapping the time text gives the last
            // second of the same day; the range below covers one calendar day.
            var endDateTime = Convert.ToDateTime(beginDateTime.ToString("yyyy-MM-dd HH:mm:ss").Replace("00:00:00", "23:59:59"));
            // The whole view is loaded with ToList before filtering, so DateTime.Parse on the text
            // DANGTIANPBRQ runs in memory; the first row for that category on that day is taken
            // and must exist.
            var holidayDtpbxx =
            Ac.Db_V_YIYUANDTPBXX_MCP.AsNoTracking().ToList().Where(w => w.DANGTIANPBLBDM == regCategory &&
                                        DateTime.Parse(w.DANGTIANPBRQ) >= beginDateTime &&
                                        DateTime.Parse(w.DANGTIANPBRQ) <= endDateTime).
                FirstOrDefault();
            // Both fee items are replaced from the holiday row, including the treatment fee that
            // GetRegFeesGH leaves as scheduled.
            feesEntity.ZHENLIAOFEIDM = int.Parse(holidayDtpbxx.ZHENLIAOFEIDM);
            feesEntity.ZHENLIAOFEIGLDM = int.Parse(holidayDtpbxx.ZHENLIAOFEIGLDM);
            feesEntity.ZHENLIAOFEIGLMC = "诊疗费";
            feesEntity.ZHENLIAOFEIJE = holidayDtpbxx.ZHENLIAOFEI;
            feesEntity.ZHENLIAOFEIMC = holidayDtpbxx.ZHENLIAOFEIMC;
            feesEntity.ZHENLIAOFEIZFBL = 1;

            feesEntity.ZHENLIAOJSFDM = string.IsNullOrEmpty(holidayDtpbxx.ZHENLIAOJSFDM) ? 0 : int.Parse(holidayDtpbxx.ZHENLIAOJSFDM);
            feesEntity.ZHENLIAOJSFGLDM = string.IsNullOrEmpty(holidayDtpbxx.ZHENLIAOJSFGLDM) ? 0 : int.Parse(holidayDtpbxx.ZHENLIAOJSFGLDM);
            feesEntity.ZHENLIAOJSFGLMC = "诊疗费";
            feesEntity.ZHENLIAOJSFJE = holidayDtpbxx.ZHENLIAOJSF;
            feesEntity.ZHENLIAOJSFMC = holidayDtpbxx.ZHENLIAOJSFMC;
            feesEntity.ZHENLIAOJSFZFBL = 1;
        }
        #endregion

            //老人处理
            var regOlderAge = Convert.ToInt32(ToolMethod.ConfigValue("RegOlderAge", "60"));
            // Age and fee type are read from the first patient, as with the category above.
            var age = GetAge(patientInfo.FirstOrDefault().CHUSHENRQ);
            if (Convert.ToInt32(age.Contains("岁") ? age.Substring(0, age.IndexOf("岁")) : "0") >= regOlderAge)
            {
                // The category test uses the first schedule entry, not the holiday row chosen
                // above.
                if (ToolMethod.ConfigValue("RegGSPCategory").Contains("#" + dbYiYuanDTPBXX.FirstOrDefault().DANGTIANPBLBDM + "#"))
                {
                    if (patientInfo.FirstOrDefault().FEIYONGLB == "1") gspCategory = Convert.ToInt32(ToolMethod.ConfigValue("OwnRegGSPCategroy", "0"));
                    if (patientInfo.FirstOrDefault().FEIYONGLB == "84") gspCategory = Convert.ToInt32(ToolMethod.ConfigValue("MedicareRegGSPCategroy", "0"));
                }
            }

            //北仑平台挂号消费免收医疗异地就医备案费
            int beilunGSP = Convert.ToInt32(ToolMethod.ConfigValue("HospitalGSP", "0"));
            decimal youhuiBlZhenLiao = 1;
            decimal youhuiBlGuaHao = 1;
            // Same exemption as in GetRegFeesGH: both ratios stay 1.
            if (beilunGSP == 1 && patientInfo.FirstOrDefault().FEIYONGLB == "-6" && patientInfo.FirstOrDefault().FEIYONGXZ == "BYTC")
            {
            }
            else
            {
                //按查表获取减免比例
                var ghyhlbxx = Ac.Db_V_YIYUANGHYHLBXX_MCP.AsNoTracking().ToList().Where(w => w.YOUHUILBDM == gspCategory && w.GUAHAOLBDM == dbYiYuanDTPBXX.FirstOrDefault().DANGTIANPBLBDM).FirstOrDefault();
                // The ratio view is also loaded whole and filtered in memory; when no row matches,
                // both ratios stay 1.
                if (ghyhlbxx != null)
                {
                    youhuiBlZhenLiao = ghyhlbxx.ZHENLIAOFZFBL;
                    youhuiBlGuaHao = ghyhlbxx.GUAHAOFEIZFBL;
                }
            }

            //享受优惠的减免处理
            if (gspCategory > 0)
            {
                //诊疗费
                feesEntity.ZHENLIAOFEIYHLB = gspCategory;
                // Discount is taken before the fee is scaled; with ratio 0.5 a fee of 12 yields a
                // discount of 6 and a charge of 6.
                feesEntity.ZHENLIAOFEIYHJE = feesEntity.ZHENLIAOFEIJE * (1 - youhuiBlZhenLiao);
                feesEntity.ZHENLIAOFEIZFBL = youhuiBlZhenLiao;
                feesEntity.ZHENLIAOFEIJE = feesEntity.ZHENLIAOFEIJE * youhuiBlZhenLiao;

                //挂号费（专家、专科）
                feesEntity.ZHENLIAOJSFYHLB = gspCategory;
                feesEntity.ZHENLIAOJSFYHJE = feesEntity.ZHENLIAOJSFJE * (1 - youhuiBlGuaHao);
                feesEntity.ZHENLIAOJSFZFBL = youhuiBlGuaHao;
                feesEntity.ZHENLIAOJSFJE = feesEntity.ZHENLIAOJSFJE * youhuiBlGuaHao;
            }
            // Returns the record with scaled amounts when a category applied, or the schedule or
            // holiday amounts otherwise.
            return feesEntity;
        }
    }
}
