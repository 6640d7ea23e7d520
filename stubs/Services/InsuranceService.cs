// Stand-in for the insurance platform's invoke service: POST /xtpt/xaservice/invoke.
// Body (as BasicMethod.HttpPost sends it): "bizcontent=<json>&sign=<hex>", the JSON not url-encoded,
// split at the last "&sign=". The sign is the hex (either case) of an RSA PKCS#1 v1.5 SHA1 signature
// over the UTF-8 bytes of the JSON text; it is checked with the public key of the key pair made for
// this stand-in. Answer: {"yad907":"1","yad908":"","yad909":{"code":"0","message":...,"WAIT_PAY_NO":...,
// "TRADE_BALANCE":"0.00"}}; a bad signature, unreadable JSON or an unknown yad902 gives yad907 "0" and
// the reason in yad908; a refused business request gives yad907 "1" with yad909.code "1".
// Service codes (yad902), fields read from yad906.input:
//   XARSZFB060 registration fee detail: regFee -> new order (WAIT_PAY_NO) for that amount.
//   XARSZFB070 outpatient payment detail: hisOrdNums (visit id(s), comma-separated) -> the unpaid total
//              of the visit read from the HIS database (views v_bingrenmzcfxx_mcp, v_bingrenmzyjxx_mcp,
//              rows with shoufeiid null) -> new order for that amount.
//   XARSZFB061 / XARSZFB071 settlement of a 060 / 070 order: akc190 = order, payAmt must equal its amount.
//   XARSZFB072 outpatient refund: akc190 = a paid 070 order, refund_amount <= what is left of it.
//   XARSZFB073 registration refund: akc190 = a paid 060 order, once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;

namespace Services
{
    internal sealed class InsuranceService
    {
        // Public half of the key pair made for this stand-in (the adapter signs with the private half).
        private const string PublicKeyXml =
            "<RSAKeyValue><Modulus>lv4WqYKuoNRj9SHDcmf+C8TH5mFzynfEafbd+PZMuVZRqre8G2JTPuvqnx9h3Kv7vaSlzGu/Er7Hblbb/Wuh" +
            "hLvl7YDo/lLtvQuXdE5zJ7QdkPsf4XFvwFfpM4TCYTS9z9FSPGBNrk979h5v/hg1mhFGPbDmLvjPsnq89XUaBF1usDbr/SiXsTAG29Sn" +
            "pcVBPJO5KCJ5lWSh2m6fgHFBZisCN+OlQk718+SmdlnLhJ4vMwUqJlbWXrVHM0EsVP9FWBCUUi8qqaIZf+UHbwSGMGoT7uzDFF/JO/tz" +
            "lLWCd/k4HlzBlG12dIEs8RmIkThZVtZYk7NYG5Bz+vP2xtwu/w==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        private const string Registration = "060";
        private const string Outpatient = "070";

        private sealed class Order
        {
            public string No;
            public string Kind;          // Registration or Outpatient
            public decimal Amount;
            public string HisOrd;        // hisOrdNum (registration) or hisOrdNums (visit)
            public string PatId;
            public bool Paid;
            public string AgtOrdNum;
            public decimal Refunded;
            public bool RegRefunded;
        }

        private readonly string hisConn;
        private readonly Dictionary<string, Order> orders = new Dictionary<string, Order>();
        private readonly object gate = new object();
        private int serial;

        public InsuranceService(string hisConn)
        {
            this.hisConn = hisConn;
        }

        public string Invoke(string body)
        {
            lock (gate)
            {
                string answer;
                try
                {
                    answer = InvokeCore(body);
                }
                catch (Exception e)
                {
                    Log.Write("insurance: " + e);
                    answer = Fail("处理失败:" + e.Message);
                }
                Log.Write("insurance in: " + body);
                Log.Write("insurance out: " + answer);
                return answer;
            }
        }

