// Appointments and registration, through OSPMenZhen as the host calls it, against the seeded HIS.
using System.Linq;
using Brivivia.CSPAdapter.BizMenZhen.OSP;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Each test drives a fresh OSPMenZhen with JSON built from anonymous objects, then checks
    /// ErrorCode, the reply data and rows read back with Scalar. An ErrorCode of 1 marks success;
    /// refusals are negative codes, and -1008 is what both bookings and registrations give for a
    /// slot already taken.
    /// </summary>
    public class AppointmentTests : HisTest
    {
        /// <summary>
        /// Builds one booking request. Visit and booking dates are both Day(day), and the week plan
        /// is Week(clinic, day). The department follows the clinic: "52" gives KeShiDM "102" and
        /// any other clinic gives "101". A null card with an ID number is the new-patient form used
        /// below.
        /// </summary>
        private static object Booking(string card, string name, string clinic, int day, string session, string slot, string idNumber = null, string doctor = null)
        {
            return new
            {
                JiuZhenKH = card, ZhengJianHM = idNumber, BingRenXM = name, YiZhouPBID = Week(clinic, day), YuYueRQ = Day(day), JiuZhenRQ = Day(day),
                GuaHaoBC = session, LaiYuan = 1, KeShiDM = clinic == "52" ? "102" : "101", YiShengDM = doctor, DianHua = "13800000009", GuaHaoXH = slot
            };
        }

        /// <summary>
        /// The merchant order is "SH-" plus the order, so Payment("FK-DD1", 25) carries ShangHuDDH
        /// "SH-FK-DD1", the value later read back from ZIFU2. LaiYuan 2 is the channel that ends
        /// each expected refund fragment.
        /// </summary>
        private static object Payment(string order, decimal amount)
        {
            return new { JinE = amount, LaiYuan = 2, ShangHuDDH = "SH-" + order, DingDanHao = order };
        }

        [Fact]
        public void YuYueGH_books_a_slot_for_a_patient()
        {
            var result = new OSPMenZhen().YuYueGH(Json(Booking("20000001", "张三", "51", 2, "1", "3")));

            string quHaoMM = (string)Out(result)["QuHaoMM"];
            // The expected text joins name, status and plan id. A fresh booking reads status 0,
            // while later tests expect 1 after a pick-up and -1 after a cancel.
            Assert.Equal("张三|0|" + Week("51", 2), Scalar("SELECT XINGMING || '|' || ZHUANGTAI || '|' || PAIBANXH FROM V_BINGRENMZGHYYXX_MCP WHERE YUYUEHAO=:p0", quHaoMM));
        }

        [Fact]
        public void YuYueGH_new_patient_taken_slot_and_request_rules()
        {
            var service = new OSPMenZhen();
            var newPatient = Booking(null, "赵六", "53", 3, "2", "22", "110101200001010018");
            Assert.Equal(1, service.YuYueGH(Json(newPatient)).ErrorCode);
            // A booking with no card but an ID number succeeds and leaves exactly one patient row
            // with that ID and name.
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM GY_BINGRENXX WHERE SHENFENZH=:p0 AND XINGMING=:p1", "110101200001010018", "赵六"));

            // Sending the identical request again is refused with the taken-slot code, because the
            // first call now holds slot 22 of that session.
            Assert.Equal(-1008, service.YuYueGH(Json(newPatient)).ErrorCode);
            // A slot registered today is free on the same weekday a week on.
            var registration = Out(service.GUAHAOCL(Json(new
            {
                JiuZhenKH = "20000003", BingRenXM = "王小明", JiuZhenRQ = Day(0), GuaHaoBC = "1", YiZhouPBID = Week("53", 0), DangTianPBID = "9" + Week("53", 0),
                KeShiDM = "101", GuaHaoXH = "20", JiuZhenKLX = "02", DingDanHao = "CL-DD3", MenZhenJYLS = Payment("CL-DD3", 6)
            })));
            // The slot number is read back from the registration row instead of reusing "20", so
            // the booking below aims at the slot the registration really took.
            string slot = Scalar("SELECT GUAHAOXH FROM MZ_GUAHAO1 WHERE GUAHAOID=:p0", (string)registration["GuaHaoID"]);
            // This books the same weekday a week on (day 7) with that same slot; it must succeed
            // and carry Day(7) as its booking date.
            string quHaoMM = (string)Out(service.YuYueGH(Json(Booking("20000001", "张三", "53", 7, "1", slot))))["QuHaoMM"];
            Assert.Equal(Day(7), Scalar("SELECT TO_CHAR(YUYUERQ1,'yyyy-mm-dd') FROM V_BINGRENMZGHYYXX_MCP WHERE YUYUEHAO=:p0", quHaoMM));
            // A second patient on that day-7 slot is refused, since the booking just made holds
            // it.
            Assert.Equal(-1008, service.YuYueGH(Json(Booking("20000002", "李四", "53", 7, "1", slot))).ErrorCode);
            // Each remaining call changes one field of a valid booking. Day 8 gives -1007, day 0
            // gives -1005, session "3" gives -1004, no card and no ID number gives -1003, and no
            // name gives -1001 with the field named in the message.
            Assert.Equal(-1007, service.YuYueGH(Json(Booking("20000001", "张三", "51", 8, "1", "4"))).ErrorCode);
            Assert.Equal(-1005, service.YuYueGH(Json(Booking("20000001", "张三", "51", 0, "1", "4"))).ErrorCode);
            Assert.Equal(-1004, service.YuYueGH(Json(Booking("20000001", "张三", "51", 2, "3", "4"))).ErrorCode);
            Assert.Equal(-1003, service.YuYueGH(Json(Booking(null, "张三", "51", 2, "1", "4"))).ErrorCode);
            var noName = service.YuYueGH(Json(Booking("20000001", null, "51", 2, "1", "4")));
            Assert.Equal(-1001, noName.ErrorCode);
            Assert.Contains("BingRenXM", noName.ErrorMsg);
        }

        [Fact]
        public void YuYueGHJL_lists_the_bookings_of_a_card()
        {
            var service = new OSPMenZhen();
            string quHaoMM = (string)Out(service.YuYueGH(Json(Booking("20000002", "李四", "52", 4, "1", "4"))))["QuHaoMM"];

            var list = (JArray)Out(service.YuYueGHJL(Json(new { JiuZhenKH = "20000002" })));

            // Clinic "52" makes Booking send KeShiDM "102", so the listed entry must carry both
            // the new pick-up code and that department.
            Assert.Contains(list, b => (string)b["QuHaoMM"] == quHaoMM && (string)b["KeShiDM"] == "102");
            // A card with no bookings is answered with an error code, not with an empty list.
            Assert.Equal(-1001, service.YuYueGHJL(Json(new { JiuZhenKH = "29999999" })).ErrorCode);
        }

        [Fact]
        public void YuYueQH_picks_up_a_booking_and_registers()
        {
            // Booking 880001 comes from the seeded HIS; picking it up today with a payment of 25
            // turns it into a registration.
            var result = new OSPMenZhen().YuYueQH(Json(new
            {
                JiuZhenKH = "20000001", QuHaoMM = "880001", BingRenXM = "张三", GuaHaoBC = "1", JiuZhenRQ = Day(0), DingDanHao = "QH-DD1", MenZhenJYLS = Payment("QH-DD1", 25)
            }));

            var rep = Out(result);
            string guaHaoID = (string)rep["GuaHaoID"];
            // The itemised charges must add up to the paid 25. The booking moves to status 1, the
            // order number lands in ZIFU1 of the account entry, and no refund is sent for a
            // pick-up that worked.
            Assert.Equal(25m, rep["MenZhenYJList"].Sum(y => (decimal)y["JinE"]));
            Assert.Equal("1", Scalar("SELECT ZHUANGTAI FROM V_BINGRENMZGHYYXX_MCP WHERE YUYUEHAO='880001'"));
            Assert.Equal("QH-DD1", Scalar("SELECT ZIFU1 FROM GY_ZHANGHUJYMX WHERE MENZHENID=:p0", guaHaoID));
            Assert.Equal(string.Empty, Refunds("QH-DD1"));

            // The morning pick-up deadline is on the visit day: today's has passed, a later visit's has not.
            var service = new OSPMenZhen();
            string later = (string)Out(service.YuYueGH(Json(Booking("20000001", "张三", "51", 3, "1", "7"))))["QuHaoMM"];
            // The two settings are scoped by using to this one pick-up, which targets the day-3
            // booking made above. Its reply is only passed through Out, so the test relies on Out
            // rejecting a failed call.
            using (Setting("ResControlType", "0"))
            using (Setting("ResAMDeadline", "00:00"))
                Out(service.YuYueQH(Json(new { JiuZhenKH = "20000001", QuHaoMM = later, BingRenXM = "张三", GuaHaoBC = "1", JiuZhenRQ = Day(3), DingDanHao = "QH-DD2", MenZhenJYLS = Payment("QH-DD2", 25) })));
        }

        [Fact]
        public void YuYueTH_cancels_a_booking()
        {
            var result = new OSPMenZhen().YuYueTH(Json(new { QuHaoMM = "880002" }));

            Assert.Equal(1, result.ErrorCode);
            // Cancelling sets the booking's status to -1 and leaves no slot-12 row under clinic
            // 52's day-1 week plan.
            Assert.Equal("-1", Scalar("SELECT ZHUANGTAI FROM V_BINGRENMZGHYYXX_MCP WHERE YUYUEHAO='880002'"));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM V_YGUAHAOHYXX_MCP WHERE PAIBANID=:p0 AND GUAHAOXH='12'", Week("52", 1)));
        }

        [Fact]
        public void Cancelled_or_unknown_bookings_are_refused()
        {
            var service = new OSPMenZhen();
            // Booking 880003 is refused with -2008, and an unknown pick-up code with -3001.
            Assert.Equal(-2008, service.YuYueTH(Json(new { QuHaoMM = "880003" })).ErrorCode);
            Assert.Equal(-3001, service.YuYueTH(Json(new { QuHaoMM = "999999" })).ErrorCode);

            // Paying 6 to pick up that refused booking must give the money back. The expected
            // fragment is the order, the fixed "1", the amount written as 6.0, and channel 2 from
            // Payment.
            var pickUp = service.YuYueQH(Json(new
            {
                JiuZhenKH = "20000002", QuHaoMM = "880003", BingRenXM = "李四", GuaHaoBC = "1", JiuZhenRQ = Day(0), DingDanHao = "QH-DD3", MenZhenJYLS = Payment("QH-DD3", 6)
            }));
            Assert.Equal(-2008, pickUp.ErrorCode);
            Assert.Contains("#QH-DD3#1#6.0#2", Refunds("QH-DD3"));
        }

        [Fact]
        public void GuaHaoFkHis4_registers_a_same_day_visit()
        {
            var result = new OSPMenZhen().GuaHaoFkHis4(Json(new
            {
                JiuZhenKH = "20000002", BingRenXM = "李四", JiuZhenRQ = Day(0), GuaHaoBC = "1", YiZhouPBID = Week("52", 0), DangTianPBID = "9" + Week("52", 0),
                KeShiDM = "102", YiShengDM = "1002", DingDanHao = "FK-DD1", JiuZhenKLX = "01", MenZhenJYLS = Payment("FK-DD1", 25)
            }));

            var rep = Out(result);
            // Two charge items must come back, and the merchant order from Payment is stored in
            // ZIFU2 of the new registration's account entry.
            Assert.Equal(2, rep["MenZhenYJList"].Count());
            Assert.Equal("SH-FK-DD1", Scalar("SELECT ZIFU2 FROM GY_ZHANGHUJYMX WHERE MENZHENID=:p0", (string)rep["GuaHaoID"]));
        }

        [Fact]
        public void GuaHaoTH_refunds_a_registration()
        {
            var result = new OSPMenZhen().GuaHaoTH(Json(new { GuaHaoID = "300005", JiuZhenKH = "20000002", BingRenXM = "李四" }));

            Assert.Equal(1, result.ErrorCode);
            // After the refund, the registration's refund flag reads 1.
            Assert.Equal("1", Scalar("SELECT GUAHAOTHBZ FROM V_BINGRENMZGHDSXX_MCP WHERE GUAHAOID='300005'"));
        }

        [Fact]
        public void Registration_request_rules()
        {
            var service = new OSPMenZhen();
            // The same registration with another patient's name is refused with -2014.
            Assert.Equal(-2014, service.GuaHaoTH(Json(new { GuaHaoID = "300005", JiuZhenKH = "20000002", BingRenXM = "张三" })).ErrorCode);
            var registration = new
            {
                JiuZhenKH = "20000002", BingRenXM = "李四", JiuZhenRQ = Day(0), GuaHaoBC = "3", YiZhouPBID = Week("52", 0), DangTianPBID = "9" + Week("52", 0),
                KeShiDM = "102", DingDanHao = "FK-DD2", MenZhenJYLS = Payment("FK-DD2", 25)
            };
            // Session "3" is refused with -1004, as with bookings, and the 25 already paid is
            // refunded under FK-DD2.
            Assert.Equal(-1004, service.GuaHaoFkHis4(Json(registration)).ErrorCode);
            Assert.Contains("#FK-DD2#1#25.0#2", Refunds("FK-DD2"));
        }

        [Fact]
        public void GUAHAOCL_registers_a_free_slot_and_refuses_a_taken_one()
        {
            var service = new OSPMenZhen();
            // Slot 15 taken a week on does not take today's slot 15.
            Out(service.YuYueGH(Json(Booking("20000002", "李四", "52", 7, "2", "15", null, "1002"))));
            var free = service.GUAHAOCL(Json(new
            {
                JiuZhenKH = "20000001", BingRenXM = "张三", JiuZhenRQ = Day(0), GuaHaoBC = "2", YiZhouPBID = Week("52", 0), DangTianPBID = "9" + Week("52", 0),
                KeShiDM = "102", YiShengDM = "1002", GuaHaoXH = "15", JiuZhenKLX = "02", DingDanHao = "CL-DD1", MenZhenJYLS = Payment("CL-DD1", 25)
            }));
            // Exactly one registration row must exist for the returned id.
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM V_BINGRENMZGHDSXX_MCP WHERE GUAHAOID=:p0", (string)Out(free)["GuaHaoID"]));

            // Slot 5 of clinic 51's plan for today is expected to be taken before this test runs.
            // The registration is refused, and its 25 is refunded under CL-DD2.
            var taken = service.GUAHAOCL(Json(new
            {
                JiuZhenKH = "20000002", BingRenXM = "李四", JiuZhenRQ = Day(0), GuaHaoBC = "1", YiZhouPBID = Week("51", 0), GuaHaoXH = "5", DingDanHao = "CL-DD2", MenZhenJYLS = Payment("CL-DD2", 25)
            }));
            Assert.Equal(-1008, taken.ErrorCode);
            Assert.Contains("#CL-DD2#1#25.0#2", Refunds("CL-DD2"));
        }

        [Fact]
        public void GUAHAOCL_checks_the_session_of_the_requested_day()
        {
            // The general clinic's afternoon is closed today and open on the same weekday next week.
            string nextWeek = "8" + Week("53", 0);
            // A day plan for Day(7) under the same week plan is inserted so the afternoon can be
            // asked for next week. The finally block deletes it again even when an assertion
            // fails.
            Execute("INSERT INTO MZ_DANGTIANPB (DANGTIANPBID, YIZHOUPBID, DANGTIANPBRQ, SWXH, XWXH) VALUES (:p0, :p1, TO_DATE(:p2, 'yyyy-mm-dd'), 20, 10)", nextWeek, Week("53", 0), Day(7));
            try
            {
                var service = new OSPMenZhen();
                // These requests carry no order or payment, so only the session check decides the
                // outcome.
                object Registration(int day, string dayPlan) => new { JiuZhenKH = "20000002", BingRenXM = "李四", JiuZhenRQ = Day(day), GuaHaoBC = "2", YiZhouPBID = Week("53", 0), DangTianPBID = dayPlan, KeShiDM = "101", JiuZhenKLX = "02" };
                // Today's afternoon gives -2022, while the same request against the inserted day-7
                // plan succeeds.
                Assert.Equal(-2022, service.GUAHAOCL(Json(Registration(0, "9" + Week("53", 0)))).ErrorCode);
                Out(service.GUAHAOCL(Json(Registration(7, nextWeek))));
            }
            finally
            {
                Execute("DELETE FROM MZ_DANGTIANPB WHERE DANGTIANPBID=:p0", nextWeek);
            }
        }

        [Fact]
        public void GUAHAOYCL_prices_a_free_slot_and_refuses_a_taken_one()
        {
            var service = new OSPMenZhen();
            // Slot 8 taken a week on does not take today's slot 8.
            Out(service.YuYueGH(Json(Booking("20000003", "王小明", "52", 7, "1", "8", null, "1002"))));
            var free = Out(service.GUAHAOYCL(Json(new
            {
                KeShiDM = "102", YiShengDM = "1002", DangTianPBID = "9" + Week("52", 0), YiZhouPBID = Week("52", 0), GuaHaoBC = "1", GuaHaoXH = "8", JiuZhenKH = "20000002"
            })));
            // Pricing today's slot 8 gives a total of 25 in two charge items, matching the paid
            // registrations above.
            Assert.Equal(25m, (decimal)free["ZongJinE"]);
            Assert.Equal(2, free["MenZhenYJList"].Count());

            // Pricing refuses the taken slot 5 with the same -1008 as GUAHAOCL, even though no
            // card number is sent.
            var taken = service.GUAHAOYCL(Json(new { KeShiDM = "101", DangTianPBID = "9" + Week("51", 0), YiZhouPBID = Week("51", 0), GuaHaoBC = "1", GuaHaoXH = "5" }));
            Assert.Equal(-1008, taken.ErrorCode);
        }
    }
}
