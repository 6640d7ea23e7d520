// BasicMethod's public calls as a caller uses them: fees, schedules, card-use records, look-ups,
// packing and files, against the seeded HIS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Brivivia.CSPAdapter.BizMenZhen;
using Brivivia.CSPAdapter.BizMenZhen.OSP;
using Brivivia.CSPAdapter.Entity;
using Brivivia.CSPAdapter.ORM;
using ICSharpCode.SharpZipLib.Zip;
using MediMCP.Entity.General;
using Xunit;
using JiaXing = Brivivia.CSPAdapter.Entity.DBEntity_JiaXingSDRYY;
using MivaNia = Brivivia.CSPAdapter.Entity.DBEntity_MivaNia;

namespace Backend.Tests
{
    public class BasicMethodTests : HisTest
    {
        /// <summary>
        /// Holds the connection to the seeded HIS database under the name ZJHIS.
        /// </summary>
        private static readonly DBAccessor Db = new DBAccessor("ZJHIS");

        private static Db_BingRenXX Patient(string card) => Db.ExecuteList<Db_BingRenXX>("SELECT * FROM V_BINGRENXX_MCP WHERE JIUZHENKH=:p0", Parameters(Db, card)).Single();

        /// <summary>
        /// Today's day plan id is "9" followed by the weekly plan id, as in the seeded data.
        /// </summary>
        private static Db_YiYuanDTPBXX DaySchedule(string clinic) => Db.ExecuteList<Db_YiYuanDTPBXX>("SELECT * FROM V_YIYUANDTPBXX_MCP WHERE DANGTIANPBID=:p0", Parameters(Db, "9" + Week(clinic, 0))).Single();

        /// <summary>
        /// These in-memory schedules carry fixed fees: the general schedule (category 1) 5 and 1,
        /// the expert schedule (category 2) 10.5 and 15.
        /// </summary>
        private static readonly JiaXing.Db_YiYuanDTPBXX JiaXingSchedule = new JiaXing.Db_YiYuanDTPBXX { ZHENLIAOFEIDM = "2005", ZHENLIAOFEI = 5, ZHENLIAOJSFDM = "2003", ZHENLIAOJSF = 1, DANGTIANPBLBDM = 1 };

        private static readonly MivaNia.Db_YiYuanDTPBXX ExpertSchedule = new MivaNia.Db_YiYuanDTPBXX { ZHENLIAOFEIDM = "2001", ZHENLIAOFEI = 10.5m, ZHENLIAOJSFDM = "2002", ZHENLIAOJSFGLDM = "21", ZHENLIAOJSF = 15, DANGTIANPBLBDM = 2 };

        [Fact]
        public void GetRegFees_gives_the_schedule_fees()
        {
            var none = new List<Db_BingRenGHXX>();
            using (var ac = new AdapterContext_HisDb())
            {
                RegFees fees = BasicMethod.GetRegFees(new I_MenZhenGH { JiuZhenRQ = DateTime.Today, GuaHaoLB = "2" }, ac, Patient("20000001"), DaySchedule("51"), none);
                // Seeded clinic-51 schedule: fee code 2001, consultation fee 10, registration fee
                // 15.
                Assert.Equal(2001, fees.ZHENLIAOFEIDM);
                Assert.Equal(10m, fees.ZHENLIAOFEIJE);
                Assert.Equal(15m, fees.ZHENLIAOJSFJE);

                Assert.Equal(10.5m, BasicMethod.GetRegFeesGH(new I_TranGuaHaoFK_Req { JiuZhenRQ = DateTime.Today.AddDays(1), YiShengDM = "1001" }, ac, Patient("20000001"), ExpertSchedule, none).ZHENLIAOFEIJE);
                Assert.Equal(1m, BasicMethod.GetRegFees_JiaXingSDRYY(new I_TranYuYueQH_Req { JiuZhenRQ = DateTime.Today.AddDays(1), GuaHaoLB = "1" }, ac, Patient("20000001"), JiaXingSchedule, none).ZHENLIAOJSFJE);

                // A fee with a fraction, in the list form.
                Db_YiYuanDTPBXX scaled = DaySchedule("51");
                // The 10.50 has a scale of two decimals; the list form must keep the fraction and
                // give 10.5.
                scaled.ZHENLIAOFEI = 10.50m;
                Assert.Equal(10.5m, BasicMethod.GetRegFees(new I_MenZhenGH { JiuZhenRQ = DateTime.Today, GuaHaoLB = "2" }, ac, new List<Db_BingRenXX> { Patient("20000001") }, new List<Db_YiYuanDTPBXX> { scaled }).ZHENLIAOFEIJE);
            }
        }