        private string InvokeCore(string body)
        {
            body = body ?? "";
            const string head = "bizcontent=";
            int signAt = body.LastIndexOf("&sign=", StringComparison.Ordinal);
            if (!body.StartsWith(head, StringComparison.Ordinal) || signAt < head.Length)
            {
                return Fail("缺少bizcontent或sign");
            }
            string bizcontent = body.Substring(head.Length, signAt - head.Length);
            string signHex = body.Substring(signAt + "&sign=".Length).Trim();
            if (signHex.Length == 0)
            {
                return Fail("缺少签名");
            }
            byte[] sign = FromHex(signHex);
            if (sign == null)
            {
                return Fail("签名不是十六进制文本");
            }
            if (!Verify(bizcontent, sign))
            {
                return Fail("验签失败");
            }

            JObject biz;
            try
            {
                biz = JObject.Parse(bizcontent);
            }
            catch (JsonException e)
            {
                return Fail("bizcontent不是JSON对象:" + e.Message);
            }
            string code = Str(biz["yad902"]);
            JObject input = biz["yad906"]?["input"] as JObject ?? new JObject();

            switch (code)
            {
                case "XARSZFB060": return RegistrationDetail(input);
                case "XARSZFB070": return OutpatientDetail(input);
                case "XARSZFB061": return Settle(input, Registration);
                case "XARSZFB071": return Settle(input, Outpatient);
                case "XARSZFB072": return OutpatientRefund(input);
                case "XARSZFB073": return RegistrationRefund(input);
                default: return Fail("未知的服务编码:" + code);
            }
        }

        #region 业务

        private string RegistrationDetail(JObject input)
        {
            string regFee = Str(input["regFee"]);
            if (!TryAmount(regFee, out decimal fee) || fee < 0)
            {
                return Refuse("挂号费不正确:" + regFee);
            }
            Order order = NewOrder(Registration, fee, Str(input["hisOrdNum"]), Str(input["patid"]));
            return Accept("挂号明细获取成功", order);
        }

        private string OutpatientDetail(JObject input)
        {
            string visits = Str(input["hisOrdNums"]);
            string[] ids = visits.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
            if (ids.Length == 0)
            {
                return Refuse("缺少就诊序号hisOrdNums");
            }
            decimal total;
            try
            {
                total = UnpaidTotal(ids);
            }
            catch (Exception e)
            {
                Log.Write("insurance: reading HIS failed: " + e);
                return Refuse("读取HIS费用失败:" + e.Message);
            }
            if (total <= 0)
            {
                return Refuse("没有待缴费用:" + visits);
            }
            Order order = NewOrder(Outpatient, total, visits, Str(input["patid"]));
            return Accept("缴费明细获取成功", order);
        }

        private string Settle(JObject input, string kind)
        {
            string no = Str(input["akc190"]);
            if (!orders.TryGetValue(no, out Order order))
            {
                return Refuse("订单不存在:" + no);
            }
            if (order.Kind != kind)
            {
                return Refuse(kind == Registration ? "订单不是挂号订单:" + no : "订单不是门诊缴费订单:" + no);
            }
            if (order.Paid)
            {
                return Refuse("订单已结算:" + no);
            }
            string payAmt = Str(input["payAmt"]);
            if (!TryAmount(payAmt, out decimal pay) || pay != order.Amount)
            {
                return Refuse("支付金额与订单金额不符:订单金额" + Money(order.Amount) + ",支付金额" + payAmt);
            }
            order.Paid = true;
            order.AgtOrdNum = Str(input["agtOrdNum"]);
            return Accept("结算成功", order);
        }

        private string OutpatientRefund(JObject input)
        {
            string no = Str(input["akc190"]);
            if (!orders.TryGetValue(no, out Order order))
            {
                return Refuse("订单不存在:" + no);
            }
            if (order.Kind != Outpatient)
            {
                return Refuse("订单不是门诊缴费订单:" + no);
            }
            if (!order.Paid)
            {
                return Refuse("订单未结算:" + no);
            }
            string text = Str(input["refund_amount"]);
            if (!TryAmount(text, out decimal amount) || amount <= 0)
            {
                return Refuse("退费金额不正确:" + text);
            }
            decimal left = order.Amount - order.Refunded;
            if (amount > left)
            {
                return Refuse("退费金额超过可退金额:可退" + Money(left) + ",申请" + text);
            }
            order.Refunded += amount;
            return Accept("退费成功", order, amount);
        }

