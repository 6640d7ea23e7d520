// Patients, cards, deduction bindings and look-ups against the seeded HIS.
using System.Linq;
using Brivivia.CSPAdapter.BizMenZhen.OSP;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Each test builds a fresh OSPMenZhen and checks both the JSON it answers and the rows it
    /// leaves in the GY_ tables. Later tests expect card 20000001 to still carry an active
    /// deduction binding and named patients, so they rely on the data each test starts from rather
    /// than on earlier tests.
    /// </summary>
    public class PatientTests : HisTest
    {
        /// <summary>
        /// Several look-ups take only a card number, so this helper wraps it as the single
        /// JiuZhenKH field of the request.
        /// </summary>
        private static string Card(string card) => Json(new { JiuZhenKH = card });

        [Fact]
        public void JianDang_creates_a_patient_that_JiuZhenKaList_lists()
        {
            // The ID number is not used by the other tests, so the card list below can only find
            // the patient this call creates.
            var rep = Out(new OSPMenZhen().JianDang(Json(new { HuanZheXM = "钱七", ZhengJianHM = "110101199505050035", XingBie = "男", ChuShengRQ = "19950505", ShouJiHao = "13700000000" })));

            var cards = (JArray)Out(new OSPMenZhen().JiuZhenKaList(Json(new { ShenFenZH = "110101199505050035", XingMing = "钱七" })));
            Assert.Equal((string)rep["JiuZhenKH"], (string)cards.Single()["JiuZhenKH"]);
            // The phone is sent as ShouJiHao but read back as ShouJiHM, so the check also covers
            // that field mapping.
            Assert.Equal("13700000000", (string)cards.Single()["ShouJiHM"]);
        }

        [Fact]
        public void JiuZhenKaList_lists_cards_by_guardian_id()
        {
            var service = new OSPMenZhen();
            // The guardian ID is sent alongside the patient's own ID, and exactly one card,
            // 20000003, is expected back.
            var cards = (JArray)Out(service.JiuZhenKaList(Json(new { ShenFenZH = "110101199003150017", JianHuRZJH = "110101198501010011", XingMing = "王小明" })));

            Assert.Equal("20000003", (string)cards.Single()["JiuZhenKH"]);
            // With only a name and no ID number the call is refused with -1000 instead of
            // returning an empty list.
            Assert.Equal(-1000, service.JiuZhenKaList(Json(new { XingMing = "王小明" })).ErrorCode);
        }

        [Fact]
        public void BingRenXxBD_DORLENOR_binds_a_card()
        {
            var rep = Out(new OSPMenZhen().BingRenXxBD_DORLENOR(Json(new { JiuZhenKH = "20000001", ZhengJianHM = "110101199003150017", BingRenXM = "张三", JiuZhenKLX = 1 })));

            Assert.Equal("张三", (string)rep.Single()["BingRenXM"]);
            // Binding is also checked in the table, where BINDFLAG changes to "1" for the card.
            Assert.Equal("1", Scalar("SELECT BINDFLAG FROM GY_BINGRENXX WHERE JIUZHENKH='20000001'"));
        }

        [Fact]
        public void Card_type_2_creates_the_record_and_other_binding_rules()
        {
            var service = new OSPMenZhen();
            // With card type 2 the number is an insurance card that has no patient record yet, and
            // the call creates one.
            var rep = Out(service.BingRenXxBD_DORLENOR(Json(new { JiuZhenKH = "31000000000000009", ZhengJianHM = "110101198807070046", BingRenXM = "孙八", JiuZhenKLX = 2, ShouJiHM = "13600000000" })));
            Assert.Equal("31000000000000009", (string)rep.Single()["JiuZhenKH"]);
            // The new record takes the ID number as JIUZHENKH and the insurance card as YIBAOKH,
            // with fee category 02. The sex comes out 女; under the national ID standard the 17th
            // digit, here 4, is even, which marks a woman.
            Assert.Equal("110101198807070046|31000000000000009|02|女", Scalar("SELECT JIUZHENKH || '|' || YIBAOKH || '|' || FEIYONGLB || '|' || XINGBIE FROM GY_BINGRENXX WHERE SHENFENZH='110101198807070046'"));

            // Leaving out ZhengJianHM gives -1001.
            Assert.Equal(-1001, service.BingRenXxBD_DORLENOR(Json(new { JiuZhenKH = "20000001", BingRenXM = "张三", JiuZhenKLX = 1 })).ErrorCode);
            // The ID matches card 20000001, but the name 李四 differs from the 张三 used for that card
            // above, and this gives -3002.
            Assert.Equal(-3002, service.BingRenXxBD_DORLENOR(Json(new { JiuZhenKH = "20000001", ZhengJianHM = "110101199003150017", BingRenXM = "李四", JiuZhenKLX = 1 })).ErrorCode);
        }

        [Fact]
        public void DaiKouBD_opens_a_deduction_binding()
        {
            // The same request object is sent twice, so the second call tests a repeated binding.
            var request = Json(new { JiuZhenKH = "20000002", BingRenXM = "李四", BangDingXYHM = "XY-LS", BangDingYHHM = "6222000000000002", ShouJiHM = "13800000002", LaiYuan = 2, BeiZhuXX = "代扣" });
            var service = new OSPMenZhen();

            var rep = Out(service.DaiKouBD(request));

            Assert.Equal("20000002", (string)rep.Single()["JiuZhenKH"]);
            // LaiYuan 2 is stored as operator ZFB, and the new binding starts active with ZUOFEIPB
            // 0.
            Assert.Equal("XY-LS|6222000000000002|ZFB|代扣|0", Scalar("SELECT XIEYIHM || '|' || BINGRENSB || '|' || CAOZUOGH || '|' || BEIZHUXX || '|' || ZUOFEIPB FROM GY_BANGDINGGX WHERE JIUZHENKH='20000002'"));
            // Repeating the identical request still returns 1, and the count below shows no second
            // row was added.
            Assert.Equal(1, service.DaiKouBD(request).ErrorCode);
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM GY_BANGDINGGX WHERE JIUZHENKH='20000002'"));

            // By insurance card the patient is answered as well.
            var byInsuranceCard = Out(service.DaiKouBD(Json(new { JiuZhenKH = "31000000000000001", BingRenXM = "张三", BangDingXYHM = "XY-ZS2", BangDingYHHM = "6222000000000001", ShouJiHM = "13800000001", LaiYuan = 2 })));
            Assert.Equal("20000001", (string)byInsuranceCard.Single()["JiuZhenKH"]);
        }

        [Fact]
        public void DaiKouJB_closes_a_deduction_binding()
        {
            var service = new OSPMenZhen();

            // Closing a binding sets ZUOFEIPB to 1 rather than deleting the row. A second close on
            // the now inactive binding fails with -3004.
            Assert.Equal(1, service.DaiKouJB(Card("20000001")).ErrorCode);
            Assert.Equal("1", Scalar("SELECT ZUOFEIPB FROM GY_BANGDINGGX WHERE JIUZHENKH='20000001'"));
            Assert.Equal(-3004, service.DaiKouJB(Card("20000001")).ErrorCode);
        }

        [Fact]
        public void MenZhenJZJL_lists_the_visits()
        {
            var visits = Out(new OSPMenZhen().MenZhenJZJL(Card("20000001")));

            Assert.Contains(visits, v => (string)v["JiuZhenJLID"] == "300002" && (string)v["KeShiDM"] == "102");
        }

        [Fact]
        public void MenZhenFYXX_lists_unpaid_fees()
        {
            var fees = Out(new OSPMenZhen().MenZhenFYXX(Card("20000001")));

            // Fee rows are summed per visit: the unpaid rows of visit 300002 total 145.60, while
            // paid visit 300004 must not appear.
            Assert.Equal(145.60m, fees.Where(f => (string)f["JiuZhenJLID"] == "300002").Sum(f => (decimal)f["ZongJinE"]));
            Assert.DoesNotContain(fees, f => (string)f["JiuZhenJLID"] == "300004");
        }

        [Fact]
        public void MenZhenYjfxx_lists_paid_fees()
        {
            var fees = Out(new OSPMenZhen().MenZhenYjfxx(Card("20000001")));

            Assert.Equal(83.20m, fees.Where(f => (string)f["JiuZhenJLID"] == "300004").Sum(f => (decimal)f["ZongJinE"]));
            // Every row of paid visit 300004 carries FuKuanZT 1, and they total 83.20.
            Assert.All(fees.Where(f => (string)f["JiuZhenJLID"] == "300004"), f => Assert.Equal(1, (int)f["FuKuanZT"]));
        }

        [Fact]
        public void MenZhenMYXX_lists_fee_details_of_the_branch()
        {
            var fees = Out(new OSPMenZhen().MenZhenMYXX(Card("20000002")));

            Assert.Equal(89.80m, fees.Sum(f => (decimal)f["ZongJinE"]));
            Assert.Contains(fees, f => (string)f["ChuFangID"] == "400004");
        }

        [Fact]
        public void HaoYuanXx_answers_week_and_day_slots()
        {
            var service = new OSPMenZhen();
            var week = Out(service.HaoYuanXx(Json(new { HaoYuanLX = 1, KeShiDM = "101", YiShengDM = "1001" })));
            var nextWeek = week.Single(p => (string)p["YiZhouPBID"] == Week("51", 0));
            // HaoYuanLX 1 answers schedules by week; the week from Week("51", 0) must hold 18
            // slots for doctor 1001.
            Assert.Equal(18, nextWeek["HaoYuans"].Count());

            var day = Out(service.HaoYuanXx(Json(new { HaoYuanLX = 2, KeShiDM = "101", YiShengDM = "1001" })));
            // HaoYuanLX 2 answers one day, whose ID is "9" followed by the matching week ID.
            Assert.Equal("9" + Week("51", 0), (string)day.Single()["DangTianPBID"]);
            Assert.NotEmpty(day.Single()["HaoYuans"]);

            // An empty request fails with -1001, and the message names the missing HaoYuanLX.
            var none = service.HaoYuanXx("{}");
            Assert.Equal(-1001, none.ErrorCode);
            Assert.Equal("HaoYuanLX 为空", none.ErrorMsg);
        }

        [Fact]
        public void YiYuanPBXX_lists_week_and_day_schedules()
        {
            var service = new OSPMenZhen();
            var week = Out(service.YiYuanPBXX(Json(new { KeShiDM = "101", YuYueGH = "1" })));
            // YuYueGH "1" answers week schedules, and one of them must have PaiBanLX 1.
            Assert.Contains(week, p => (string)p["YiZhouPBID"] == Week("51", 1) && (int)p["PaiBanLX"] == 1);

            var day = Out(service.YiYuanPBXX(Json(new { KeShiDM = "102", YuYueGH = "0" })));
            // YuYueGH "0" answers a single day schedule, whose ID again has a "9" prefix.
            Assert.Equal("9" + Week("52", 0), (string)day.Single()["DangTianPBID"]);
        }
    }
}
