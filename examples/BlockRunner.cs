/*
 * Finds a function block type by the value of its Name attribute and reads the cycle options and
 * input values from the command line. It then drives the node through Initialize, repeated
 * BeforeUpdate, Update and AfterUpdate cycles, and a final Reset, printing every output socket
 * after each cycle. Input values are matched to input sockets by position and are applied again
 * before every cycle.
 */
using System;
using System.Globalization;
using System.Linq;
using JalriTro.Plugins;
using JalriTro.Plugins.FunctionBlocks;

namespace Examples
{
    /// <summary>
    /// Plays the block editor's part for one function block: finds it by its [Name], links and sets
    /// the given inputs, runs the cycles and prints the output sockets and any logged text.
    /// </summary>
    internal static class BlockRunner
    {
        public static int Run(string[] args)
        {
            // Only types in Add2's assembly that derive from CustomNode are searched, and the
            // first argument is compared with each of their Name attributes' GetName().
            var type = typeof(Add2).Assembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(CustomNode))
                && t.GetCustomAttributes(typeof(Name), false).Cast<Name>().Any(n => n.GetName() == args.FirstOrDefault()));
            if (type == null)
            {
                Console.Error.WriteLine("usage: Examples.exe block <NAME> [cycle=<ms>] [cycles=<n>] <input values in socket order>");
                return 2;
            }
            long cycle = 100;
            int cycles = 1;
            // Options count only while they directly follow the block name, and the first other
            // argument ends them. For "<NAME> cycles=3 cycle=50 1 - 2.5", cycles is 3, cycle is 50
            // and the values are "1", "-" and "2.5".
            var options = args.Skip(1).TakeWhile(a => a.StartsWith("cycle=") || a.StartsWith("cycles=")).ToArray();
            foreach (var option in options)
            {
                var value = option.Substring(option.IndexOf('=') + 1);
                if (option.StartsWith("cycles="))
                    cycles = int.Parse(value);
                else
                    cycle = long.Parse(value);
            }
            var values = args.Skip(1 + options.Length).ToArray();

            var node = (CustomNode)Activator.CreateInstance(type);
            node.ExternalTimeScale = 1;
            node.Logger = text => Console.WriteLine("log: " + text);
            node.Initialize();
            var inputs = node.GetInputSockets();
            // A "-" leaves that socket unlinked, and an unlinked socket is never given a value in
            // the cycle loop below.
            for (int i = 0; i < values.Length; i++)
                inputs[i].IsLinked = values[i] != "-";

            for (int c = 1; c <= cycles; c++)
            {
                for (int i = 0; i < values.Length; i++)
                    if (inputs[i].IsLinked)
                        Set(inputs[i], values[i]);
                // Each cycle calls the three update stages in this order, all with the same cycle
                // value.
                node.BeforeUpdate(cycle);
                node.Update(cycle);
                node.AfterUpdate(cycle);
                Console.WriteLine($"cycle {c}: " + string.Join(", ", node.GetOutputSockets().Select(s => s.Label + "=" + Show(s))));
            }
            node.Reset();
            return 0;
        }

        private static void Set(Socket socket, string text)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (socket)
            {
                // "1" gives true, "0" gives false and any other text goes to bool.Parse, so "True"
                // also works while "2" throws a FormatException. Socket types not listed in this
                // switch are left unchanged.
                case SocketBitInput s: s.Value = text == "1" || text != "0" && bool.Parse(text); break;
                case SocketByteInput s: s.Value = byte.Parse(text, inv); break;
                case SocketIntInput s: s.Value = int.Parse(text, inv); break;
                case SocketFloatInput s: s.Value = float.Parse(text, inv); break;
                case SocketDoubleInput s: s.Value = double.Parse(text, inv); break;
                case SocketDateTimeInput s: s.Value = DateTime.Parse(text, inv); break;
                case SocketTimeSpanInput s: s.Value = TimeSpan.Parse(text, inv); break;
            }
        }

        private static string Show(Socket socket)
        {
            // Value is read by reflection, so any socket type with a public Value property can be
            // shown. A DateTime prints in the sortable "s" form, and everything else uses the
            // invariant culture.
            var value = socket.GetType().GetProperty("Value").GetValue(socket);
            return value is DateTime d ? d.ToString("s") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