        [Fact]
        public void Fee_rules_for_holidays_the_elderly_discounts_and_repeat_registrations()
        {
            var none = new List<Db_BingRenGHXX>();
            var expert = new I_MenZhenGH { JiuZhenRQ = DateTime.Today, GuaHaoLB = "2" };
            using (var ac = new AdapterContext_HisDb())
            {
                // A holiday takes the fees of the day's general clinic (category 1) for registration types 1 and 3.
                var general = new I_MenZhenGH { JiuZhenRQ = DateTime.Today, GuaHaoLB = "1" };
                // The holiday row is deleted in finally by its name, so today is a holiday only
                // inside this block.
                Execute("INSERT INTO GYZD_RSGL_JJR (RQ, MINGCHENG) VALUES (:p0, '测试假日')", Day(0));
                try
                {
                    RegFees holiday = BasicMethod.GetRegFees(general, ac, Patient("20000001"), DaySchedule("51"), none);
                    // The holiday takes the general-clinic fees of 5 and 1 and fee group 21 in
                    // place of the expert's 10 and 15.
                    Assert.Equal(5m, holiday.ZHENLIAOFEIJE);
                    Assert.Equal(1m, holiday.ZHENLIAOJSFJE);
                    Assert.Equal(21, holiday.ZHENLIAOJSFGLDM);
                    Assert.Equal(21, BasicMethod.GetRegFees_JiaXingSDRYY(new I_TranYuYueQH_Req { JiuZhenRQ = DateTime.Today, GuaHaoLB = "1" }, ac, Patient("20000001"), JiaXingSchedule, none).ZHENLIAOJSFGLDM);
                    Assert.Equal(5m, BasicMethod.GetRegFees(general, ac, new List<Db_BingRenXX> { Patient("20000001") }, new List<Db_YiYuanDTPBXX> { DaySchedule("51") }).ZHENLIAOFEIJE);
                }
                finally
                {
                    Execute("DELETE FROM GYZD_RSGL_JJR WHERE MINGCHENG='测试假日'");
                }

                // An own-expense patient over 60 on a listed schedule category takes the elderly category (half price).
                Db_BingRenXX elderly = Patient("20000002");
                // Fee category "1" combined with the "#2#" category list and OwnRegGSPCategroy "1"
                // puts the patient in the elderly category.
                elderly.FEIYONGLB = "1";
                using (Setting("RegGSPCategory", "#2#"))
                using (Setting("OwnRegGSPCategroy", "1"))
                {
                    RegFees fees = BasicMethod.GetRegFees(expert, ac, elderly, DaySchedule("51"), none);
                    // Half of 10 is 5, so the 5 waived equals the 5 charged; half of 15 is 7.5.
                    Assert.Equal(1, fees.ZHENLIAOFEIYHLB);
                    Assert.Equal(5m, fees.ZHENLIAOFEIJE);
                    Assert.Equal(5m, fees.ZHENLIAOFEIYHJE);
                    Assert.Equal(7.5m, fees.ZHENLIAOJSFJE);
                }

                // The patient's own discount category: 0.8 of the consultation fee, the registration fee in full.
                Db_BingRenXX worker = Patient("20000001");
                // Discount category 2: 10 × 0.8 = 8, while the 15 stays.
                worker.BINGRENYHLBDM = 2;
                RegFees discount = BasicMethod.GetRegFees(expert, ac, worker, DaySchedule("51"), none);
                Assert.Equal(8m, discount.ZHENLIAOFEIJE);
                Assert.Equal(15m, discount.ZHENLIAOJSFJE);

                // One live registration already that day waives both fees.
                var repeat = new List<Db_BingRenGHXX> { new Db_BingRenGHXX { GUAHAOZFPB = 0, GUAHAOTHBZ = 0 } };
                using (Setting("AgainRegDeals", "1"))
                {
                    Assert.Equal(0m, BasicMethod.GetRegFees(expert, ac, Patient("20000001"), DaySchedule("51"), repeat).ZHENLIAOFEIJE);
                    Assert.Equal(0m, BasicMethod.GetRegFeesGH(new I_TranGuaHaoFK_Req { JiuZhenRQ = DateTime.Today }, ac, Patient("20000001"), ExpertSchedule, repeat).ZHENLIAOJSFJE);
                    // With no earlier registration the 15 is charged in full under the same
                    // setting.
                    Assert.Equal(15m, BasicMethod.GetRegFeesGH(new I_TranGuaHaoFK_Req { JiuZhenRQ = DateTime.Today }, ac, Patient("20000001"), ExpertSchedule, none).ZHENLIAOJSFJE);
                }
            }
        }

