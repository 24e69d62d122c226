/*
 * Plays both the simulation host and a JalriTro.IPC caller on the same named map. The host writes
 * each argument into the next free input slot of its type, and the first Update reports them to
 * the caller through the input events. The caller then copies each input into a free output of the
 * same name, and the second Update publishes the outputs for the host to read back. The map holds
 * three equal areas for inputs, outputs and memories, each with ten blocks of slots made of a
 * 137-byte name followed by the value.
 */
using System;
using System.Globalization;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading;
using JalriTro.IPC;

namespace Examples
{
    /// <summary>
    /// A caller of JalriTro.IPC beside the simulation host, played here by the example itself on the same named map:
    /// the host writes each <c>type:name=value</c> into an input; the caller hears it through the input events, copies
    /// it to an output of the same name and publishes it; the host reads the output back.
    /// </summary>
    internal static class IpcExample
    {
        private static readonly string[] Types = { "bit", "byte", "short", "int", "long", "float", "double", "string", "datetime", "timespan" };
        /// <summary>
        /// Counts and Sizes are indexed like Types. Bit has 512 slots and every other type 256, and
        /// a string value takes the same 137 bytes as a name.
        /// </summary>
        private static readonly int[] Counts = { 512, 256, 256, 256, 256, 256, 256, 256, 256, 256 };
        private static readonly int[] Sizes = { 1, 1, 2, 4, 8, 4, 8, 137, 8, 8 };
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static int Run(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Examples.exe ipc type:name=value ...  (types: " + string.Join(", ", Types) + ")");
                return 2;
            }

            // The host's side: the same named map and mutex, in the map's layout (inputs, outputs, memories; in each,
            // ten blocks in the order above; each slot a 137-byte name, then the value).
            long area = Enumerable.Range(0, 10).Sum(k => (long)Counts[k] * (137 + Sizes[k]));
            // The map is sized for three areas: inputs at 0, outputs at area and memories at 2 *
            // area.
            var view = MemoryMappedFile.CreateOrOpen("JalriTro.MemoryMappedFile.2", 3 * area).CreateViewAccessor();
            var mutex = new Mutex(false, "JalriTro.Mutex.2");
            // At adds the sizes of all earlier blocks to start, then whole slots up to the
            // address. For int address 2 in the inputs that is 512*138 + 256*138 + 256*139 + 2*141
            // = 141850.
            long At(int block, int address, long start) =>
                start + Enumerable.Range(0, block).Sum(k => (long)Counts[k] * (137 + Sizes[k])) + address * (137 + Sizes[block]);

            var map = MemoryMap.Instance;
            map.InputsNameChanged += (s, e) => Console.WriteLine("caller: inputs named " + string.Join(", ", All(e).Select(m => m.Name)));
            map.InputsValueChanged += (s, e) => Console.WriteLine("caller: input values " + string.Join(", ", All(e).Select(m => m.Name + " = " + Value(m))));

            // "int:speed=5" gives block 3, name "speed" and text "5". The name ends at its first
            // '=', and the text is everything after the first '=' in the argument.
            var items = args.Select(a => (block: Array.IndexOf(Types, a.Split(':')[0]), name: a.Substring(a.IndexOf(':') + 1).Split('=')[0], text: a.Substring(a.IndexOf('=') + 1))).ToArray();
            // used counts the slots taken in each block, so repeated types fill consecutive
            // addresses from 0.
            var used = new int[10];
            // The input slots are written while the named mutex is held, and it is released before
            // the caller's Update.
            mutex.WaitOne();
            foreach (var (block, name, text) in items)
            {
                var value = Encode(block, text);
                var at = At(block, used[block]++, 0);
                view.WriteArray(at, Slot(name), 0, 137);
                view.WriteArray(at + 137, value, 0, value.Length);
                Console.WriteLine($"host:   input {Types[block]}[{used[block] - 1}] {name} = {text}");
            }
            mutex.ReleaseMutex();

            // The two handlers attached above print whatever input changes this Update reports.
            map.Update();
            // The map holds a name cut to Memory.MaxNameLength characters, so the input is looked up under that.
            var outputs = items.Select(i => CopyToOutput(map, i.block, i.name.Substring(0, Math.Min(i.name.Length, Memory.MaxNameLength)))).ToArray();
            for (var i = 0; i < items.Length; i++)
                Console.WriteLine($"caller: output {Types[items[i].block]}[{outputs[i].Address}] {outputs[i].Name} = {Value(outputs[i])}");
            // This second Update publishes the copied outputs so that the host can read them
            // below.
            map.Update();

            mutex.WaitOne();
            for (var i = 0; i < items.Length; i++)
            {
                // Each output is read at the address the map handed out, inside the output area
                // that starts at area.
                var (block, address) = (items[i].block, outputs[i].Address);
                var at = At(block, address, area);
                var bytes = new byte[Sizes[block]];
                // The value bytes are read first, then the name from the start of the same slot.
                view.ReadArray(at + 137, bytes, 0, bytes.Length);
                var slot = new byte[137];
                view.ReadArray(at, slot, 0, 137);
                Console.WriteLine($"host:   output {Types[block]}[{address}] {Text(slot)} = {Decode(block, bytes)}");
            }
            mutex.ReleaseMutex();
            return 0;
        }

