/*
 * Reads outpatient schedule and slot data from database views and turns it into I_TranPaiBanHY_Rep
 * lists, and separately writes a card-use record. GetTodayShiftPlan and GetWeekShiftPlan run
 * bound-parameter queries through DBAccessor for schedule rows and slot rows. They attach slots to
 * each schedule by YIZHOUPBID and fill in a default time range where a slot has none.
 * GetWeekShiftPlan and GetWeekShiftPlan2 first remove slots that match used-slot records, so
 * HaoYuans lists only the rest. GetWeekShiftPlan2 builds its slot list itself from '^'-separated
 * number lists through DBVisitor, taking time ranges from v_houzhensj_mcp.
 */
using MediMCP.Entity.General;
using MediMCP.Enum_Define;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.Common;
using Brivivia.CSPAdapter.Entity;
using Brivivia.CSPAdapter.Entity.DBEntity_MenZhen;
using Brivivia.CSPAdapter.ORM;
using SWSoft.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Brivivia.CSPAdapter.BizMenZhen
{
    public partial class BasicMethod
    {
        public string LabClass { get; set; }

        /// <summary>
        /// Each instance reads LabClass once, at construction; later reads of the property do not
        /// consult configuration again.
        /// </summary>
        public BasicMethod()
        {
            LabClass = ToolMethod.ConfigValue("LabClass", "11");
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil; a null input stays null, and concatenation then adds it as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 保存卡与就诊记录对照
        /// </summary>
        public static void SaveYongKJL(string jiuZhenKH, string yongKaHJ, string keShiMC = "", string feiYongLBDM = "0100", string yongKaQD = "0401")
        {
            // All work is inside one try, so a failed lookup or insert is only logged; callers get
            // no exception and no result that tells success from failure.
            try
            {
                // Nothing is queried when the SaveYKJL switch is off or the card number is null,
                // empty or whitespace.
                if (!SaveYKJL || string.IsNullOrWhiteSpace(jiuZhenKH))
                {
                    return;
                }
                DBAccessor dbaccessor = new DBAccessor("ZJHIS");
                // Only patients with a non-null ejiankangkh are found; if several rows match
                // jiuzhenkh, only the first row's name and card value are used.
                System.Data.DataTable dt = dbaccessor.ExecuteStoreQuery("select xingming DataCol01,ejiankangkh DataCol02 from gy_bingrenxx where jiuzhenkh='" + EscapeSql(jiuZhenKH) + "' and ejiankangkh is not null ");
                if (dt == null || dt?.Rows.Count == 0) { return; }
                string xingMing = Convert.ToString(dt.Rows[0]["DataCol01"]);
                string jianKangKH = Convert.ToString(dt.Rows[0]["DataCol02"]);
                // The key comes from seq_JIANKANGKYKSB.nextval and XITONGBS is fixed to 'DDJY';
                // selecting from dual yields exactly one inserted row, and the optional arguments
                // go in as text with their defaults "", "0100" and "0401" when omitted.
                string strSql = "insert into JIANKANGKYKSB(JIANKANKYKSBID,XITONGBS,BINGRENXM,JIUZHENKH,JIANKANGKEWM,KESHIMC,FEIYONGLBDM,YONGKAHJ,YONGKAQD) ";
                strSql += "select seq_JIANKANGKYKSB.nextval,'DDJY','" + EscapeSql(xingMing) + "','" + EscapeSql(jiuZhenKH) + "','" + EscapeSql(jianKangKH) + "','" + EscapeSql(keShiMC) + "','" + EscapeSql(feiYongLBDM) + "','" + EscapeSql(yongKaHJ) + "','" + EscapeSql(yongKaQD) + "' from dual ";
                dbaccessor = new DBAccessor("ZJHIS");
                dbaccessor.ExecuteNonQuery(strSql);
            }
            catch (Exception ex)
            {
                LogUnitOSP.Error("保存电子健康卡用卡记录异常:" + LogUtils.GetDetailException(ex));
            }
        }


        /// <summary>
        /// 获取当日排班数据
        /// </summary>
        /// <param name="Ac">传入的对象</param>
        /// <param name="req">获取门诊排班请求对象(科室码为necessary,医生码为选填，如果要获取科室所有医生的排班资料，医生码传*)</param>
        /// <returns>门诊当日排班资料</returns>
        public static List<I_TranPaiBanHY_Rep> GetTodayShiftPlan(AdapterContext_HisDb Ac, I_TranPaiBanHY_Req req)
        {
            var db = new DBAccessor("ZJHIS");
            var result = new List<I_TranPaiBanHY_Rep>();


            var ListDbParm = new List<DbParameter>();
            // ":PARM_KESHIID" carries req.KeShiDM into both queries as a bound value, so no
            // quoting is needed for it.
            ListDbParm.Add(db.CreateParameter(":PARM_KESHIID", DbType.AnsiString, req.KeShiDM, ParameterDirection.Input));


            string yyxxSql = string.Empty;
            string pbxxSql = string.Empty;

            // An empty YiShengDM or "*" returns every row for the KeShiDM; any other value adds
            // :PARM_YISHENGID and narrows both queries to that doctor column.
            if (string.IsNullOrEmpty(req.YiShengDM) || req.YiShengDM == "*")
            {
                // Slot rows are limited to PAIBANLX='2' and YUYUELXDM other than 5 in both
                // branches.
                yyxxSql = @" SELECT * FROM V_YIYUANGHHYXX_MCP WHERE PAIBANLX='2' AND YUYUELXDM!=5  AND YIZHOUKSDM=:PARM_KESHIID ";
                pbxxSql = @" SELECT * FROM V_YIYUANDTPBXX_MCP  WHERE DANGTIANKSDM=:PARM_KESHIID ";
            }
            else
            {
                ListDbParm.Add(db.CreateParameter(":PARM_YISHENGID", DbType.AnsiString, req.YiShengDM, ParameterDirection.Input));
                yyxxSql = @" SELECT * FROM V_YIYUANGHHYXX_MCP WHERE PAIBANLX='2' AND YUYUELXDM!=5  AND YIZHOUKSDM=:PARM_KESHIID AND YIZHOUYSDM=:PARM_YISHENGID ";
                pbxxSql = @" SELECT * FROM V_YIYUANDTPBXX_MCP  WHERE DANGTIANKSDM=:PARM_KESHIID AND DANGTIANYSDM=:PARM_YISHENGID ";

            }
            // Both queries get the same parameter array because both shapes in each branch use
            // exactly the same placeholders.
            var listYyxx = db.ExecuteList<Db_YiYuanGHHYXX>(yyxxSql, ListDbParm.ToArray());
            var listPbxx = db.ExecuteList<Db_YiYuanDTPBXX>(pbxxSql, ListDbParm.ToArray());

            // One item per row of V_YIYUANDTPBXX_MCP; a schedule row with no matching slot row
            // still appears, with an empty HaoYuans list.
            foreach (var pbxx in listPbxx)
            {
                // Total and remaining counts both copy DANGTIANSWXH/DANGTIANXWXH unchanged, and
                // the TZZT flag is 1 only when that count is -1. ZhenLiaoFei adds ZHENLIAOJSF to
                // ZHENLIAOFEI, e.g. 10 and 2 give 12 while ZhenLiaoJSF keeps 2. A slot without
                // JIUZHENSJD gets 08:00-12:00 when GUAHAOBC is "1" and 14:00-17:30 otherwise.
                result.Add(new I_TranPaiBanHY_Rep()
                {
                    PaiBanLX = (int)HaoYuanLX.Day,
                    YiZhouPBID = pbxx.YIZHOUPBID.ToString(),
                    GuaHaoLB = pbxx.DANGTIANPBLBDM.ToString(),
                    JiuZhenDD = pbxx.GUAHAOKSWZMC,
                    KeShiDM = pbxx.DANGTIANKSDM,
                    KeShiMC = pbxx.DANGTIANKSMC,
                    PaiBanRQ = Convert.ToDateTime(pbxx.DANGTIANPBRQ).Date,
                    ShangWuHYZS = pbxx.DANGTIANSWXH,
                    ShangWuHYSYS = pbxx.DANGTIANSWXH,
                    ShangWuTZZT = pbxx.DANGTIANSWXH == -1 ? 1 : 0,
                    XiaWuHYZS = pbxx.DANGTIANXWXH,
                    XiaWuHYSYS = pbxx.DANGTIANXWXH,
                    XiaWuTZZT = pbxx.DANGTIANXWXH == -1 ? 1 : 0,
                    YiShengDM = pbxx.DANGTIANYSDM,
                    YiShengXM = pbxx.DANGTIANYSXM,
                    ZhenLiaoFei = pbxx.ZHENLIAOFEI + pbxx.ZHENLIAOJSF,
                    ZhenLiaoJSF = pbxx.ZHENLIAOJSF,
                    DangTianPBID = pbxx.DANGTIANPBID.ToString(),
                    HaoYuans = listYyxx.Where(w => w.YIZHOUPBID == pbxx.YIZHOUPBID).Select(s => new V_HaoYuan()
                    {
                        GuaHaoBC = s.GUAHAOBC,
                        GuaHaoXH = s.GUAHAOXH.ToString(),
                        JiuZhenRQ = Convert.ToDateTime(pbxx.DANGTIANPBRQ).Date,
                        RiQi = Convert.ToDateTime(pbxx.DANGTIANPBRQ).Date,
                        JiuZhenSJFW = string.IsNullOrEmpty(s.JIUZHENSJD) ? (s.GUAHAOBC == "1" ? "08:00-12:00" : "14:00-17:30") : s.JIUZHENSJD,
                    }).ToList()
                });
            }
            return result;
        }

        /// <summary>
        /// 获取近七天的排班数据
        /// </summary>
        /// <param name="Ac">传入的对象</param>
        /// <param name="req">获取门诊排班请求对象(科室码为necessary,医生码为选填，如果要获取科室所有医生的排班资料，医生码传*)</param>
        /// <returns>门诊近七天的排班资料</returns>
        public static List<I_TranPaiBanHY_Rep> GetWeekShiftPlan(AdapterContext_HisDb Ac, I_TranPaiBanHY_Req req)
        {


            #region 查HIS近一天的挂号信息


            var db = new DBAccessor("ZJHIS");
            var ListDbParm = new List<DbParameter>();
            // Reads used-slot records whose JIUZHENSJ falls within the last day before the
            // database's current time or later, across every department; the loop below keeps only
            // those dated after today.
            string yygh_hyxx_Sql = @" select * from v_YGUAHAOHYXX_mcp where JIUZHENSJ>sysdate-1";
            // ListDbParm is still empty here, so this query runs with no bind values; the
            // parameters are added only after it, which keeps this query free of placeholders it
            // doesn't use.
            IList<DB_YGHHYXX> db_YGHHYXXList = db.ExecuteList<DB_YGHHYXX>(yygh_hyxx_Sql, ListDbParm.ToArray());
            #endregion
            #region 查HIS近七天的排班信息数据


            List<I_TranPaiBanHY_Rep> result = new List<I_TranPaiBanHY_Rep>();


            // From here on ListDbParm carries KeShiDM, and in the second branch YiShengDM, for the
            // two queries below.
            ListDbParm.Add(db.CreateParameter(":PARM_KESHIID", DbType.AnsiString, req.KeShiDM, ParameterDirection.Input));


            string yyxxSql = string.Empty;
            string pbxxSql = string.Empty;

            // Same empty-or-"*" rule as GetTodayShiftPlan, but the schedule rows now come from the
            // weekly view.
            if (string.IsNullOrEmpty(req.YiShengDM) || req.YiShengDM == "*")
            {
                yyxxSql = @" SELECT * FROM V_YIYUANGHHYXX_MCP WHERE PAIBANLX='2' AND YUYUELXDM!=5  AND YIZHOUKSDM=:PARM_KESHIID ";
                // SCHEDULINGDATE is stored as text, parsed with YYYY-MM-DD HH24:MI:SS and kept
                // only when it lies after the database's current time.
                pbxxSql = @" SELECT * FROM V_YIYUANYZPBXX_MCP WHERE TO_DATE(SCHEDULINGDATE,'YYYY-MM-DD HH24:MI:SS')>SYSDATE  AND YIZHOUKSDM=:PARM_KESHIID ";
            }
            else
            {
                ListDbParm.Add(db.CreateParameter(":PARM_YISHENGID", DbType.AnsiString, req.YiShengDM, ParameterDirection.Input));
                yyxxSql = @" SELECT * FROM V_YIYUANGHHYXX_MCP WHERE PAIBANLX='2' AND YUYUELXDM!=5  AND YIZHOUKSDM=:PARM_KESHIID AND YIZHOUYSDM=:PARM_YISHENGID ";
                pbxxSql = @" SELECT * FROM V_YIYUANYZPBXX_MCP WHERE TO_DATE(SCHEDULINGDATE,'YYYY-MM-DD HH24:MI:SS')>SYSDATE  AND YIZHOUKSDM=:PARM_KESHIID AND YIZHOUYSDM=:PARM_YISHENGID ";

            }
            //医院挂号关系数据
            var listYyxx = db.ExecuteList<Db_YiYuanGHHYXX>(yyxxSql, ListDbParm.ToArray());
            //移除已挂号的号源
            // Only bookings after today count: the plan's dates run from tomorrow.
            foreach (var item in db_YGHHYXXList.Where(o => o.JIUZHENSJ.Date > DateTime.Today))
            {
                // A used record matches a slot when GUAHAOXH as text, GUAHAOBC, YIZHOUPBID against
                // PAIBANID and YIZHOUYSDM against GUAHAOYSGH all agree; only the first match is
                // removed, so each used record takes away at most one slot.
                var plsj = listYyxx.Where(o => o.GUAHAOXH.ToString() == item.GUAHAOXH
                                          && o.GUAHAOBC == item.GUAHAOBC.ToString()
                                          && o.YIZHOUPBID == item.PAIBANID
                                          && o.YIZHOUYSDM == item.GUAHAOYSGH
                                         ).FirstOrDefault();//获取排班时段信息
                if (plsj != null)
                {
                    listYyxx.Remove(plsj);//移除已用号数据
                }
            }
            //医院排班明细数据
            IList<Db_YiYuanYZPBXX> listPbxx = db.ExecuteList<Db_YiYuanYZPBXX>(pbxxSql, ListDbParm.ToArray());
            // Each weekly schedule row becomes one response item with PaiBanLX set to Week.
            foreach (var item in listPbxx)
            {
                // Convert.ToDateTime throws on text it cannot read, which ends the whole call.
                DateTime schedulingDate = Convert.ToDateTime(item.SCHEDULINGDATE);//排班时间
                // The morning and afternoon slots are '^' lists; their counts are the slot totals.
                int shangWuHYS = (item.YIZHOUSWXH ?? string.Empty).Split(new[] { '^' }, StringSplitOptions.RemoveEmptyEntries).Length;
                // For "1^2^3" the count is 3; empty parts are dropped, so "1^^2^" gives 2 and a
                // null list gives 0.
                int xiaWuHYS = (item.YIZHOUXWXH ?? string.Empty).Split(new[] { '^' }, StringSplitOptions.RemoveEmptyEntries).Length;
                // Totals and remaining counts both use the list counts and are not reduced by the
                // removal above; only HaoYuans reflects it. The stop flags test
                // YIZHOUSWZGXH/YIZHOUXWZGXH for -1, not the lists. int.Parse on YIZHOUXQ throws
                // for non-numeric text. A slot without JIUZHENSJD gets 08:00-11:30 for GUAHAOBC
                // "1" and 13:30-16:30 otherwise.
                result.Add(new I_TranPaiBanHY_Rep()
                {
                    PaiBanLX = (int)HaoYuanLX.Week,
                    YiZhouPBID = item.YIZHOUPBID.ToString(),
                    XingQi = int.Parse(item.YIZHOUXQ.ToString()),
                    GuaHaoLB = item.YIZHOUPBLBDM.ToString(),
                    JiuZhenDD = item.GUAHAOKSWZMC,
                    KeShiDM = item.YIZHOUKSDM,
                    KeShiMC = item.YIZHOUKSMC,
                    PaiBanRQ = schedulingDate.Date,
                    ShangWuHYZS = shangWuHYS,
                    ShangWuHYSYS = shangWuHYS,
                    ShangWuTZZT = item.YIZHOUSWZGXH == -1 ? 1 : 0,
                    XiaWuHYZS = xiaWuHYS,
                    XiaWuHYSYS = xiaWuHYS,
                    XiaWuTZZT = item.YIZHOUXWZGXH == -1 ? 1 : 0,
                    YiShengDM = item.YIZHOUYSDM,
                    YiShengXM = item.YIZHOUYSXM,
                    ZhenLiaoFei = item.ZHENLIAOFEI + item.ZHENLIAOJSF,
                    ZhenLiaoJSF = item.ZHENLIAOJSF,
                    HaoYuans = listYyxx.Where(w => w.YIZHOUPBID == item.YIZHOUPBID).Select(s => new V_HaoYuan()
                    {
                        GuaHaoBC = s.GUAHAOBC,
                        GuaHaoXH = s.GUAHAOXH.ToString(),
                        JiuZhenRQ = schedulingDate,
                        RiQi = schedulingDate,
                        JiuZhenSJFW = string.IsNullOrEmpty(s.JIUZHENSJD) ? (s.GUAHAOBC == "1" ? "08:00-11:30" : "13:30-16:30") : s.JIUZHENSJD
                    }).ToList()
                });
            }
            #endregion
            return result;
        }


        /// <summary>
        /// 科室排班接口
        /// </summary>
        /// <returns></returns>
        public static List<I_TranPaiBanHY_Rep> GetWeekShiftPlan2(I_TranPaiBanHY_Req req)
        {
            // Only slots used after today count: the plans below are for the coming week.
            string YYGH_HYXX_SQL = @" SELECT  * from V_GUAHAOYSYHYXX_MCP A  where PAIBANKSDM='" + EscapeSql(req.KeShiDM) + "' AND TO_CHAR(HAOYUANSYRQ,'yyyy-mm-dd') > TO_CHAR(SYSDATE,'yyyy-mm-dd')";


            List<I_TranPaiBanHY_Rep> result = new List<I_TranPaiBanHY_Rep>();
            // Runs through DBVisitor and returns a raw DataTable, so every column below is read by
            // name and converted by hand.
            DataTable yyghHyxxDt = DBVisitor.ExecuteTable(YYGH_HYXX_SQL);


            string pbxxSql = string.Empty;

            // With no YiShengDM or "*", only rows with a null YIZHOUYSDM and YIZHOUPBLBDM=1 are
            // taken; a named doctor takes all rows for that YIZHOUYSDM.
            if (string.IsNullOrEmpty(req.YiShengDM) || req.YiShengDM == "*")
            {
                pbxxSql = @" SELECT * FROM V_YIYUANYZPBXX_MCP   where YIZHOUYSDM is null and YIZHOUPBLBDM=1 and  YIZHOUKSDM='" + EscapeSql(req.KeShiDM) + "'";
            }
            else
            {
                pbxxSql = @" SELECT * FROM V_YIYUANYZPBXX_MCP   where YIZHOUKSDM='" + EscapeSql(req.KeShiDM) + "'" +
                    "AND YIZHOUYSDM='" + EscapeSql(req.YiShengDM) + "'";
            }
            DataTable pbxxDt = DBVisitor.ExecuteTable(pbxxSql);
            List<Db_YiYuanGHHYXX> ListYyghHyxx = new List<Db_YiYuanGHHYXX>();//医院预约的号源

            // Loaded once with no filter and then searched in memory with DataTable.Select for
            // every slot number.
            DataTable hzsjSj = DBVisitor.ExecuteTable(" select * from v_houzhensj_mcp");//后缀时间


            // First pass: expands each schedule row's morning and afternoon '^' lists into one
            // Db_YiYuanGHHYXX per slot number, with GUAHAOBC "1" for the morning list and "2" for
            // the afternoon.
            foreach (DataRow item in pbxxDt.Rows)
            {
                Db_YiYuanGHHYXX inData;
                if (!string.IsNullOrEmpty(item["YIZHOUSWXH"].ToString()))
                {
                    // Split keeps empty pieces, so "1^^2^" yields "1", "", "2" and ""; the
                    // IsNullOrEmpty checks below skip the empty ones.
                    string[] yzSwxh = item["YIZHOUSWXH"].ToString().Split('^');
                    foreach (string swxhItem in yzSwxh)//上午序号列表
                    {
                        inData = new Db_YiYuanGHHYXX();
                        inData.YIZHOUPBID = item["YIZHOUPBID"].ToString();
                        inData.YIZHOUYSDM = item["YIZHOUYSDM"].ToString();
                        inData.YIZHOUKSDM = item["YIZHOUKSDM"].ToString();
                        // JIUZHENSJD starts as the schedule row's own value and is replaced only
                        // when a range in v_houzhensj_mcp covers this number.
                        inData.JIUZHENSJD = item["JIUZHENSJD"].ToString();
                        DataRow[] dataRows;
                        // Rows without YIZHOUYSDM use ranges whose YISHENGID is null, others need
                        // the same YISHENGID; SHANGXIAWBZ=1 limits the search to morning ranges.
                        if (string.IsNullOrEmpty(item["YIZHOUYSDM"].ToString()))
                        {
                            //当无医生排班，后缀时间有值
                            dataRows = hzsjSj.Select("KESHIID='" + item["YIZHOUKSDM"].ToString() + "' and YISHENGID is null and SHANGXIAWBZ=1");
                        }
                        else
                        {
                            //当有医生排班，后缀时间有值
                            dataRows = hzsjSj.Select("KESHIID='" + item["YIZHOUKSDM"].ToString() + "' and YISHENGID='" + item["YIZHOUYSDM"].ToString() + "' and SHANGXIAWBZ=1");
                        }
                        foreach (DataRow hzsjItem in dataRows)//后缀时间列表数据
                        {
                            if (!string.IsNullOrEmpty(swxhItem))
                            {
                                // Both ends are inclusive: number 5 with QISHIGHXH 1 and
                                // JIESHUGHXH 10 takes KAISHISJ-JIESHUSJ from that range. The break
                                // keeps the first covering range, and decimal.Parse throws on
                                // non-numeric text.
                                if (decimal.Parse(hzsjItem["QISHIGHXH"].ToString()) <= decimal.Parse(swxhItem)
                                        && decimal.Parse(swxhItem) <= decimal.Parse(hzsjItem["JIESHUGHXH"].ToString()))
                                {
                                    inData.JIUZHENSJD = hzsjItem["KAISHISJ"].ToString() + "-" + hzsjItem["JIESHUSJ"].ToString();
                                    break;
                                }
                            }
                        }

                        // Only a non-empty piece is added, with its number parsed as decimal.
                        if (!string.IsNullOrEmpty(swxhItem))
                        {
                            inData.GUAHAOXH = decimal.Parse(swxhItem);
                            inData.GUAHAOBC = "1";
                            ListYyghHyxx.Add(inData);
                        }

                    }


                }


                // The afternoon list follows the same steps, using SHANGXIAWBZ=2 ranges and
                // GUAHAOBC "2".
                if (!string.IsNullOrEmpty(item["YIZHOUXWXH"].ToString()))
                {
                    string[] yzXwxh = item["YIZHOUXWXH"].ToString().Split('^');
                    foreach (string xwxhItem in yzXwxh)
                    {
                        inData = new Db_YiYuanGHHYXX();
                        inData.YIZHOUPBID = item["YIZHOUPBID"].ToString();
                        inData.YIZHOUYSDM = item["YIZHOUYSDM"].ToString();
                        inData.YIZHOUKSDM = item["YIZHOUKSDM"].ToString();
                        inData.JIUZHENSJD = item["JIUZHENSJD"].ToString();

                        DataRow[] dataRows;
                        if (string.IsNullOrEmpty(item["YIZHOUYSDM"].ToString()))
                        {
                            //当无医生排班，后缀时间有值
                            dataRows = hzsjSj.Select("KESHIID='" + item["YIZHOUKSDM"].ToString() + "' and YISHENGID is null and SHANGXIAWBZ=2");
                        }
                        else
                        {
                            //当有医生排班，后缀时间有值
                            dataRows = hzsjSj.Select("KESHIID='" + item["YIZHOUKSDM"].ToString() + "' and YISHENGID='" + item["YIZHOUYSDM"].ToString() + "' and SHANGXIAWBZ=2");
                        }
                        foreach (DataRow hzsjItem in dataRows)//后缀时间列表数据
                        {
                            if (!string.IsNullOrEmpty(xwxhItem))
                            {
                                if (decimal.Parse(hzsjItem["QISHIGHXH"].ToString()) <= decimal.Parse(xwxhItem)
                                        && decimal.Parse(xwxhItem) <= decimal.Parse(hzsjItem["JIESHUGHXH"].ToString()))
                                {
                                    inData.JIUZHENSJD = hzsjItem["KAISHISJ"].ToString() + "-" + hzsjItem["JIESHUSJ"].ToString();
                                    break;
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(xwxhItem))
                        {
                            inData.GUAHAOXH = decimal.Parse(xwxhItem);
                            inData.GUAHAOBC = "2";
                            ListYyghHyxx.Add(inData);
                        }

                    }
                }


            }


            // Second pass: each used-slot row removes the first generated slot that agrees on
            // number text, HAOYUANSYSJ against GUAHAOBC, PAIBANID and PAIBANYSGH. Numbers are
            // compared as text, so "5" does not match "5.0". A null doctor column becomes empty
            // text on both sides, so no-doctor slots match used rows with an empty PAIBANYSGH.
            foreach (DataRow item in yyghHyxxDt.Rows)
            {
                var plsj = ListYyghHyxx.FirstOrDefault(o => o.GUAHAOXH.ToString() == item["HAOYUANSYXH"].ToString()
                                          && o.GUAHAOBC == item["HAOYUANSYSJ"].ToString()
                                          && o.YIZHOUPBID == item["PAIBANID"].ToString()
                                          && o.YIZHOUYSDM == item["PAIBANYSGH"].ToString()
                                         );
                if (plsj != null)
                {
                    ListYyghHyxx.Remove(plsj);
                }
            }


            // Third pass: one item per schedule row. The counts come from the YIZHOUSWZGXH,
            // ShangWuHYSYS, YIZHOUXWZGXH and XiaWuHYSYS columns via int.Parse, so a null or
            // non-numeric value throws.
            foreach (DataRow item in pbxxDt.Rows)
            {
                // DataRow lookup by name ignores case, so "schedulingdate" reads the
                // SCHEDULINGDATE column.
                DateTime schedulingDate = DateTime.Parse(item["schedulingdate"].ToString());



                // The stop flag is 1 only when the whole list text is exactly "0". A slot with no
                // time range shows 上午 for GUAHAOBC "1" and 下午 otherwise. HaoYuans holds only the
                // slots left after the second pass, matched by YIZHOUPBID.
                result.Add(new I_TranPaiBanHY_Rep()
                {
                    PaiBanLX = (int)HaoYuanLX.Week,
                    YiZhouPBID = item["YIZHOUPBID"].ToString(),
                    XingQi = int.Parse(item["YIZHOUXQ"].ToString()),
                    GuaHaoLB = item["YIZHOUPBLBDM"].ToString(),
                    JiuZhenDD = item["GUAHAOKSWZMC"].ToString(),
                    KeShiDM = item["YIZHOUKSDM"].ToString(),
                    KeShiMC = item["YIZHOUKSMC"].ToString(),
                    PaiBanRQ = schedulingDate.Date,
                    ShangWuHYZS = int.Parse(item["YIZHOUSWZGXH"].ToString()),
                    ShangWuHYSYS = int.Parse(item["ShangWuHYSYS"].ToString()),
                    ShangWuTZZT = item["YIZHOUSWXH"].ToString() == "0" ? 1 : 0,
                    XiaWuHYZS = int.Parse(item["YIZHOUXWZGXH"].ToString()),
                    XiaWuHYSYS = int.Parse(item["XiaWuHYSYS"].ToString()),
                    XiaWuTZZT = item["YIZHOUXWXH"].ToString() == "0" ? 1 : 0,
                    YiShengDM = item["YIZHOUYSDM"].ToString(),
                    YiShengXM = item["YIZHOUYSXM"].ToString(),
                    ZhenLiaoFei = decimal.Parse(item["ZHENLIAOFEI"].ToString()) + decimal.Parse(item["ZHENLIAOJSF"].ToString()),
                    ZhenLiaoJSF = decimal.Parse(item["ZHENLIAOJSF"].ToString()),
                    HaoYuans = ListYyghHyxx.Where(w => w.YIZHOUPBID == item["YIZHOUPBID"].ToString()).Select(s => new V_HaoYuan()
                    {
                        GuaHaoBC = s.GUAHAOBC,
                        GuaHaoXH = s.GUAHAOXH.ToString(),
                        JiuZhenRQ = schedulingDate,
                        RiQi = schedulingDate,
                        JiuZhenSJFW = string.IsNullOrEmpty(s.JIUZHENSJD) ? (s.GUAHAOBC == "1" ? "上午" : "下午") : s.JIUZHENSJD
                    }).ToList()
                });
            }
            return result;
        }
    }
}