        private string RegistrationRefund(JObject input)
        {
            string no = Str(input["akc190"]);
            if (!orders.TryGetValue(no, out Order order))
            {
                return Refuse("订单不存在:" + no);
            }
            if (order.Kind != Registration)
            {
                return Refuse("订单不是挂号订单:" + no);
            }
            if (!order.Paid)
            {
                return Refuse("订单未结算:" + no);
            }
            if (order.RegRefunded)
            {
                return Refuse("订单已退号:" + no);
            }
            order.RegRefunded = true;
            order.Refunded = order.Amount;
            return Accept("退号成功", order);
        }

        private Order NewOrder(string kind, decimal amount, string hisOrd, string patId)
        {
            serial++;
            var order = new Order
            {
                No = "YB" + DateTime.Now.ToString("yyyyMMddHHmmss") + serial.ToString("D6"),
                Kind = kind,
                Amount = amount,
                HisOrd = hisOrd,
                PatId = patId
            };
            orders[order.No] = order;
            return order;
        }

        /// <summary>Unpaid (not yet charged) total of the visits, as the real platform reads it from HIS.</summary>
        private decimal UnpaidTotal(string[] visitIds)
        {
            const string sql =
                "select coalesce((select sum(jine::numeric) from v_bingrenmzcfxx_mcp where jiuzhenxh::text = any(@ids) and shoufeiid is null), 0)" +
                " + coalesce((select sum(jine::numeric) from v_bingrenmzyjxx_mcp where jiuzhenxh::text = any(@ids) and shoufeiid is null), 0)";
            using (var conn = new NpgsqlConnection(hisConn))
            {
                conn.Open();
                using (var cmd = new NpgsqlCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("ids", visitIds);
                    return Convert.ToDecimal(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
                }
            }
        }

        #endregion

        #region 报文

        private static string Accept(string message, Order order, decimal? balance = null)
        {
            return JsonConvert.SerializeObject(new JObject
            {
                ["yad907"] = "1",
                ["yad908"] = "",
                ["yad909"] = new JObject
                {
                    ["code"] = "0",
                    ["message"] = message,
                    ["WAIT_PAY_NO"] = order.No,
                    ["TRADE_BALANCE"] = Money(balance ?? order.Amount)
                }
            });
        }

        /// <summary>Request understood but refused (yad907 "1", yad909.code "1").</summary>
        private static string Refuse(string message)
        {
            return JsonConvert.SerializeObject(new JObject
            {
                ["yad907"] = "1",
                ["yad908"] = "",
                ["yad909"] = new JObject { ["code"] = "1", ["message"] = message }
            });
        }

        /// <summary>Request not taken at all (yad907 "0", reason in yad908).</summary>
        private static string Fail(string reason)
        {
            return JsonConvert.SerializeObject(new JObject
            {
                ["yad907"] = "0",
                ["yad908"] = reason
            });
        }

        private static bool Verify(string bizcontent, byte[] sign)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(PublicKeyXml);
                try
                {
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(bizcontent), new SHA1CryptoServiceProvider(), sign);
                }
                catch (CryptographicException)
                {
                    return false;
                }
            }
        }

        private static byte[] FromHex(string hex)
        {
            if (hex.Length % 2 != 0)
            {
                return null;
            }
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int hi = HexDigit(hex[2 * i]), lo = HexDigit(hex[2 * i + 1]);
                if (hi < 0 || lo < 0)
                {
                    return null;
                }
                bytes[i] = (byte)(hi * 16 + lo);
            }
            return bytes;
        }

        private static int HexDigit(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return -1;
        }

        private static string Str(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? "" : token.ToString().Trim();
        }

        private static bool TryAmount(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign
                | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out value);
        }

        private static string Money(decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