        private static JalriTro.IPC.Memory<T> Copy<T>(JalriTro.IPC.Memory<T> from, JalriTro.IPC.Memory<T> to) where T : IEquatable<T>
        {
            // The name is copied before the value, and the output memory is returned so that its
            // Address can be printed.
            to.Name = from.Name;
            to.Value = from.Value;
            return to;
        }

        private static Memory CopyToOutput(MemoryMap map, int block, string name) => block switch
        {
            0 => Copy(map.GetBit(name, MemoryType.Input), map.GetBit(MemoryType.Output)),
            1 => Copy(map.GetByte(name, MemoryType.Input), map.GetByte(MemoryType.Output)),
            2 => Copy(map.GetShort(name, MemoryType.Input), map.GetShort(MemoryType.Output)),
            3 => Copy(map.GetInt(name, MemoryType.Input), map.GetInt(MemoryType.Output)),
            4 => Copy(map.GetLong(name, MemoryType.Input), map.GetLong(MemoryType.Output)),
            5 => Copy(map.GetFloat(name, MemoryType.Input), map.GetFloat(MemoryType.Output)),
            6 => Copy(map.GetDouble(name, MemoryType.Input), map.GetDouble(MemoryType.Output)),
            7 => Copy(map.GetString(name, MemoryType.Input), map.GetString(MemoryType.Output)),
            8 => Copy(map.GetDateTime(name, MemoryType.Input), map.GetDateTime(MemoryType.Output)),
            _ => Copy(map.GetTimeSpan(name, MemoryType.Input), map.GetTimeSpan(MemoryType.Output)),
        };

        /// <summary>
        /// Flattens all ten typed arrays so the handlers can print every changed memory, whatever
        /// its type.
        /// </summary>
        private static Memory[] All(MemoriesChangedEventArgs e) => new Memory[][]
        {
            e.MemoriesBit, e.MemoriesByte, e.MemoriesShort, e.MemoriesInt, e.MemoriesLong,
            e.MemoriesFloat, e.MemoriesDouble, e.MemoriesString, e.MemoriesDateTime, e.MemoriesTimeSpan,
        }.SelectMany(m => m).ToArray();

        /// <summary>
        /// Value is declared on the generic Memory&lt;T&gt;, so it is read by reflection through
        /// the base Memory reference.
        /// </summary>
        private static object Value(Memory m) => m.GetType().GetProperty("Value").GetValue(m);

        /// <summary>
        /// Numbers are encoded with BitConverter in the machine's byte order. DateTime and TimeSpan
        /// are stored as their Int64 tick counts, and a string value is a whole 137-byte slot.
        /// </summary>
        private static byte[] Encode(int block, string text) => block switch
        {
            0 => new[] { bool.Parse(text) ? (byte)1 : (byte)0 },
            1 => new[] { byte.Parse(text, Inv) },
            2 => BitConverter.GetBytes(short.Parse(text, Inv)),
            3 => BitConverter.GetBytes(int.Parse(text, Inv)),
            4 => BitConverter.GetBytes(long.Parse(text, Inv)),
            5 => BitConverter.GetBytes(float.Parse(text, Inv)),
            6 => BitConverter.GetBytes(double.Parse(text, Inv)),
            7 => Slot(text),
            8 => BitConverter.GetBytes(DateTime.Parse(text, Inv).Ticks),
            _ => BitConverter.GetBytes(TimeSpan.Parse(text, Inv).Ticks),
        };

        /// <summary>
        /// Reverses Encode block by block. The last case is cast to object so that all arms share
        /// one result type.
        /// </summary>
        private static object Decode(int block, byte[] b) => block switch
        {
            0 => b[0] != 0,
            1 => b[0],
            2 => BitConverter.ToInt16(b, 0),
            3 => BitConverter.ToInt32(b, 0),
            4 => BitConverter.ToInt64(b, 0),
            5 => BitConverter.ToSingle(b, 0),
            6 => BitConverter.ToDouble(b, 0),
            7 => Text(b),
            8 => new DateTime(BitConverter.ToInt64(b, 0)),
            _ => (object)new TimeSpan(BitConverter.ToInt64(b, 0)),
        };

        /// <summary>A string slot as the host writes it: length in bytes, the 8-byte hash of the text, the UTF-16 text (64 characters at most).</summary>
        private static byte[] Slot(string text)
        {
            // Cutting the text to 64 characters keeps its UTF-16 form at 128 bytes at most, which
            // fits both the length byte and the text space after the 9 header bytes.
            text = text.Length > 64 ? text.Substring(0, 64) : text;
            var slot = new byte[137];
            var bytes = Encoding.Unicode.GetBytes(text);
            var hash = 3074457345618258791ul;
            foreach (var c in text)
                hash = (hash + c) * 3074457345618258799ul;
            // Byte 0 holds the byte count, bytes 1 to 8 the hash and bytes 9 onward the text. For
            // "ab", slot[0] is 4 and the text fills bytes 9 to 12.
            slot[0] = (byte)bytes.Length;
            BitConverter.GetBytes(hash).CopyTo(slot, 1);
            bytes.CopyTo(slot, 9);
            return slot;
        }

        /// <summary>
        /// A byte count of 0 reads as null; otherwise exactly slot[0] bytes from offset 9 are
        /// decoded as UTF-16.
        /// </summary>
        private static string Text(byte[] slot) => slot[0] == 0 ? null : Encoding.Unicode.GetString(slot, 9, slot[0]);
    }
}
