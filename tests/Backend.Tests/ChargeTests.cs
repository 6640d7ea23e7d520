// Outpatient charges and payment: quotes, pricing and settlement against the seeded visits
// (300001 and 300002 stay unpaid, a failed kiosk payment tried on 300001; 300006, 300007 and 300008 are settled here; 300004 is paid).
using System.Linq;
using System.Reflection;
using Brivivia.CSPAdapter.BizMenZhen.OSP;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests
{
    public class ChargeTests : HisTest
    {
        private static string Visit(string visit) => Json(new { JiuZhenKH = "20000001", JiuZhenJLID = visit });

        private static object Settlement(string visit, decimal amount, string order, string category = "01")
        {
            return new
            {
                JiuZhenKH = "20000001", JiuZhenJLID = visit, BingRenXM = "张三", FeiYongLBDM = category, DingDanHao = order,
                MenZhenJYLS = new { JinE = amount, LaiYuan = 1, ShangHuDDH = "SH-" + order, DingDanHao = order }
            };
        }

        private static object ScanPayment(string visit, string amount, string order, string card = "20000001")
        {
            return new { JiuZhenKH = card, LiuShuiHao = visit, JinE = amount, LaiYuan = 1, ShangHuDDH = "SH-" + order, DingDanHao = order };
        }

        /// <summary>A service with the named switches (UpdatePCKCXX, ChangeYBFYLB) on.</summary>
        private static OSPMenZhen With(params string[] switches)
        {
            var service = new OSPMenZhen();
            foreach (string name in switches)
                typeof(OSPMenZhen).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, true);
            return service;
        }

        [Fact]
        public void YuJieSuanMX_quotes_every_item_by_category()
        {
            var rep = Out(new OSPMenZhen().YuJieSuanMX(Visit("300001")));

            Assert.Equal(168.65m, (decimal)rep["ShouFeiJE"]);
            var drugs = rep["ShouFeiGLJEList"].Single(c => (string)c["GuiLeiDM"] == "1");
            Assert.Equal(3, drugs["MingXiJEs"].Count());
            Assert.Equal(48.65m, (decimal)drugs["JinE"]);
        }

        [Fact]
        public void MenZhenYuJieSuan_quotes_the_same_total()
        {
            var rep = Out(new OSPMenZhen().MenZhenYuJieSuan(Visit("300001")));

            Assert.Equal(168.65m, (decimal)rep["ShouFeiJE"]);
        }

        [Fact]
        public void JieSuanMX_prices_with_items_and_category_totals()
        {
            var rep = Out(new OSPMenZhen().JieSuanMX(Visit("300001")));

            Assert.Equal(168.65m, (decimal)rep["ShouFeiJE"]);
            Assert.Equal(3, rep["MenZhenCFList"].Count());
            Assert.All(rep["MenZhenCFList"], cf => Assert.Equal(0, (int)cf["ZuoFeiBZ"]));
            Assert.Equal("600001", (string)rep["MenZhenYJList"].Single()["YiJiID"]);
            var totals = rep["MenZhenSFMXList"].ToDictionary(s => (string)s["HeSuanDM"], s => (decimal)s["JieSuanJE"]);
            Assert.Equal(120.00m, totals["12"]);
            Assert.Equal(48.65m, totals["1"]);
        }

        [Fact]
        public void Pricing_rules_for_requests_and_patients()
        {
            var service = new OSPMenZhen();
            Assert.Equal(-1001, service.YuJieSuanMX(Json(new { JiuZhenKH = "20000001" })).ErrorCode);
            Assert.Equal(-1001, service.JieSuanMX(Json(new { JiuZhenKH = "20000001" })).ErrorCode);
            Assert.Equal(-3002, service.JieSuanMX(Json(new { JiuZhenKH = "29999999", JiuZhenJLID = "300001" })).ErrorCode);
            Assert.Equal(-2002, service.YuJieSuanMX(Json(new { JiuZhenKH = "20000003", JiuZhenJLID = "300001" })).ErrorCode);
        }

        [Fact]
        public void MenZhenJieSuan_settles_the_visit_as_self_pay_and_takes_the_stock()
        {
            var result = With("UpdatePCKCXX", "ChangeYBFYLB").MenZhenJieSuan(Json(Settlement("300008", 6.40m, "JS-DD1", "02")));

            Assert.Equal(6.40m, (decimal)Out(result)["ShouFeiJE"]);
            string shouFeiID = Scalar("SELECT SHOUFEIID FROM MZ_CHUFANG1 WHERE CHUFANGID='400006'");
            Assert.NotNull(shouFeiID);
            Assert.Equal("JS-DD1|6.40", Scalar("SELECT ZIFU1 || '|' || JIAOYIJE FROM GY_ZHANGHUJYMX WHERE SHOUFEIID=:p0", shouFeiID));
            Assert.Equal("98", Scalar("SELECT SHULIANG FROM YF_YAOPINPCKC WHERE YAOPINDM='Y0006'"));
            Assert.DoesNotContain(Out(new OSPMenZhen().MenZhenFYXX(Json(new { JiuZhenKH = "20000001" }))), v => (string)v["JiuZhenJLID"] == "300008");
        }

        [Fact]
        public void DaoZhenDSMHD_settles_a_scanned_payment_and_a_failed_one_leaves_no_trade_number()
        {
            // 张三's insurance card passes the quote but not the settlement's visit-card look-up.
            var service = new OSPMenZhen();
            Assert.Equal(-4004, service.DaoZhenDSMHD(Json(ScanPayment("300001", "168.65", "DZ-DD3", "31000000000000001"))).ErrorCode);
            Assert.Equal(-4004, service.ZhiZHuJiSMHD(Json(ScanPayment("300001", "168.65", "ZZ-DD3", "31000000000000001"))).ErrorCode);
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM (SELECT JIAOYILSH FROM MZ_CHUFANG1 WHERE GUAHAOID=300001 UNION ALL SELECT JIAOYILSH FROM MZ_YIJI1 WHERE GUAHAOID=300001) t WHERE JIAOYILSH IS NOT NULL"));

            var result = service.DaoZhenDSMHD(Json(ScanPayment("300007", "12.35", "DZ-DD1")));

            Assert.Equal(1, result.ErrorCode);
            string shouFeiID = Scalar("SELECT SHOUFEIID FROM MZ_YIJI1 WHERE YIJIID='600007'");
            Assert.Equal("DZ-DD1|SH-DZ-DD1|12.35", Scalar("SELECT ZIFU1 || '|' || ZIFU2 || '|' || JIAOYIJE FROM GY_ZHANGHUJYMX WHERE SHOUFEIID=:p0", shouFeiID));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM MZ_CHUFANG1 WHERE SHOUFEIID=:p0", shouFeiID));
            Assert.Equal(string.Empty, Refunds("DZ-DD1"));
        }

        [Fact]
        public void ZhiZHuJiSMHD_settles_the_quoted_amount_when_rounding_to_one_place()
        {
            Execute("UPDATE GY_CANSHU SET CANSHUZHI='1' WHERE CANSHUID='门诊收费_门诊收费实收金额精度'");
            try
            {
                decimal quoted = (decimal)Out(new OSPMenZhen().MenZhenYuJieSuan(Visit("300006")))["ShouFeiJE"];
                Assert.Equal(30.3m, quoted);

                var result = new OSPMenZhen().ZhiZHuJiSMHD(Json(ScanPayment("300006", quoted.ToString(), "ZZ-DD1")));

                Assert.Equal(1, result.ErrorCode);
                Assert.NotNull(Scalar("SELECT SHOUFEIID FROM MZ_YIJI1 WHERE YIJIID='600006'"));
            }
            finally
            {
                Execute("UPDATE GY_CANSHU SET CANSHUZHI='0' WHERE CANSHUID='门诊收费_门诊收费实收金额精度'");
            }
        }

        [Fact]
        public void Payment_one_yuan_short_is_refused_and_refunded()
        {
            var result = new OSPMenZhen().MenZhenJieSuan(Json(Settlement("300001", 167.65m, "JS-DD2")));

            Assert.Equal(-1010, result.ErrorCode);
            Assert.Contains("#JS-DD2#1#167.65#1", Refunds("JS-DD2"));
            Assert.Null(Scalar("SELECT SHOUFEIID FROM MZ_CHUFANG1 WHERE CHUFANGID='400001'"));
        }

        [Fact]
        public void Settlement_refused_by_HIS_is_rolled_back()
        {
            string serial = Scalar("SELECT DANGQIANZHI FROM GY_XUHAO WHERE BIAOMING='MZ_JIAOYILSH'");

            var result = new OSPMenZhen().DaoZhenDSMHD(Json(ScanPayment("300004", "0", "DZ-DD2")));

            Assert.Equal(-4004, result.ErrorCode);
            Assert.Equal(serial, Scalar("SELECT DANGQIANZHI FROM GY_XUHAO WHERE BIAOMING='MZ_JIAOYILSH'"));
        }

        [Fact]
        public void Short_stock_stops_the_settlement()
        {
            var result = With("UpdatePCKCXX").MenZhenJieSuan(Json(Settlement("300002", 145.60m, "JS-DD3")));

            Assert.Equal(-4004, result.ErrorCode);
            Assert.Contains("400003", result.ErrorMsg);
            Assert.Contains("#JS-DD3#1#145.60#1", Refunds("JS-DD3"));
            // The scanned payments are refunded the same way.
            Assert.Equal(-4004, With("UpdatePCKCXX").DaoZhenDSMHD(Json(ScanPayment("300002", "145.60", "DZ-DD4"))).ErrorCode);
            Assert.Contains("#DZ-DD4#1#145.60#1", Refunds("DZ-DD4"));
            Assert.Equal(-4004, With("UpdatePCKCXX").ZhiZHuJiSMHD(Json(ScanPayment("300002", "145.60", "ZZ-DD4"))).ErrorCode);
            Assert.Contains("#ZZ-DD4#1#145.60#1", Refunds("ZZ-DD4"));
            Assert.Null(Scalar("SELECT SHOUFEIID FROM MZ_CHUFANG1 WHERE CHUFANGID='400003'"));
        }
    }
}