        [Fact]
        public void Schedules_of_today_and_the_week_with_their_free_slots()
        {
            var request = new I_TranPaiBanHY_Req { KeShiDM = "102", YiShengDM = "1002" };
            using (var ac = new AdapterContext_HisDb())
            {
                var today = BasicMethod.GetTodayShiftPlan(ac, request).Single();
                Assert.Equal("9" + Week("52", 0), today.DangTianPBID);
                // Clinic 52 has 10 morning slots. Its plan for day 3 offers 18 free slots.
                Assert.Equal(10, today.ShangWuHYZS);
                Assert.NotEmpty(today.HaoYuans);

                var week = BasicMethod.GetWeekShiftPlan(ac, request);
                Assert.Equal(7, week.Count);
                var plan = week.Single(p => p.YiZhouPBID == Week("52", 3));
                Assert.Equal(10, plan.ShangWuHYZS);
                Assert.Equal(18, plan.HaoYuans.Count);

                // Slot 5 of 51 is taken today only (booking 880001): next week's plan offers it.
                var nextWeek = BasicMethod.GetWeekShiftPlan(ac, new I_TranPaiBanHY_Req { KeShiDM = "101", YiShengDM = "1001" }).Single(p => p.YiZhouPBID == Week("51", 0));
                Assert.Contains(nextWeek.HaoYuans, h => h.GuaHaoBC == "1" && h.GuaHaoXH == "5");
            }
        }

        [Fact]
        public void SaveYongKJL_records_electronic_health_card_use()
        {
            // SaveYKJL is a private static flag, so it is switched on by reflection and reset in
            // finally; otherwise it would leak into other tests.
            FieldInfo enabled = typeof(BasicMethod).GetField("SaveYKJL", BindingFlags.Static | BindingFlags.NonPublic);
            enabled.SetValue(null, true);
            try
            {
                BasicMethod.SaveYongKJL("20000001", "门诊挂号", "内科");
            }
            finally
            {
                enabled.SetValue(null, false);
            }

            Assert.Equal("张三|EHC0000000000000001|门诊挂号|DDJY", Scalar("SELECT BINGRENXM || '|' || JIANKANGKEWM || '|' || YONGKAHJ || '|' || XITONGBS FROM JIANKANGKYKSB WHERE JIUZHENKH='20000001'"));
        }

        [Fact]
        public void Lookups_of_holidays_used_slots_waiting_patients_and_statuses()
        {
            // Day 3 is seeded as a holiday; day 2 is not.
            Assert.True(BasicMethod.GetHoliday(DateTime.Today.AddDays(3)));
            Assert.False(BasicMethod.GetHoliday(DateTime.Today.AddDays(2)));

            Assert.Contains(BasicMethod.GetPersonUsedRegRows(Day(0), "110101199003150017", "20000001"), r => r.HAOYUANSYXH == "5");
            Assert.Contains(BasicMethod.GetUsedRegNum(Day(0)), u => u.YiShengDM == "1001" && u.GuaHaoXH == "5");
            // Plan ids go in as a quoted SQL list; an empty list still returns rows.
            Assert.Contains(BasicMethod.GetUsedRegNum(Day(0), "'" + Week("51", 0) + "'"), u => u.GuaHaoXH == "5" && u.RiQi == DateTime.Today);
            Assert.NotEmpty(BasicMethod.GetUsedRegNum(Day(0), string.Empty));
            Assert.Contains(BasicMethod.GetUsedRegNumd(Week("51", 0)), u => u.GuaHaoXH == "5" && u.GuaHaoBC == "1");

            string guaHaoID = (string)Out(new OSPMenZhen().GuaHaoFkHis4(Json(new
            {
                JiuZhenKH = "20000002", BingRenXM = "李四", JiuZhenRQ = Day(0), GuaHaoBC = "2", YiZhouPBID = Week("52", 0), DangTianPBID = "9" + Week("52", 0), KeShiDM = "102",
                DingDanHao = "BM-DD1", MenZhenJYLS = new { JinE = 25, LaiYuan = 1, ShangHuDDH = "SH-BM-DD1", DingDanHao = "BM-DD1" }
            })))["GuaHaoID"];
            // A registration sent without a doctor must show up among the patients waiting without
            // one.
            Assert.Contains(BasicMethod.GetCurrNoDoctorRegNum(Day(0), "102", "0"), r => r.GUAHAOID == guaHaoID && r.BINGRENXM == "李四");

            Assert.Equal(2, BasicMethod.GetChargeStatus("Charge"));
            Assert.Equal(3, BasicMethod.GetTakeDrugStatus(1));
            Assert.Equal("西药窗口", BasicMethod.GetDrugWindow("1", "西药窗口,成药窗口"));
            // The update changes nothing but must still count one row.
            Assert.Equal(1, BasicMethod.ModifyZhanYongHY("UPDATE GY_CANSHU SET BEIZHU = BEIZHU WHERE YINGYONGID='23' AND CANSHUID='SAT'"));

            new OSPMenZhen(); // gives DBVisitor its connection, as the service does
            BasicMethod.SetParms(new Dictionary<string, object> { { ":PARM_KH", "20000001" } });
            try
            {
                Assert.Equal("张三", SWSoft.Framework.DBVisitor.ExecuteTable("SELECT XINGMING FROM V_BINGRENXX_MCP WHERE JIUZHENKH=:PARM_KH").Rows[0][0]);
            }
            finally
            {
                // Cleared so that later DBVisitor calls do not carry :PARM_KH.
                BasicMethod.SetParms(new Dictionary<string, object>());
            }
        }

