// Stand-in for the payment platform's refund entry: POST /refund, body text/plain UTF-8, the refund
// spec the adapter's ToolMethod.TuiFEi / TuiFEiYY / TuiFEiYB send:
//   time#merchantOrder#order#1#amount#channel[#reason[#more...]]
//   [0] yyyyMMddHHmmss, [1] ShangHuDDH, [2] DingDanHao, [3] "1", [4] amount, [5] LaiYuan,
//   [6] optional reason; further fields (YiBaoTuiFei sends some) are ignored.
// Answers "成功" when the refund is taken (recorded in memory and in services.log), or "失败:<reason>"
// for fewer than 6 fields, both order numbers ([1] and [2]) empty, or an amount that is not a decimal > 0.
// GET /refund?order=<DingDanHao> lists the recorded specs of that order ([2]) one per line, oldest first
// (empty body when none).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Services
{
    internal sealed class RefundService
    {
        private readonly List<string[]> refunds = new List<string[]>();
        private readonly object gate = new object();

        public string Take(string body)
        {
            string spec = (body ?? "").Trim('\r', '\n');
            string[] f = spec.Split('#');
            string answer;
            if (f.Length < 6)
            {
                answer = "失败:字段不足,需要至少6个字段(时间#商户订单号#订单号#1#金额#来源)";
            }
            else if (f[1].Trim().Length == 0 && f[2].Trim().Length == 0)
            {
                answer = "失败:订单号和商户订单号都为空";
            }
            else if (!decimal.TryParse(f[4].Trim(), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal amount) || amount <= 0)
            {
                answer = "失败:退款金额不正确:" + f[4];
            }
            else
            {
                lock (gate)
                {
                    refunds.Add(f);
                }
                answer = "成功";
            }
            Log.Write("refund " + (answer == "成功" ? "taken" : "refused") + ": " + spec + " -> " + answer);
            return answer;
        }

        public string List(string order)
        {
            lock (gate)
            {
                return string.Concat(refunds.Where(f => f[2] == order).Select(f => string.Join("#", f) + "\n"));
            }
        }
    }
}
