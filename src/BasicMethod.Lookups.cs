/*
 * Static lookup helpers for outpatient registration and billing: a working-day check, queries
 * against registration, queue, diagnosis and visit data, and packing of HIS rows into the
 * I_MenZhen* transfer objects. Each database method creates its own DBAccessor on the "ZJHIS"
 * connection and binds values as parameters, so calls share no state and can run in any order.
 * PackMenZhenJzxx produces the visit records that PackMenZhenYjsxx and PackMenZhenJbxx read, since
 * both take the patient's card number or name from the first visit record. Date strings passed to
 * the query methods must be in yyyy-mm-dd form, because they are parsed or compared with that
 * pattern in SQL.
 */
using MediMCP.Entity.General;
using Brivivia.CSPAdapter.BizMenZhen.DBEntity;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.ORM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Brivivia.CSPAdapter.BizMenZhen
{
    public partial class BasicMethod
    {
        /// <summary>
        /// 判断是否为周末
        /// </summary>
        /// <param name="regDate"></param>
        /// <returns></returns>
        public static bool GetHoliday(DateTime regDate)
        {
            //判断是否工作日
            DBAccessor db = new DBAccessor("ZJHIS");
            // Only the exact config value "1" makes Saturday a non-working day; any other value
            // falls through to the holiday table check below, and the Sunday branch works the same
            // way.
            if ("1".Equals(ToolMethod.DbConfigValue("23", "SAT", "2", "0")) && regDate.DayOfWeek == DayOfWeek.Saturday)
            {
                return true;
            }
            else if ("1".Equals(ToolMethod.DbConfigValue("23", "SUN", "2", "0")) && regDate.DayOfWeek == DayOfWeek.Sunday)
            {
                return true;
            }
            // The date is sent as yyyy-MM-dd text and compared with TO_CHAR(RQ,'yyyy-mm-dd'), so
            // any time part on either side is ignored and only the calendar day has to match.
            List<System.Data.Common.DbParameter> dpm = new List<System.Data.Common.DbParameter>();
            dpm.Add(db.CreateParameter(":PARM_RQ", System.Data.DbType.AnsiString, regDate.ToString("yyyy-MM-dd"), System.Data.ParameterDirection.Input));
            // Any row for the day counts as a holiday; this query only runs when neither weekend
            // rule has already returned true.
            if (db.ExecuteSingle<int>(" SELECT COUNT(*) FROM GYZD_RSGL_JJR WHERE TO_CHAR(RQ,'yyyy-mm-dd') =:PARM_RQ ", dpm.ToArray()) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取人员已用挂号记录
        /// </summary>
        /// <param name="usedDate">开始时间</param>       
        /// <returns></returns>
        public static List<Db_BingRenGHYYJLXX> GetPersonUsedRegRows(string usedDate, string idCard, string mediCardNo)
        {            
            DBAccessor db = new DBAccessor("ZJHIS");
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" SELECT  * from V_GUAHAOYSYHYXX_MCP A ");
            // A row matches on card number or on ID number, and the ID number is also compared
            // after FUNC_SFZH18TO15; the one :PARM_ZHENGJIANHM parameter is bound to both uses by
            // name.
            strSql.Append(" WHERE (A.JIUZHENKH = :PARM_JIUZHENKH OR A.ZHENGJIANHM = :PARM_ZHENGJIANHM OR A.ZHENGJIANHM = FUNC_SFZH18TO15(:PARM_ZHENGJIANHM)) ");
            // The start is parsed with a date-only pattern, so it is midnight, and the end has "
            // 23:59:59" appended, so BETWEEN covers the whole day inclusively.
            strSql.Append(" AND HAOYUANSYRQ BETWEEN TO_DATE(:PARM_HAOYUANSYRQSt, 'yyyy-mm-dd') ");
            strSql.Append(" AND TO_DATE(:PARM_HAOYUANSYRQEn, 'yyyy-mm-dd hh24:mi:ss')");
            List<System.Data.Common.DbParameter> dpm = new List<System.Data.Common.DbParameter>()
            {
                 db.CreateParameter(":PARM_JIUZHENKH", System.Data.DbType.AnsiString, mediCardNo, System.Data.ParameterDirection.Input),
                 db.CreateParameter(":PARM_ZHENGJIANHM", System.Data.DbType.AnsiString, idCard, System.Data.ParameterDirection.Input),
                 db.CreateParameter(":PARM_HAOYUANSYRQSt", System.Data.DbType.AnsiString, usedDate, System.Data.ParameterDirection.Input),
                 db.CreateParameter(":PARM_HAOYUANSYRQEn", System.Data.DbType.AnsiString, usedDate + " 23:59:59", System.Data.ParameterDirection.Input)
            };
            return db.ExecuteList<Db_BingRenGHYYJLXX>(strSql.ToString(), dpm.ToArray()).ToList();
        }

        /// <summary>
        /// 获取 支付状态【0-未支付，1-已支付，2-费用已收讫】
        /// </summary>
        /// <param name="status">PreCharge</param>
        /// <returns></returns>
        public static int GetChargeStatus(string status)
        {
            // ToUpper makes the match case-insensitive; a null status throws before the switch is
            // reached.
            switch (status.ToUpper())
            {
                case "PRECHARGE":
                    return 0;
                // Only "CHARGE" gives 2, and "PRECHARGE", "TOVOID", "REFUND" and any unknown value
                // all give 0, so 1 is never returned.
                case "CHARGE":
                    return 2;
                case "TOVOID":
                case "REFUND":
                default:
                    return 0;
            }
        }
        /// <summary>
        /// 获取药品发药窗口
        /// </summary>
        /// <param name="clinicLargeCode"></param>
        /// <param name="drugWindows"></param>
        /// <returns></returns>
        public static string GetDrugWindow(string clinicLargeCode, string drugWindows)
        {
            string result = string.Empty;
            // With a null or empty window list the result is the empty string whatever the code
            // is.
            if (!string.IsNullOrEmpty(drugWindows))
            {
                // Splits on commas and spaces and drops empty pieces, e.g. "西药窗口, 成药窗口" becomes
                // two entries; code "1" then picks the first entry containing 西 and code "3" the
                // first containing 成.
                var listStr = drugWindows.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                switch (clinicLargeCode)
                {
                    case "1":
                        // FirstOrDefault returns null when no entry matches, so the caller can get
                        // null here rather than the empty string.
                        result = listStr.FirstOrDefault(w => w.Contains("西"));
                        break;
                    case "2":
                        // Code "2" returns a fixed window name without looking at the list.
                        result = "草药窗口";
                        break;
                    case "3":
                        result = listStr.FirstOrDefault(w => w.Contains("成"));
                        break;
                    default:
                        result = "";
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// 获取当天科室未就诊患者
        /// </summary>
        /// <param name="date">开始时间</param>
        /// <param name="deptNo"></param>
        /// <param name="districtNo"></param>
        /// <returns></returns>
        public static List<Db_BingRenJHXX> GetCurrNoDoctorRegNum(string date, string deptNo, string districtNo)
        {
            DBAccessor db = new DBAccessor("ZJHIS");
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" SELECT  * from V_BINGRENMZJHXX_MCP A ");
            // The day is bounded from 00:00:00 to 23:59:59 built from the date argument, and rows
            // are further limited to one department and one district code.
            strSql.Append(" WHERE A.GUAHAORQ BETWEEN TO_DATE(:PARM_HAOYUANSYRQSt,'yyyy-mm-dd  hh24:mi:ss') AND TO_DATE(:PARM_HAOYUANSYRQEn,'yyyy-mm-dd hh24:mi:ss') ");
            strSql.Append(" AND A.KESHIDM = :PARM_KESHIDM ");
            strSql.Append(" AND A.FENYUANDM = :PARM_FENYUANDM");
            List<System.Data.Common.DbParameter> dpm = new List<System.Data.Common.DbParameter>()
            {
                 db.CreateParameter(":PARM_HAOYUANSYRQSt", System.Data.DbType.AnsiString, date+" 00:00:00", System.Data.ParameterDirection.Input),
                 db.CreateParameter(":PARM_HAOYUANSYRQEn", System.Data.DbType.AnsiString, date+" 23:59:59", System.Data.ParameterDirection.Input),
                 db.CreateParameter(":PARM_KESHIDM", System.Data.DbType.AnsiString, deptNo, System.Data.ParameterDirection.Input),
                 db.CreateParameter(":PARM_FENYUANDM", System.Data.DbType.AnsiString, districtNo, System.Data.ParameterDirection.Input)
            };
            return db.ExecuteList<Db_BingRenJHXX>(strSql.ToString(), dpm.ToArray()).ToList();
        }
        /// <summary>
        /// Returns every used registration slot on one day, mapped to I_MenZhenHY with the schedule
        /// department, doctor and category.
        /// </summary>
        public static List<I_MenZhenHY> GetUsedRegNum(string date)
        {
            DBAccessor db = new DBAccessor("ZJHIS");
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" SELECT  * from V_GUAHAOYSYHYXX_MCP A ");
            strSql.Append(" WHERE HAOYUANSYRQ BETWEEN TO_DATE(:PARM_HAOYUANSYRQSt, 'yyyy-mm-dd hh24:mi:ss') ");
            strSql.Append(" AND TO_DATE(:PARM_HAOYUANSYRQEn, 'yyyy-mm-dd hh24:mi:ss')");
            List<System.Data.Common.DbParameter> dpm = new List<System.Data.Common.DbParameter>()
            {
                 db.CreateParameter(":PARM_HAOYUANSYRQSt", System.Data.DbType.AnsiString, date+" 00:00:00", System.Data.ParameterDirection.Input),
                 db.CreateParameter(":PARM_HAOYUANSYRQEn", System.Data.DbType.AnsiString, date+" 23:59:59", System.Data.ParameterDirection.Input)
            };

            IList<Db_GuaHaoYSYHYXX> result = db.ExecuteList<Db_GuaHaoYSYHYXX>(strSql.ToString(), dpm.ToArray());
            // int.Parse on PAIBANGHLB throws on a null or non-numeric category, which fails the
            // whole call; the sequence and time values are turned into strings and RiQi keeps its
            // time part.
            return result.Select(s => new I_MenZhenHY()
            {
                KeShiDM = s.PAIBANKSDM,
                YiShengDM = s.PAIBANYSGH,
                GuaHaoLB = int.Parse(s.PAIBANGHLB),
                GuaHaoXH = s.HAOYUANSYXH.ToString(),
                GuaHaoBC = s.HAOYUANSYSJ.ToString(),
                RiQi = s.HAOYUANSYRQ

            }).ToList();

        }


        /// <summary>
        /// Same day query as the single-argument overload, optionally limited to a comma-separated
        /// list of schedule IDs.
        /// </summary>
        public static List<I_MenZhenHY> GetUsedRegNum(string date, string schedulingId)
        {

            DBAccessor db = new DBAccessor("ZJHIS");
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" SELECT  * from V_GUAHAOYSYHYXX_MCP A ");
            // Compares the formatted date as text, so the argument must match yyyy-mm-dd exactly,
            // zero padding included.
            strSql.Append(" WHERE TO_char(HAOYUANSYRQ,'yyyy-mm-dd') = :PARM_DATE ");
            List<System.Data.Common.DbParameter> dpm = new List<System.Data.Common.DbParameter>()
            {
                 db.CreateParameter(":PARM_DATE", System.Data.DbType.AnsiString, date, System.Data.ParameterDirection.Input)
            };

            // A null list is treated as empty; each ID is trimmed of spaces and single quotes and
            // bound as its own parameter, e.g. "'A1', 'B2'" gives :PARM_PAIBANID0 = A1 and
            // :PARM_PAIBANID1 = B2.
            string[] ids = (schedulingId ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> paramNames = new List<string>();
            for (int i = 0; i < ids.Length; i++)
            {
                paramNames.Add(":PARM_PAIBANID" + i);
                dpm.Add(db.CreateParameter(":PARM_PAIBANID" + i, System.Data.DbType.AnsiString, ids[i].Trim().Trim('\''), System.Data.ParameterDirection.Input));
            }
            // With no IDs no IN clause is added, so every used slot on that date is returned.
            if (paramNames.Count > 0)
                strSql.Append(string.Format(" AND A.PAIBANID IN ({0})", string.Join(",", paramNames)));
            IList<Brivivia.CSPAdapter.Entity.DBEntity_MivaNia.Db_GuaHaoYSYHYXX> result = db.ExecuteList<Brivivia.CSPAdapter.Entity.DBEntity_MivaNia.Db_GuaHaoYSYHYXX>(strSql.ToString(), dpm.ToArray());
            // Both schedule ID fields get the same PAIBANID, and RiQi is cut to its date part by
            // Convert.ToDateTime(...).Date.
            return result.Select(s => new I_MenZhenHY()
            {
                YiZhouPBID = s.PAIBANID,
                DangTianPBID = s.PAIBANID,
                KeShiDM = s.PAIBANKSDM,
                YiShengDM = s.PAIBANYSGH,
                GuaHaoLB = int.Parse(s.PAIBANGHLB),
                GuaHaoXH = s.HAOYUANSYXH,
                GuaHaoBC = s.HAOYUANSYSJ,
                RiQi = Convert.ToDateTime(s.HAOYUANSYRQ).Date

            }).ToList();
        }

        /// <summary>
        /// Returns the used slots of one schedule ID, filling only the schedule ID, time and
        /// sequence fields.
        /// </summary>
        public static List<I_MenZhenHY> GetUsedRegNumd(string id)
        {

            DBAccessor db = new DBAccessor("ZJHIS");
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" SELECT  * from V_GUAHAOYSYHYXX_MCP A ");
            strSql.Append(" WHERE A.PAIBANID = :PARM_PAIBANID");

            List<System.Data.Common.DbParameter> dpm = new List<System.Data.Common.DbParameter>()
            {
                 db.CreateParameter(":PARM_PAIBANID", System.Data.DbType.AnsiString, id, System.Data.ParameterDirection.Input)
            };

            IList<Db_GuaHaoYSYHYXX> result = db.ExecuteList<Db_GuaHaoYSYHYXX>(strSql.ToString(), dpm.ToArray());
            return result.Select(s => new I_MenZhenHY()
            {
                YiZhouPBID = s.PAIBANID,
                GuaHaoBC = s.HAOYUANSYSJ,
                GuaHaoXH = s.HAOYUANSYXH,

            }).ToList();

        }

        /// <summary>
        /// Builds one pending bill from prescription and exam items that have no ShouFeiID yet,
        /// grouped into one detail line per accounting code; the visit list must be non-empty when
        /// any such item exists, because the patient name is read from its first entry.
        /// </summary>
        public static List<I_MenZhenSF> PackMenZhenYjsxx(List<MediMCP.Entity.General.I_MenZhenCF> bingRenCfxx,
            List<MediMCP.Entity.General.I_MenZhenYJ> bingRenYjxx, List<I_MenZhenJZJL> bingRenJzxx, List<I_MenZhenSF> bingRenBills)
        {
            List<MediMCP.Entity.General.I_MenZhenSFMX> hisBillDetail = null;
            //费用明细 - 药品
            if (bingRenCfxx != null && bingRenCfxx.Count > 0)
            {
                // Items with the same code and name are summed, e.g. two uncharged drug lines of
                // 10 and 5 under one code give one detail of 15.
                var drugs = from d in bingRenCfxx.Where(w => string.IsNullOrEmpty(w.ShouFeiID))
                            group d by new { d.YaoPinGLDM, d.YaoPinGLMC } into g
                            select new
                            {
                                drugsLargeProCode = g.Key.YaoPinGLDM,
                                drugsLargeProName = g.Key.YaoPinGLMC,
                                drugsAmount = g.Sum(x => x.JinE)
                            };
                // Card number and visit ID come from the first prescription row, not from each
                // grouped item.
                hisBillDetail = drugs.Select(s => new I_MenZhenSFMX()
                {
                    JiuZhenKH = bingRenCfxx.FirstOrDefault().JiuZhenKH,
                    JiuZhenJLID = bingRenCfxx.FirstOrDefault().JiuZhenJLID,
                    BingRenXM = bingRenJzxx.FirstOrDefault().BingRenXM, //病人姓名
                    HeSuanDM = s.drugsLargeProCode,
                    HeSuanMC = s.drugsLargeProName,
                    JieSuanJE = s.drugsAmount,

                }).ToList();
            }
            //费用明细 - 医疗
            if (bingRenYjxx != null && bingRenYjxx.Count > 0)
            {
                var clinics = from d in bingRenYjxx.Where(w => string.IsNullOrEmpty(w.ShouFeiID))
                              group d by new { d.ZhenLiaoGLDM, d.ZhenLiaoGLMC } into g
                              select new
                              {
                                  clinicLargeProCode = g.Key.ZhenLiaoGLDM,
                                  clinicLargeProName = g.Key.ZhenLiaoGLMC,
                                  clinicAmount = g.Sum(x => x.JinE)
                              };
                // This query stays deferred until the ToList or Union below runs it.
                var hisBillDetailTwo = clinics.Select(s => new I_MenZhenSFMX()
                {
                    JiuZhenKH = bingRenYjxx.FirstOrDefault().JiuZhenKH,
                    JiuZhenJLID = bingRenYjxx.FirstOrDefault().JiuZhenJLID,
                    BingRenXM = bingRenJzxx.FirstOrDefault().BingRenXM, //病人姓名
                    HeSuanDM = s.clinicLargeProCode,
                    HeSuanMC = s.clinicLargeProName,
                    JieSuanJE = s.clinicAmount,

                });
                // The first non-empty source starts the detail list; otherwise Union appends the
                // exam details, dropping any items the I_MenZhenSFMX equality treats as
                // duplicates.
                if (hisBillDetail == null)
                    hisBillDetail = hisBillDetailTwo.ToList();
                else
                    hisBillDetail = hisBillDetail.Union(hisBillDetailTwo).ToList();
            }
            //费用信息
            if (hisBillDetail != null && hisBillDetail.Count > 0)
            {
                // When uncharged details exist, one summary bill replaces the caller's bill list
                // completely instead of adding to it.
                List<I_MenZhenSF> bingRenBillZezlist = new List<I_MenZhenSF>();
                // Total and self-paid amounts are both the sum of all detail amounts, e.g. drug 15
                // plus exam 20 gives 35 for each, and both status fields get 0 from
                // GetChargeStatus.
                I_MenZhenSF bill_ze = new I_MenZhenSF()
                {
                    JiuZhenKH = bingRenJzxx.FirstOrDefault().JiuZhenKH,
                    JiuZhenJLID = bingRenJzxx.FirstOrDefault().JiuZhenJLID.ToString(),//病人就诊记录ID
                    ShouFeiID = "",//唯一流水号
                    BingRenXM = bingRenJzxx.FirstOrDefault().BingRenXM,
                    FeiYongLBDM = "",//用来判断费用类别的代码
                    FeiYongLBMC = "",
                    FeiYongXZDM = "",
                    FeiYongXZMC = "",//费用性质
                    FeiYongZE = hisBillDetail.Sum(s => s.JieSuanJE),//费用总额
                    ShouFeiJE = hisBillDetail.Sum(s => s.JieSuanJE),//自费金额
                    ZhiFuZT = GetChargeStatus("PreCharge"),//0
                    ZhuangTai = GetChargeStatus("PreCharge")
                };
                bill_ze.MenZhenSFMXList = new List<I_MenZhenSFMX>();
                bill_ze.MenZhenSFMXList = hisBillDetail;
                bingRenBillZezlist.Add(bill_ze);
                // Only the local parameter is reassigned; the list object the caller passed in is
                // not modified.
                bingRenBills = bingRenBillZezlist;
            }
            // With no uncharged items the incoming bill list is returned as it was, null included.
            return bingRenBills;
        }



        /// <summary>
        /// 获取病人就诊疾病信息
        /// </summary>
        /// <returns></returns>
        public static List<MediMCP.Entity.General.I_MenZhenJBXX> PackMenZhenJbxx(List<MediMCP.Entity.General.I_MenZhenJBXX> bingRenJbxx, List<MediMCP.Entity.General.I_MenZhenJZJL> bingRenJzxx,
            string dynamicSql, List<System.Data.Common.DbParameter> DbPara)
        {
            // Runs caller-supplied SQL; DbPara must not be null because ToArray is called on it.
            DBAccessor db = new DBAccessor("ZJHIS");
            IList<Db_BingRenJBXX> hisJbList = db.ExecuteList<Db_BingRenJBXX>(dynamicSql, DbPara.ToArray());
            // An empty result returns the incoming list unchanged, so earlier data survives a
            // query that finds nothing.
            if (hisJbList.Count > 0)
            {
                // The record ID joins visit sequence, diagnosis sequence and the ZHONGXIYBZ flag
                // with no separator, e.g. 123, 2 and 1 give "12321"; the card number is taken from
                // the first visit record, which must exist.
                bingRenJbxx = hisJbList.Select(s => new I_MenZhenJBXX()
                {
                    JiuZhenJLID = s.JIUZHENXH.ToString(),
                    JiuZhenKH = bingRenJzxx.FirstOrDefault().JiuZhenKH,

                    BingRenJBXXID = s.JIUZHENXH.ToString() + s.ZHENDUANXH.ToString() + s.ZHONGXIYBZ.ToString(),//	病人就诊记疾病信息ID
                    JiBingDM = s.ZHENDUANDM,
                    JiBingICD = s.ICD10M,
                    JiBingMC = s.ZHENDUANMC,
                    JiBingMS = s.ZHENDUANMS

                }).ToList();
            }

            return bingRenJbxx;

        }
        /// <summary>
        /// 获取就诊信息
        /// </summary>
        /// <returns></returns>
        public static List<I_MenZhenJZJL> PackMenZhenJzxx(List<I_MenZhenJZJL> bingRenJzxx, string dynamicSql, List<System.Data.Common.DbParameter> DbPara)
        {
            // Runs caller-supplied SQL and maps each visit row to I_MenZhenJZJL; DbPara must not
            // be null.
            DBAccessor db = new DBAccessor("ZJHIS");
            IList<Db_BingRenJZXX> result = db.ExecuteList<Db_BingRenJZXX>(dynamicSql, DbPara.ToArray());
            // With no rows the incoming list is returned unchanged.
            if (result.Count > 0)
            {
                // An empty infectious-disease flag becomes 0, while a non-numeric one makes
                // int.Parse throw for the whole batch.
                bingRenJzxx = result.Select(s => new I_MenZhenJZJL()
                {
                    JiuZhenJLID = s.JIUZHENID.ToString(),	//门诊号	yes
                    JiuZhenKH = s.JIUZHENKH,	//就诊卡号	yes
                    BingRenXM = s.BINGRENXM,	//病人姓名	yes
                    JiuZhenRQ = s.JIUZHENRQ,	//发生门诊日期	yes
                    JiuZhenKSDM = s.JIUZHENKSDM,	//就诊科室代码	yes
                    JiuZhenKSMC = s.JIUZHENKSMC,	//就诊科室名称	yes
                    ZhuZhiYSDM = s.JIUZHENYSDM,	//首诊医生	yes
                    ZhuZhiYSMC = s.JIUZHENYSMC,	//首诊医生	yes
                    JiBingDM = s.JIBINGDM,	//疾病代码
                    JiBingMC = s.JIBINGMC,//疾病名称
                    TiZheng = s.TIZHENG,//体征
                    ZhuSu = s.ZHUSU,//主诉
                    LiChuangZD = s.LINCHUANGZD,//临床诊断
                    YiShengZT = s.YISHENGZT,//医生嘱托
                    ChuFuZhen = s.CHUFUZBZ.ToString(), //初复诊标志
                    ChuanRanBBZ = string.IsNullOrEmpty(s.CHUANRANBBZ)?0:int.Parse(s.CHUANRANBBZ), //传染病报告标志 0-否 1-是
                    GuaHaoID = s.GUAHAOID.ToString(),//挂号流水号
                }).ToList();
            }
            return bingRenJzxx;
        }
    }
}