        [Fact]
        public void Packing_calls_build_bills_visits_and_fee_details()
        {
            var visit = new List<I_MenZhenJZJL> { new I_MenZhenJZJL { JiuZhenKH = "20000001", JiuZhenJLID = "300001", BingRenXM = "张三" } };
            var drugs = new List<I_MenZhenCF>
            {
                new I_MenZhenCF { YaoPinGLDM = "1", YaoPinGLMC = "西药费", JinE = 18.50m, JiuZhenKH = "20000001", JiuZhenJLID = "300001" },
                new I_MenZhenCF { YaoPinGLDM = "1", YaoPinGLMC = "西药费", JinE = 6.35m, JiuZhenKH = "20000001", JiuZhenJLID = "300001" }
            };
            var exams = new List<I_MenZhenYJ> { new I_MenZhenYJ { ZhenLiaoGLDM = "12", ZhenLiaoGLMC = "检查费", JinE = 120m, JiuZhenKH = "20000001", JiuZhenJLID = "300001" } };
            var bill = BasicMethod.PackMenZhenYjsxx(drugs, exams, visit, null).Single();
            // 18.50 + 6.35 + 120 = 144.85. The two drug rows share group 1 and make one line, and
            // the exam is the second line.
            Assert.Equal(144.85m, bill.FeiYongZE);
            Assert.Equal(2, bill.MenZhenSFMXList.Count);

            var visits = BasicMethod.PackMenZhenJzxx(null, "SELECT JIUZHENJLID JIUZHENID, JIUZHENKH, KESHIDM JIUZHENKSDM, JIUZHENSJ JIUZHENRQ FROM V_MENZHENJZJL_MCP WHERE JIUZHENKH=:p0", Parameters(Db, "20000001").ToList());
            Assert.Contains(visits, v => v.JiuZhenJLID == "300002" && v.JiuZhenKSDM == "102");

            string unpaidDrugs = "SELECT * FROM V_BINGRENMZCFXX_MCP WHERE JIUZHENXH=:p0";
            Assert.Equal(45.60m, BasicMethod.PackMenZhenCfxx_MivaNia(unpaidDrugs, Parameters(Db, "300002").ToList()).Single().ZongJinE);
            var drug = BasicMethod.DbToI_Details_Drugs2(null, Db.ExecuteList<MivaNia.Db_BingRenMZCFXX>(unpaidDrugs, Parameters(Db, "300002"))).Single();
            Assert.Equal(45.60m, drug.JinE);
            // The seeded drugs of visit 300002 are unpaid, so they carry no charge id.
            Assert.Equal(string.Empty, drug.ShouFeiID);

            IList<JiaXing.Db_BingRenYJXX> rows = null;
            // The raw rows come back through ref: two rows, 100 in all.
            var items = BasicMethod.PackMenZhenYjxx_JiaXingSDRYY(null, "SELECT * FROM V_BINGRENMZYJXX_MCP WHERE JIUZHENXH=:p0", Parameters(Db, "300002").ToList(), ref rows);
            Assert.Equal(100m, items.Sum(i => i.JinE));
            Assert.Equal(2, rows.Count);
        }

