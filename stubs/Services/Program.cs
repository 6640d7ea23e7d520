// Stand-in host for the three outside servers the adapter talks to and that can't be had here:
// the insurance platform (InsuranceService.cs), the payment platform's refund entry (RefundService.cs)
// and the patient-binding SOAP service (BindingService.cs). One HttpListener on
// http://127.0.0.1:<port>/ (port: first argument, else env SERVICES_PORT, else 18090); requests are
// handled one at a time, state is kept in memory, the log goes to services.log in the working folder.
// Exits with code 1 when the port can't be taken.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Services
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVICES_PORT");
            if (string.IsNullOrEmpty(portText))
            {
                portText = "18090";
            }
            if (!int.TryParse(portText, out int port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("Services: bad port '" + portText + "'");
                return 2;
            }
            string hisConn = Environment.GetEnvironmentVariable("HIS_CONN");
            if (string.IsNullOrEmpty(hisConn))
            {
                hisConn = "Host=127.0.0.1;Port=54329;Database=his;Username=postgres";
            }

            string prefix = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            try
            {
                listener.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Services: cannot listen on " + prefix + ": " + e.Message);
                Log.Write("cannot listen on " + prefix + ": " + e.Message);
                return 1;
            }

            var insurance = new InsuranceService(hisConn);
            var refund = new RefundService();
            var binding = new BindingService();
            Log.Write("listening on " + prefix);
            Console.WriteLine("Services listening on " + prefix);

            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception e)
                {
                    Log.Write("accept failed: " + e.Message);
                    if (!listener.IsListening)
                    {
                        return 1;
                    }
                    continue;
                }
                try
                {
                    Dispatch(ctx, insurance, refund, binding);
                }
                catch (Exception e)
                {
                    Log.Write("request failed: " + e);
                    try
                    {
                        Reply(ctx, 500, "text/plain; charset=utf-8", "internal error: " + e.Message);
                    }
                    catch
                    {
                        // the client is gone
                    }
                }
            }
        }

        private static void Dispatch(HttpListenerContext ctx, InsuranceService insurance, RefundService refund, BindingService binding)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath.TrimEnd('/');
            string method = req.HttpMethod.ToUpperInvariant();

            if (path == "/xtpt/xaservice/invoke")
            {
                if (method != "POST")
                {
                    Reply(ctx, 405, "text/plain; charset=utf-8", "POST only");
                    return;
                }
                Reply(ctx, 200, "application/json; charset=utf-8", insurance.Invoke(ReadBody(req)));
            }
            else if (path == "/refund")
            {
                if (method == "POST")
                {
                    Reply(ctx, 200, "text/plain; charset=utf-8", refund.Take(ReadBody(req)));
                }
                else if (method == "GET")
                {
                    Reply(ctx, 200, "text/plain; charset=utf-8", refund.List(req.QueryString["order"]));
                }
                else
                {
                    Reply(ctx, 405, "text/plain; charset=utf-8", "GET or POST only");
                }
            }
            else if (path == "/zhyl")
            {
                if (method != "POST")
                {
                    Reply(ctx, 405, "text/plain; charset=utf-8", "POST only");
                    return;
                }
                BindingService.SoapAnswer answer = binding.Handle(ReadBody(req));
                Reply(ctx, answer.Status, "text/xml; charset=utf-8", answer.Xml);
            }
            else
            {
                Reply(ctx, 404, "text/plain; charset=utf-8", "not found: " + path);
            }
        }

        /// <summary>The request body as UTF-8 text (the callers all send UTF-8).</summary>
        private static string ReadBody(HttpListenerRequest req)
        {
            using (var ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                return new UTF8Encoding(false).GetString(ms.ToArray());
            }
        }

        private static void Reply(HttpListenerContext ctx, int status, string contentType, string text)
        {
            byte[] bytes = new UTF8Encoding(false).GetBytes(text ?? "");
            HttpListenerResponse res = ctx.Response;
            res.StatusCode = status;
            res.ContentType = contentType;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.OutputStream.Close();
            res.Close();
        }
    }

    /// <summary>Appends lines to services.log in the working folder.</summary>
    internal static class Log
    {
        private static readonly object Gate = new object();

        public static void Write(string text)
        {
            lock (Gate)
            {
                try
                {
                    File.AppendAllText("services.log",
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine,
                        new UTF8Encoding(false));
                }
                catch
                {
                    // logging must never stop a reply
                }
            }
        }
    }
}
