// Test helpers: zh-CN culture as on the hospital's servers, direct reads of the HIS stand-in to see
// what an operation changed, the refund stand-in's record, and a way to switch a setting for one test.
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.ORM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    public abstract class HisTest
    {
        protected HisTest()
        {
            CultureInfo culture = CultureInfo.GetCultureInfo("zh-CN");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>yyyy-MM-dd of today plus offset days.</summary>
        protected static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

        /// <summary>Week-schedule id of a seeded clinic (51, 52, 53) for the weekday of today plus offset.</summary>
        protected static string Week(string clinic, int offset)
        {
            DayOfWeek day = DateTime.Today.AddDays(offset).DayOfWeek;
            return clinic + (day == DayOfWeek.Sunday ? 7 : (int)day);
        }

        protected static string Json(object body) => JsonConvert.SerializeObject(body);

        protected static JToken Out(OSPResult result)
        {
            Assert.True(result.ErrorCode == 1, result.ErrorCode + " " + result.ErrorMsg);
            return JToken.Parse(result.OutMsg);
        }

        /// <summary>First column of the first row as text, values bound as :p0, :p1 ...; null when there is no row.</summary>
        protected static string Scalar(string sql, params object[] values)
        {
            var db = new DBAccessor("ZJHIS");
            return db.ExecuteSingle<string>(sql, Parameters(db, values));
        }

        protected static int Execute(string sql, params object[] values)
        {
            var db = new DBAccessor("ZJHIS");
            return db.ExecuteSql(sql, Parameters(db, values));
        }

        protected static DbParameter[] Parameters(DBAccessor db, params object[] values)
        {
            return values.Select((v, i) => db.CreateParameter(":p" + i, DbType.AnsiString, v, ParameterDirection.Input)).ToArray();
        }

        /// <summary>Refund specs the payment platform's stand-in recorded for an order number.</summary>
        protected static string Refunds(string order)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return client.DownloadString(ConfigurationManager.AppSettings["TuiFeiURL"] + "?order=" + Uri.EscapeDataString(order));
        }

        /// <summary>Sets an appSettings value until the returned scope is disposed (through Mono's loaded configuration).</summary>
        protected static IDisposable Setting(string key, string value)
        {
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var configuration = (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system, null);
            KeyValueConfigurationElement setting = configuration.AppSettings.Settings[key];
            string old = setting.Value;
            setting.Value = value;
            return new Restore(() => setting.Value = old);
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action action;

            public Restore(Action action)
            {
                this.action = action;
            }

            public void Dispose() => action();
        }
    }
}
