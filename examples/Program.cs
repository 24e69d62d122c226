using System;
using System.Linq;

namespace Examples
{
    /// <summary>One short example per part; the first argument picks it, the rest is its input.</summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var rest = args.Skip(1).ToArray();
            switch (args.FirstOrDefault())
            {
                case "belnolix": return BelnoLixExample.Run(rest);
                case "comdrv": return ComDrvExample.Run(rest);
                default:
                    Console.Error.WriteLine("usage: Examples.exe belnolix|engine|ipc|block|comdrv|opc [input...]");
                    return 2;
            }
        }
    }
}
