/*
 * Drives the engine's MemoryMap from both sides. Plain NAME=VALUE pairs become named memories
 * through the caller's API, while host: pairs are written straight into the input blocks of the
 * shared memory-mapped file under the named mutex. Two Update calls separate the phases, so the
 * printed events show which changes reach the caller. At the end every named input, output and
 * plain memory is listed.
 */
using System;
using System.Globalization;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading;
using JalriTro.Engine;

namespace Examples
{
    /// <summary>
    /// Plays both sides of the shared map: a caller names and sets memories and calls Update; then
    /// the simulation host opens the same named map, writes inputs, and the caller's next Update
    /// raises the events for them.
    /// </summary>
    internal static class EngineExample
    {
        // The map's layout as the host knows it: inputs first (bits, ints, floats), each slot a
        // name header (length byte, hash, 128 bytes of UTF-16 text) followed by its value.
        private const int Header = 1 + 8 + 128;
        /// <summary>
        /// These are the byte offsets of the bit, int and float input blocks. Bits begin at 0, ints
        /// follow BitCount slots of 138 bytes, and floats follow a further IntCount slots of 141
        /// bytes.
        /// </summary>
        private static readonly int[] InputBlockStarts =
            { 0, MemoryMap.BitCount * (Header + 1), MemoryMap.BitCount * (Header + 1) + MemoryMap.IntCount * (Header + 4) };
        private static readonly int[] ValueSizes = { 1, 4, 4 };

        public static int Run(string[] args)
        {
            // Each argument is split at its first '=' only, so a value may itself contain '='. An
            // argument without '=' yields a one-element array, which brings up the usage text.
            var local = args.Where(a => !a.StartsWith("host:")).Select(a => a.Split(new[] { '=' }, 2)).ToArray();
            var host = args.Where(a => a.StartsWith("host:")).Select(a => a.Substring(5).Split(new[] { '=' }, 2)).ToArray();
            // Host values must parse as a bit, int or float, because those are the only input
            // blocks whose offsets this example knows.
            if (args.Length == 0 || local.Concat(host).Any(p => p.Length != 2) || host.Any(p => Kind(p[1]) > 2))
            {
                Console.Error.WriteLine("usage: Examples.exe engine NAME=VALUE... host:NAME=VALUE...");
                Console.Error.WriteLine("  VALUE is a bit (true/false), int, float, DateTime or TimeSpan; the host writes bit, int or float inputs");
                return 2;
            }

            // All six handlers are attached before either Update, so every event either call
            // raises is printed.
            MemoryMap map = MemoryMap.Instance;
            map.InputsNameChanged += (s, e) => Print("InputsNameChanged", e);
            map.InputsValueChanged += (s, e) => Print("InputsValueChanged", e);
            map.OutputsNameChanged += (s, e) => Print("OutputsNameChanged", e);
            map.OutputsValueChanged += (s, e) => Print("OutputsValueChanged", e);
            map.MemoriesNameChanged += (s, e) => Print("MemoriesNameChanged", e);
            map.MemoriesValueChanged += (s, e) => Print("MemoriesValueChanged", e);

            // Caller side: each pair takes the first free memory of its value's type.
            foreach (var p in local)
                SetMemory(map, p[0], p[1]);
            Console.WriteLine("caller: Update (its own writes raise no event)");
            map.Update();

            // Host side: the same named map and mutex, written as the simulation host would.
            var next = new int[3];
            using (var file = MemoryMappedFile.OpenExisting("JalriTro.MemoryMappedFile.ID"))
            using (var view = file.CreateViewAccessor())
            using (var mutex = Mutex.OpenExisting("JalriTro.Mutex.ID"))
            {
                mutex.WaitOne();
                foreach (var p in host)
                {
                    int kind = Kind(p[1]);
                    // next holds the next free slot for each kind. The second int pair therefore
                    // lands at InputBlockStarts[1] + 1 * 141, and its value starts 137 bytes
                    // further on.
                    long slot = InputBlockStarts[kind] + next[kind]++ * (Header + ValueSizes[kind]);
                    WriteName(view, slot, p[0]);
                    // A bit is stored as one byte, 1 for true and 0 for false; ints and floats
                    // take four bytes each.
                    if (kind == 0) view.Write(slot + Header, bool.Parse(p[1]) ? (byte)1 : (byte)0);
                    if (kind == 1) view.Write(slot + Header, int.Parse(p[1], CultureInfo.InvariantCulture));
                    if (kind == 2) view.Write(slot + Header, float.Parse(p[1], CultureInfo.InvariantCulture));
                    Console.WriteLine($"host: wrote input {p[0]} = {p[1]}");
                }
                mutex.ReleaseMutex();
            }

            Console.WriteLine("caller: Update");
            map.Update();

            Console.WriteLine("named memories:");
            // DateTime and TimeSpan are listed only for plain memories, because that is the only
            // place SetMemory puts such values.
            foreach (MemoryType type in new[] { MemoryType.Input, MemoryType.Output, MemoryType.Memory })
            {
                List(map.GetBitMemories(type));
                List(map.GetIntMemories(type));
                List(map.GetFloatMemories(type));
                if (type != MemoryType.Memory) continue;
                List(map.GetDateTimeMemories(type));
                List(map.GetTimeSpanMemories(type));
            }
            return 0;
        }