        [Fact]
        public void Lab_items_get_tube_and_blood_draw_lines()
        {
            var details = new List<I_MenZhenYJ> { new I_MenZhenYJ { ZhenLiaoGLDM = "11", ZhenLiaoDM = "6001", JiuZhenKH = "20000001", JiuZhenJLID = "300001", YiJiID = "600009" } };
            var rows = new List<MivaNia.Db_BingRenYJXX>
            {
                new MivaNia.Db_BingRenYJXX { ZHENLIAOGLDM = "11", ZHENLIAODM = "6001", DANJIA = "20", SHULIANG = "1", YANGBENLX = "O", ZHIXINGKSDM = "204", HUAYANFL = "1", HUAYANDBH = "H1" },
                new MivaNia.Db_BingRenYJXX { ZHENLIAOGLDM = "11", ZHENLIAODM = "6002", DANJIA = "30", SHULIANG = "1", YANGBENLX = "d", ZHIXINGKSDM = "204", HUAYANFL = "2", HUAYANDBH = "H2" }
            };

            new BasicMethod().BingRenBindChargeDetails_MivaNia(ref details, rows);

            Assert.Equal(new[] { "6001", "3001", "3002", "3003" }, details.Select(d => d.ZhenLiaoDM));
            Assert.Equal(1.60m + 3.00m + 2.40m, details.Skip(1).Sum(d => d.JinE));

            // Quantities stored with a scale count as whole numbers.
            var unbilled = new List<Db_BingRenMZYJXX> { new Db_BingRenMZYJXX { ZHENLIAOGLDM = "11", ZHENLIAODM = "6001", DANJIA = 20, SHULIANG = 2.00m, YANGBENLX = "O", ZHIXINGKSDM = "204", HUAYANFL = "1", HUAYANDBH = "H1" } };
            // A quantity of 2.00 gives 2 on each of the three added lines.
            Assert.Equal(new[] { 2, 2, 2 }, new BasicMethod().BindChargeCount(unbilled).Select(m => m.MedicalAmount));
        }

        [Fact]
        public void Exam_rows_without_a_visit_number_take_the_visits_number()
        {
            // Visit 300002's first exam row comes back without its visit number.
            string sql = "SELECT CASE WHEN v.YIJIMXID=(SELECT MIN(YIJIMXID) FROM V_BINGRENMZYJXX_MCP WHERE JIUZHENXH=:p0) THEN NULL ELSE v.JIUZHENXH END JIUZHENXH, v.* FROM V_BINGRENMZYJXX_MCP v WHERE v.JIUZHENXH=:p0 ORDER BY v.YIJIMXID";
            IList<Brivivia.CSPAdapter.BizMenZhen.DBEntity.Db_BingRenYJXX> rows = null;
            Assert.All(BasicMethod.PackMenZhenYjxx(null, sql, Parameters(Db, "300002").ToList(), ref rows), y => Assert.Equal("300002", y.JiuZhenJLID));
            IList<JiaXing.Db_BingRenYJXX> jiaXingRows = null;
            Assert.All(BasicMethod.PackMenZhenYjxx_JiaXingSDRYY(null, sql, Parameters(Db, "300002").ToList(), ref jiaXingRows), y => Assert.Equal("300002", y.JiuZhenJLID));
        }

        [Fact]
        public void Compress_zips_a_folder_that_unpacks_to_its_files()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bm-zip-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.txt"), "甲");
            File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "乙");
            string zip = dir + ".zip";
            using (var stream = new ZipOutputStream(File.Create(zip)))
                BasicMethod.Compress(dir, stream);

            string unpacked = dir + "-out";
            new FastZip().ExtractZip(zip, unpacked, null);
            // Entries carry the folder's path without its root, so the files unpack under that
            // path.
            string root = Path.Combine(unpacked, dir.Substring(Path.GetPathRoot(dir).Length));
            Assert.Equal("甲", File.ReadAllText(Path.Combine(root, "a.txt")));
            Assert.Equal("乙", File.ReadAllText(Path.Combine(root, "sub", "b.txt")));
            // SetImageToByteArray must return the file's bytes unchanged.
            Assert.Equal(File.ReadAllBytes(zip), BasicMethod.SetImageToByteArray(zip));

            BasicMethod.DeleteDirectory(dir);
            BasicMethod.DeleteDirectory(unpacked);
            File.Delete(zip);
            Assert.False(Directory.Exists(dir));
        }
    }
}
