// Stands in for the simulation host: sends one request to a driver program over the FastRPC
// stand-in and prints the reply.
//   DriverHost.exe <guid> <Method> key=type:value ...
// Types: s string, b bool, i int, f float, ba/ia/fa comma-separated bool/int/float arrays.
// Prints each entry of the reply as "key = value"; exits 0 when the reply has ok=true, else 1.
using System;
using System.Globalization;
using System.Linq;
using FastRPC;

namespace DriverHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: DriverHost.exe <guid> <Method> key=type:value ...");
                return 1;
            }
            try
            {
                var request = new Message(args[1]);
                foreach (string arg in args.Skip(2)) Add(request, arg);
                Message reply;
                using (var client = new Client(new Guid(args[0]))) reply = client.Call(request);
                foreach (var entry in reply.Entries) Console.WriteLine(entry.Key + " = " + Show(entry.Value));
                return reply.GetBool("ok") ? 0 : 1;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }

        private static void Add(Message m, string arg)
        {
            int eq = arg.IndexOf('='), colon = eq < 0 ? -1 : arg.IndexOf(':', eq);
            if (colon < 0) throw new FormatException("Expected key=type:value, got '" + arg + "'.");
            string key = arg.Substring(0, eq), type = arg.Substring(eq + 1, colon - eq - 1), value = arg.Substring(colon + 1);
            string[] items = value.Length == 0 ? new string[0] : value.Split(',');
            switch (type)
            {
                case "s": m.SetString(key, value); break;
                case "b": m.SetBool(key, Bool(value)); break;
                case "i": m.SetInt(key, int.Parse(value, CultureInfo.InvariantCulture)); break;
                case "f": m.SetFloat(key, float.Parse(value, CultureInfo.InvariantCulture)); break;
                case "ba": m.SetBoolArray(key, items.Select(Bool).ToArray()); break;
                case "ia": m.SetIntArray(key, items.Select(x => int.Parse(x, CultureInfo.InvariantCulture)).ToArray()); break;
                case "fa": m.SetFloatArray(key, items.Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray()); break;
                default: throw new FormatException("Unknown type '" + type + "' in '" + arg + "'.");
            }
        }

        private static bool Bool(string s) => s == "1" || (s != "0" && bool.Parse(s));

        private static string Show(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return s;
                case float f: return f.ToString(CultureInfo.InvariantCulture);
                case System.Collections.IEnumerable items:
                    return string.Join(",", items.Cast<object>().Select(Show));
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