        /// <summary>0 bit, 1 int, 2 float, 3 DateTime, 4 TimeSpan, 5 none.</summary>
        private static int Kind(string text)
        {
            var c = CultureInfo.InvariantCulture;
            // The order of the checks matters. "true" is a bit, "5" is taken as an int before
            // float is tried, and "01:30" becomes a TimeSpan because TimeSpan is tried before
            // DateTime.
            if (bool.TryParse(text, out _)) return 0;
            if (int.TryParse(text, NumberStyles.Integer, c, out _)) return 1;
            if (float.TryParse(text, NumberStyles.Float, c, out _)) return 2;
            if (TimeSpan.TryParse(text, c, out _)) return 4;
            if (DateTime.TryParse(text, c, DateTimeStyles.None, out _)) return 3;
            return 5;
        }

        private static void SetMemory(MemoryMap map, string name, string text)
        {
            var c = CultureInfo.InvariantCulture;
            switch (Kind(text))
            {
                case 0: { var m = map.GetBit(MemoryType.Memory); m.Name = name; m.Value = bool.Parse(text); break; }
                case 1: { var m = map.GetInt(MemoryType.Memory); m.Name = name; m.Value = int.Parse(text, c); break; }
                case 2: { var m = map.GetFloat(MemoryType.Memory); m.Name = name; m.Value = float.Parse(text, c); break; }
                case 3: { var m = map.GetDateTime(MemoryType.Memory); m.Name = name; m.Value = DateTime.Parse(text, c); break; }
                case 4: { var m = map.GetTimeSpan(MemoryType.Memory); m.Name = name; m.Value = TimeSpan.Parse(text, c); break; }
                // Text of kind 5 leaves the map untouched.
                default: Console.WriteLine($"caller: skipped {name}: '{text}' is no bit, int, float, DateTime or TimeSpan"); return;
            }
            Console.WriteLine($"caller: set memory {name} = {text}");
        }

        // A name header: its byte count, the hash the library compares names by, then UTF-16 text.
        private static void WriteName(MemoryMappedViewAccessor view, long slot, string name)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(name);
            // The text is capped at 128 bytes, which is 64 UTF-16 characters, and the length byte
            // holds that capped count. The hash is still computed over every character of the
            // name.
            int length = Math.Min(128, bytes.Length);
            ulong hash = 3074457345618258791ul;
            foreach (char ch in name)
                hash = (hash + ch) * 3074457345618258799ul;
            view.Write(slot, (byte)length);
            // An empty name is written with a hash of 0.
            view.Write(slot + 1, name.Length == 0 ? 0ul : hash);
            view.WriteArray(slot + 9, bytes, 0, length);
        }

        private static void Print(string name, MemoriesChangedEventArgs e)
        {
            Console.WriteLine($"event {name}:");
            List(e.MemoriesBit);
            List(e.MemoriesInt);
            List(e.MemoriesFloat);
            List(e.MemoriesDateTime);
            List(e.MemoriesTimeSpan);
        }

        private static void List<T>(JalriTro.Engine.Memory<T>[] memories) where T : IEquatable<T>
        {
            // Memories without a name are skipped, so unused slots in each block are not printed.
            foreach (var m in memories.Where(m => m.HasName))
                Console.WriteLine(FormattableString.Invariant($"  {m.MemoryType} {typeof(T).Name}[{m.Address}] {m.Name} = {m.Value}"));
        }
    }
}
