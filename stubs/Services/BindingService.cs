// Stand-in for the hospital's patient-binding SOAP 1.1 service (contract IWsZhyl behind WsZhylClient):
// POST /zhyl, text/xml; charset=utf-8, SOAPAction "" (not checked). Namespace
// http://zhyl.ws.web.his.vendor.example/, document/literal wrapped: the request body holds
// <op xmlns="ns"><arg0 xmlns="">text</arg0></op> (arg0 qualified or not is accepted; a missing arg0
// counts as empty), the answer is <opResponse xmlns="ns"><return xmlns="">text</return></opResponse>.
// An unknown operation or unreadable XML gets a SOAP fault (HTTP 500).
//
// arg0 convention (all three operations take and return one string):
//   patientInfoBinding(arg0):   arg0 is the text of a JSON object describing the patient binding.
//                               The binding key is its "jiuZhenKH" property (name matched without case)
//                               if present, else the value of its first property. The whole arg0 text
//                               is stored under that key (a second binding of the same key replaces it).
//                               -> {"code":"0","message":"绑定成功"}, or code "1" when arg0 is not a
//                               JSON object or gives no non-empty key.
//   patientInfoUnbinding(arg0): arg0 is the same kind of JSON object, or just the key as plain text.
//                               -> {"code":"0","message":"解绑成功"}, or {"code":"1","message":"未绑定"}.
//   getPatientInfo(arg0):       arg0 is the key, or a JSON object giving the key as above.
//                               -> the stored arg0 text of the binding, or {"code":"1","message":"未绑定"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Services
{
    internal sealed class BindingService
    {
        private const string Ns = "http://zhyl.ws.web.his.vendor.example/";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        internal sealed class SoapAnswer
        {
            public int Status;
            public string Xml;
        }

        private readonly Dictionary<string, string> bindings = new Dictionary<string, string>();
        private readonly object gate = new object();

        public SoapAnswer Handle(string body)
        {
            lock (gate)
            {
                SoapAnswer answer;
                try
                {
                    answer = HandleCore(body);
                }
                catch (XmlException e)
                {
                    answer = Fault("soap:Client", "请求不是合法的XML:" + e.Message);
                }
                Log.Write("zhyl in: " + body);
                Log.Write("zhyl out: " + answer.Xml);
                return answer;
            }
        }

        private SoapAnswer HandleCore(string body)
        {
            var doc = new XmlDocument();
            doc.LoadXml(body ?? "");
            XmlElement envelope = doc.DocumentElement;
            XmlElement soapBody = envelope == null ? null : Children(envelope).FirstOrDefault(e => e.LocalName == "Body");
            XmlElement op = soapBody == null ? null : Children(soapBody).FirstOrDefault();
            if (op == null)
            {
                return Fault("soap:Client", "缺少soap:Body中的操作元素");
            }
            XmlElement arg = Children(op).FirstOrDefault(e => e.LocalName == "arg0");
            string arg0 = arg == null ? "" : arg.InnerText;

            string result;
            switch (op.LocalName)
            {
                case "patientInfoBinding": result = Bind(arg0); break;
                case "patientInfoUnbinding": result = Unbind(arg0); break;
                case "getPatientInfo": result = Get(arg0); break;
                default: return Fault("soap:Client", "未知的操作:" + op.LocalName);
            }
            return new SoapAnswer { Status = 200, Xml = Envelope(op.LocalName + "Response", result) };
        }

        #region 业务

        private string Bind(string arg0)
        {
            JObject obj = AsObject(arg0);
            if (obj == null)
            {
                return Result("1", "入参不是JSON对象");
            }
            string key = KeyOf(obj);
            if (string.IsNullOrEmpty(key))
            {
                return Result("1", "入参中没有就诊卡号(jiuZhenKH)");
            }
            bindings[key] = arg0;
            return Result("0", "绑定成功");
        }

        private string Unbind(string arg0)
        {
            string key = KeyOfArg(arg0);
            if (string.IsNullOrEmpty(key) || !bindings.Remove(key))
            {
                return Result("1", "未绑定");
            }
            return Result("0", "解绑成功");
        }

        private string Get(string arg0)
        {
            string key = KeyOfArg(arg0);
            if (!string.IsNullOrEmpty(key) && bindings.TryGetValue(key, out string stored))
            {
                return stored;
            }
            return Result("1", "未绑定");
        }

        /// <summary>The key from a JSON object text, or the trimmed text itself when it is no JSON object.</summary>
        private static string KeyOfArg(string arg0)
        {
            JObject obj = AsObject(arg0);
            return obj != null ? KeyOf(obj) : (arg0 ?? "").Trim();
        }

        private static string KeyOf(JObject obj)
        {
            JProperty prop = obj.Properties().FirstOrDefault(p => string.Equals(p.Name, "jiuZhenKH", StringComparison.OrdinalIgnoreCase))
                             ?? obj.Properties().FirstOrDefault();
            if (prop == null || !(prop.Value is JValue value) || value.Type == JTokenType.Null)
            {
                return null;
            }
            return value.ToString().Trim();
        }

        private static JObject AsObject(string text)
        {
            string t = (text ?? "").Trim();
            if (!t.StartsWith("{", StringComparison.Ordinal))
            {
                return null;
            }
            try
            {
                return JObject.Parse(t);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Result(string code, string message)
        {
            return new JObject { ["code"] = code, ["message"] = message }.ToString(Newtonsoft.Json.Formatting.None);
        }

        #endregion

        #region SOAP

        private static IEnumerable<XmlElement> Children(XmlNode node)
        {
            return node.ChildNodes.OfType<XmlElement>();
        }

        private static string Envelope(string responseName, string result)
        {
            return Write(w =>
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("soap", "Body", SoapNs);
                w.WriteStartElement(responseName, Ns);
                w.WriteStartElement("return", "");
                w.WriteString(result);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        private static SoapAnswer Fault(string code, string reason)
        {
            string xml = Write(w =>
            {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("soap", "Body", SoapNs);
                w.WriteStartElement("soap", "Fault", SoapNs);
                w.WriteElementString("faultcode", "", code);
                w.WriteElementString("faultstring", "", reason);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            });
            return new SoapAnswer { Status = 500, Xml = xml };
        }

        private static string Write(Action<XmlWriter> body)
        {
            var sb = new StringBuilder();
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter w = XmlWriter.Create(new StringWriter(sb), settings))
            {
                body(w);
            }
            return sb.ToString();
        }

        #endregion
    }
}
