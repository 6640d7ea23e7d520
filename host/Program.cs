// The start: does the hosting platform's part and no more. Creates OSPMenZhen, calls the
// operation named on the command line with the body read from a file (or "-" for standard
// input) and prints the OSPResult as JSON.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Brivivia.CSPAdapter.BizHandler;
using Brivivia.CSPAdapter.BizMenZhen.OSP;
using Newtonsoft.Json;

namespace Host
{
    /// <summary>
    /// Runs one OSPMenZhen operation chosen by exact name from Operations(). It sets zh-CN as the
    /// culture for the current thread and for new ones, reads the body as UTF-8, and invokes the
    /// method on a fresh OSPMenZhen. Exit codes are 2 for a usage error or unknown name, 1 when the
    /// operation throws, and 0 after the result is printed.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // UTF8Encoding(false) writes no byte-order mark, so the JSON on standard output starts
            // with its first character.
            Console.OutputEncoding = new UTF8Encoding(false);
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Host.exe <Operation> <file|->");
                Console.Error.WriteLine("operations: " + string.Join(", ", Operations().Select(m => m.Name)));
                return 2;
            }
            CultureInfo culture = CultureInfo.GetCultureInfo("zh-CN");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;

            MethodInfo operation = Operations().FirstOrDefault(m => m.Name == args[0]);
            if (operation == null)
            {
                Console.Error.WriteLine("unknown operation: " + args[0]);
                return 2;
            }
            string body = args[1] == "-" ? new StreamReader(Console.OpenStandardInput(), Encoding.UTF8).ReadToEnd() : File.ReadAllText(args[1], Encoding.UTF8);
            // Only the first parameter gets the body and each later one takes its declared
            // default, e.g. Op(string body, int page = 1) is called as Op(body, 1).
            object[] arguments = operation.GetParameters().Select((p, i) => i == 0 ? body : p.DefaultValue).ToArray();
            try
            {
                OSPResult result = (OSPResult)operation.Invoke(new OSPMenZhen(), arguments);
                Console.WriteLine(JsonConvert.SerializeObject(result));
                return 0;
            }
            catch (TargetInvocationException ex)
            {
                // Invoke wraps what the operation throws in TargetInvocationException, so
                // InnerException carries the operation's own exception and stack trace.
                Console.Error.WriteLine(ex.InnerException);
                return 1;
            }
        }

        private static MethodInfo[] Operations()
        {
            // A method qualifies only if it is public, instance, returns OSPResult and has string
            // as its first parameter; FirstOrDefault gives null for a method with no parameters,
            // so such methods are left out.
            return typeof(OSPMenZhen).GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.ReturnType == typeof(OSPResult) && m.GetParameters().FirstOrDefault()?.ParameterType == typeof(string))
                .ToArray();
        }
    }
}
