// Insurance operations against the insurance platform's stand-in, and the patient-binding client
// against the SOAP stand-in.
using System.Reflection;
using Brivivia.CSPAdapter.BizMenZhen.OSP;
using Brivivia.CSPAdapter.BizMenZhen.OSP.ServiceReference1;
using Xunit;

namespace Backend.Tests
{
    public class InsuranceTests : HisTest
    {
        /// <summary>A key pair the insurance stand-in does not know.</summary>
        private const string OtherKey = "-----BEGIN RSA PRIVATE KEY-----MIIBOwIBAAJBAMGBOxBnGAq2bHrKdkqAL6zyEg6IZdZM8LfYwMpzCgCft6SasZWXwhbTMvGr3FumbS6tARBjfhHa+50vwWb3/WMCAwEAAQJBAIuRDy3Mfe20F9gU0W74t+pQiq+Kt5Dy26huoNckVDGPvb0+bkoXKo9tOKeg0cy2YutJVn54AxTXRrj/U2qwRiECIQD8kxyiOwScA0bsuBVzBgliYxUKqIr90q9eWOQSMj+pcwIhAMQhClDWx09waf9It30qDDLCpTHNSVpIYBRkOLoQhyBRAiEAhIB0vBL0FxiNA7CK6B3ZnHjYWBAVYpU9lORTOcyMo0sCIGc8wRJWS+mL0a+31iYDORKLFKuHVKI6UKDLNHT0eDxRAiB2onaZs9YWnjzfObu+dVzLbsz1n1+PN/0rqbNBAhLXRw==-----END RSA PRIVATE KEY-----";

        private static string RegistrationQuote(decimal fee)
        {
            return Json(new
            {
                JiuZhenKH = "20000001", ChangJing = 1, Empi = "U1",
                GuaHaoXX = new { GuaHaoXH = "6", DangTianPBID = "9" + Week("51", 0), KeShiDM = "101", YiShengDM = "1001", JiuZhenRQ = Day(0), GuaHaoBC = "1", ZhenLiaoFei = fee }
            });
        }

        private static string PaymentQuote(string visit) => Json(new { JiuZhenKH = "20000001", ChangJing = 2, Empi = "U1", JiuZhenJLID = visit });

        private static string Settle(int scene, string order, decimal amount, string dingDanHao)
        {
            return Json(new
            {
                JiuZhenKH = "20000001", ChangJing = scene, JiuZhenJLID = "300002", JiuZhenXLH = order, ZongJinE = amount, DingDanHao = dingDanHao, ShangHuDDH = "SH-" + dingDanHao,
                LaiYuan = "2", GuaHaoXX = new { GuaHaoXH = "6", DangTianPBID = "9" + Week("51", 0), JiuZhenRQ = Day(0) },
                JiaoYiLS = new { JiaoYiFHRQ = Day(0) + " 08:00:00" }, YeWuNR = new { YongHuID = "U1" }
            });
        }

        private static string Order(OSPMenZhen service, string quote) => (string)Out(service.YiBaoYuJieSuan(quote))["JiuZhenXLH"];

        [Fact]
        public void YiBaoYuJieSuan_returns_the_fee_summary()
        {
            var service = new OSPMenZhen();
            Assert.Equal(25m, (decimal)Out(service.YiBaoYuJieSuan(RegistrationQuote(25)))["ZongJinE"]);
            Assert.Equal(145.60m, (decimal)Out(service.YiBaoYuJieSuan(PaymentQuote("300002")))["ZongJinE"]);
            Assert.Equal(-1001, service.YiBaoYuJieSuan(Json(new { ChangJing = 1 })).ErrorCode);
        }

        [Fact]
        public void YiBaoJieSuan_settles_and_records_the_transaction()
        {
            var service = new OSPMenZhen();
            string order = Order(service, PaymentQuote("300002"));

            var result = service.YiBaoJieSuan(Settle(2, order, 145.60m, "YB-DD1"));

            Assert.Equal(1, result.ErrorCode);
            Assert.Equal("145.60|YB-DD1|27", Scalar("SELECT JIAOYIJE || '|' || ZIFU1 || '|' || ZHIFUFS FROM GY_ZHANGHUJYMX WHERE ZIFU6=:p0", order));
        }

        [Fact]
        public void YiBaoTuiHao_refunds_a_registration()
        {
            var service = new OSPMenZhen();
            string order = Order(service, RegistrationQuote(25));
            Assert.Equal(1, service.YiBaoJieSuan(Settle(1, order, 25, "YB-DD2")).ErrorCode);

            var result = service.YiBaoTuiHao("20000001#300002#" + order + "#6#YB-DD2#不需要了#9999");

            Assert.Equal(1, result.ErrorCode);
            Assert.Equal(-4004, service.YiBaoTuiHao("20000001#300002#" + order + "#6#YB-DD2#不需要了#9999").ErrorCode);
        }

        [Fact]
        public void YiBaoTuiFei_refunds_through_the_payment_platform_and_the_insurance_platform()
        {
            var service = new OSPMenZhen();
            string order = Order(service, PaymentQuote("300002"));
            Assert.Equal(1, service.YiBaoJieSuan(Settle(2, order, 145.60m, "YB-DD3")).ErrorCode);

            var result = service.YiBaoTuiFei(order + "#45.60#SH-YB-DD3#YB-DD3#YB-DD3#U1");

            Assert.Equal(1, result.ErrorCode);
            Assert.Contains("#SH-YB-DD3#YB-DD3#1#45.60#2#", Refunds("YB-DD3"));
        }

        [Fact]
        public void Refund_the_payment_platform_cannot_take_fails()
        {
            var result = new OSPMenZhen().YiBaoTuiFei("YB0#45.60###YB-DD4#U1");

            Assert.Equal(-4004, result.ErrorCode);
            Assert.StartsWith("失败", result.ErrorMsg);
        }

        [Fact]
        public void Request_with_a_wrong_signature_is_refused()
        {
            var service = new OSPMenZhen();
            typeof(OSPMenZhen).GetField("PrivateKeyPem", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, OtherKey);

            var result = service.YiBaoYuJieSuan(RegistrationQuote(25));

            Assert.Equal(-4004, result.ErrorCode);
            Assert.StartsWith("和银海交易失败", result.ErrorMsg);
        }

        [Fact]
        public void WsZhylClient_binds_reads_back_and_unbinds_a_patient()
        {
            var client = new WsZhylClient();
            string patient = Json(new { jiuZhenKH = "20000001", xingMing = "张三" });

            Assert.Contains("\"0\"", client.patientInfoBinding(patient));
            Assert.Equal(patient, client.getPatientInfo("20000001"));
            Assert.Contains("\"0\"", client.patientInfoUnbinding("20000001"));
            Assert.Contains("未绑定", client.getPatientInfo("20000001"));
        }
    }
}
