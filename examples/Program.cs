using System;
using System.Linq;

namespace Examples
{
    /// <summary>One short example per part; the first argument picks it, the rest is its input.</summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Input that doesn't parse gets the example's usage line and exit code 2, as with no input.
            try { return Run(args); }
            catch (FormatException) { return Run(args.Take(1).ToArray()); }
        }

        private static int Run(string[] args)
        {
            var rest = args.Skip(1).ToArray();
            switch (args.FirstOrDefault())
            {
                case "belnolix": return BelnoLixExample.Run(rest);
                case "opc": return OpcExample.Run(rest);
                case "engine": return EngineExample.Run(rest);
                case "block": return BlockRunner.Run(rest);
                case "ipc": return IpcExample.Run(rest);
                case "comdrv": return ComDrvExample.Run(rest);
                default:
                    Console.Error.WriteLine("usage: Examples.exe belnolix|engine|ipc|block|comdrv|opc [input...]");
                    return 2;
            }
        }
    }
}
