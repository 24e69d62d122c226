/*
 * Drives MemoryMap.Instance the way a caller does, while the Host class below reads and writes the
 * same named shared memory directly, so each test checks both sides of one exchange. The
 * constructor resets both sides before each test. Each test then writes on one side, calls
 * Map.Update to exchange, and asserts on the other side. The map and the shared memory are
 * process-wide, so event handlers are removed before asserting, and the class runs in the serial
 * MemoryMap collection.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading;
using JalriTro.IPC;
using Xunit;

namespace Tests
{
    /// <summary>JalriTro.IPC through MemoryMap.Instance as a caller uses it; <see cref="Host"/> plays the simulation host.</summary>
    [Collection("MemoryMap")]
    public class IpcTests
    {
        private static readonly MemoryMap Map = MemoryMap.Instance;

        // The getters in the order of the blocks (Create's order), by name and by address.
        private static readonly Func<string, MemoryType, Memory>[] ByName =
        {
            Map.GetBit, Map.GetByte, Map.GetShort, Map.GetInt, Map.GetLong,
            Map.GetFloat, Map.GetDouble, Map.GetString, Map.GetDateTime, Map.GetTimeSpan,
        };
        /// <summary>
        /// Indexed by the same block number as ByName and as Host's Counts and Sizes, so
        /// EachGetterReachesItsOwnBlock can pick both getters and the host block from one index.
        /// </summary>
        private static readonly Func<int, MemoryType, Memory>[] ByAddress =
        {
            Map.GetBit, Map.GetByte, Map.GetShort, Map.GetInt, Map.GetLong,
            Map.GetFloat, Map.GetDouble, Map.GetString, Map.GetDateTime, Map.GetTimeSpan,
        };

        /// <summary>
        /// Runs before each test in this order: Host.Zero wipes all three areas of the shared
        /// memory, Clear empties the map's own entries, and the closing Update brings the map in
        /// line with the zeroed bytes. This way no name, value or allocation from an earlier test
        /// leaks in.
        /// </summary>
        public IpcTests()
        {
            Host.Zero();
            Map.Clear();
            Map.Update();
        }

        [Fact]
        public void CallerPublishesOutputsAndPullsInputsByNameAndAddress()
        {
            var speed = Map.GetDouble(MemoryType.Output);
            speed.Name = "Speed";
            speed.Value = 12.5;
            // Host side: input area, block 4 (long), address 5, holding the eight little-endian
            // bytes of 42.
            Host.Write(MemoryType.Input, 4, 5, "Count", BitConverter.GetBytes(42L));
            Map.Update();

            // Update pushed the output: the double sits in output block 6 at the address the map
            // handed out.
            Assert.Equal("Speed", Host.ReadName(MemoryType.Output, 6, speed.Address));
            Assert.Equal(12.5, BitConverter.ToDouble(Host.ReadValue(MemoryType.Output, 6, speed.Address), 0));
            var count = Map.GetLong("Count", MemoryType.Input);
            Assert.Equal(42L, count.Value);
            Assert.Same(count, Map.GetLong(5, MemoryType.Input));
            // Addresses are handed out in order, so the next unnamed double in the output area is
            // the one after Speed.
            Assert.Equal(speed.Address + 1, Map.GetDouble(MemoryType.Output).Address);
        }

        [Fact]
        public void HostChangesReachEveryHandlerOfTheirAreaOnly()
        {
            var calls = new List<string>();
            MemoriesChangedEventHandler a = (s, e) => calls.Add("A " + string.Join(",", e.MemoriesInt.Select(m => m.Name + "=" + m.Value)));
            MemoriesChangedEventHandler b = (s, e) => calls.Add("B " + string.Join(",", e.MemoriesInt.Select(m => m.Name + "=" + m.Value)));
            MemoriesChangedEventHandler names = (s, e) => calls.Add("names " + string.Join(",", e.MemoriesInt.Select(m => m.Name)));
            MemoriesChangedEventHandler others = (s, e) => calls.Add("other area");
            // Only input events should fire; the handlers on outputs and memories must not run for
            // a host write into the input area.
            Map.InputsValueChanged += a;
            Map.InputsValueChanged += b;
            Map.InputsNameChanged += names;
            Map.OutputsValueChanged += others;
            Map.MemoriesValueChanged += others;

            Host.Write(MemoryType.Input, 3, 2, "Level", BitConverter.GetBytes(7));
            Map.Update();
            // Handlers come off before asserting, so a failing assertion cannot leave them
            // attached to the shared instance for later tests.
            Map.InputsValueChanged -= a;
            Map.InputsValueChanged -= b;
            Map.InputsNameChanged -= names;
            Map.OutputsValueChanged -= others;
            Map.MemoriesValueChanged -= others;

            // One Update raises the name event before the value events, and value handlers run in
            // the order they were added.
            Assert.Equal(new[] { "names Level", "A Level=7", "B Level=7" }, calls);
        }

        [Fact]
        public void StringsAreCutTo64AndCarriedThroughTheSlot()
        {
            // 70 characters in all. Only the first 64 fit a 137-byte slot: after the length byte
            // and the 8-byte hash, 128 bytes remain, which is 64 UTF-16 characters.
            var text = new string('x', 60) + "0123456789";
            var label = Map.GetString(MemoryType.Output);
            label.Name = "Label";
            label.Value = text;
            Host.Write(MemoryType.Input, 7, 0, "Reply", Host.Slot("from the host"));
            Map.Update();

            Assert.Equal(text.Substring(0, 64), Host.Text(Host.ReadValue(MemoryType.Output, 7, label.Address)));
            Assert.Equal("from the host", Map.GetString("Reply", MemoryType.Input).Value);
        }

        [Theory]
        [InlineData(63)]
        [InlineData(64)]
        [InlineData(65)]
        [InlineData(200)]
        public void StringValuesKeepAtMost64Characters(int length)
        {
            var m = Map.GetString(MemoryType.Memory);
            m.Value = new string('s', length);
            // 63 stays 63; 64, 65 and 200 all become 64.
            Assert.Equal(Math.Min(length, 64), m.Value.Length);
        }

        [Theory]
        [InlineData(MemoryType.Input, 0, true)]
        [InlineData(MemoryType.Output, 1, (byte)200)]
        [InlineData(MemoryType.Memory, 2, (short)-300)]
        [InlineData(MemoryType.Input, 3, 70000)]
        [InlineData(MemoryType.Output, 4, 5000000000L)]
        [InlineData(MemoryType.Memory, 5, 1.5f)]
        [InlineData(MemoryType.Input, 6, -2.25)]
        [InlineData(MemoryType.Output, 7, "text")]
        [InlineData(MemoryType.Memory, 8, 636000000000000000L)]
        [InlineData(MemoryType.Input, 9, 150000000L)]
        public void EachGetterReachesItsOwnBlock(MemoryType area, int block, object value)
        {
            // The block number picks the area's block, and address 3 is used in each. For blocks 8
            // and 9 the InlineData is a long of ticks, so Host.Bytes writes eight bytes as for a
            // long.
            Host.Write(area, block, 3, "Slot" + block, Host.Bytes(value));
            Map.Update();

            var m = ByName[block]("Slot" + block, area);
            Assert.Same(m, ByAddress[block](3, area));
            // The DateTime and TimeSpan getters return those ticks converted back. Value is read
            // by reflection because the getters return the Memory base type and each kind declares
            // its own Value.
            object expected = block == 8 ? new DateTime((long)value) : block == 9 ? new TimeSpan((long)value) : value;
            Assert.Equal(expected, m.GetType().GetProperty("Value").GetValue(m));
        }

        [Fact]
        public void ClearEmptiesBothSidesWithoutEvents()
        {
            var raised = 0;
            MemoriesChangedEventHandler any = (s, e) => raised++;
            var local = Map.GetInt(MemoryType.Memory);
            local.Name = "Local";
            local.Value = 9;
            Host.Write(MemoryType.Memory, 3, 1, "Remote", BitConverter.GetBytes(4));
            Map.Update();
            // Subscribed only after the first Update, so only what Clear and the next Update do is
            // counted.
            Map.MemoriesNameChanged += any;
            Map.MemoriesValueChanged += any;

            Map.Clear();
            Map.Update();
            Map.MemoriesNameChanged -= any;
            Map.MemoriesValueChanged -= any;

            Assert.Equal(0, raised);
            foreach (var address in new[] { 0, 1 })
            {
                var m = Map.GetInt(address, MemoryType.Memory);
                // Both the locally named entry and the host-written one read back empty. On the
                // host side, the zero length byte makes ReadName return null and the value bytes
                // are zero.
                Assert.Equal(("", 0), (m.Name, m.Value));
                Assert.Null(Host.ReadName(MemoryType.Memory, 3, address));
                Assert.Equal(new byte[4], Host.ReadValue(MemoryType.Memory, 3, address));
            }
            // The next unnamed int is the very object created before Clear, so Clear resets
            // entries in place instead of replacing them.
            Assert.Same(local, Map.GetInt(MemoryType.Memory));
        }

        [Fact]
        public void LocalWritesRaiseNoEvents()
        {
            var raised = 0;
            MemoriesChangedEventHandler any = (s, e) => raised++;
            Map.OutputsNameChanged += any;
            Map.OutputsValueChanged += any;

            var valve = Map.GetBit(MemoryType.Output);
            valve.Name = "Valve";
            valve.Value = true;
            Map.Update();
            Map.OutputsNameChanged -= any;
            Map.OutputsValueChanged -= any;

            // Writes made through the map's own properties raise no Outputs events, even after
            // Update sends them.
            Assert.Equal(0, raised);
            // A bit takes one byte in output block 0, and true is stored as 1.
            Assert.Equal(new byte[] { 1 }, Host.ReadValue(MemoryType.Output, 0, valve.Address));
        }
    }

    /// <summary>
    /// The simulation host's side: the same named map and mutex, read and written in the map's layout
    /// (inputs, outputs, memories; in each, ten blocks in Create's order; each slot a 137-byte name, then the value).
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// Slots per block, in block order; the bit block has twice as many as the others.
        /// </summary>
        private static readonly int[] Counts = { 512, 256, 256, 256, 256, 256, 256, 256, 256, 256 };
        /// <summary>
        /// Value bytes per slot in each block. The string block's 137 matches one full string slot.
        /// </summary>
        private static readonly int[] Sizes = { 1, 1, 2, 4, 8, 4, 8, 137, 8, 8 };
        /// <summary>
        /// Bytes in one area, the sum of Counts[k] * (137 + Sizes[k]), which comes to 432384. The
        /// map holds three areas back to back, 1297152 bytes in all.
        /// </summary>
        private static readonly long Area = Enumerable.Range(0, 10).Sum(k => (long)Counts[k] * (137 + Sizes[k]));
        private static readonly MemoryMappedViewAccessor View =
            MemoryMappedFile.CreateOrOpen("JalriTro.MemoryMappedFile.2", 3 * Area).CreateViewAccessor();
        private static readonly Mutex Lock = new Mutex(false, "JalriTro.Mutex.2");

        /// <summary>
        /// A slot's offset is the area's start, plus every earlier block of that area, plus the
        /// slot's index times the slot size. For example, Output, block 6, address 2 gives 432384 +
        /// 250880 + 2 * 145 = 683554.
        /// </summary>
        private static long At(MemoryType area, int block, int address) =>
            (area == MemoryType.Input ? 0 : area == MemoryType.Output ? Area : 2 * Area)
            + Enumerable.Range(0, block).Sum(k => (long)Counts[k] * (137 + Sizes[k])) + address * (137 + Sizes[block]);

        public static void Zero() => Locked(() => View.WriteArray(0, new byte[3 * Area], 0, (int)(3 * Area)));

        /// <summary>
        /// The 137-byte name slot goes first and the value right after it. The value is written as
        /// given, so callers pass exactly the block's value size.
        /// </summary>
        public static void Write(MemoryType area, int block, int address, string name, byte[] value) => Locked(() =>
        {
            var at = At(area, block, address);
            View.WriteArray(at, Slot(name), 0, 137);
            View.WriteArray(at + 137, value, 0, value.Length);
        });

        public static string ReadName(MemoryType area, int block, int address) => Text(Read(At(area, block, address), 137));

        public static byte[] ReadValue(MemoryType area, int block, int address) => Read(At(area, block, address) + 137, Sizes[block]);

        private static byte[] Read(long at, int count)
        {
            var bytes = new byte[count];
            View.ReadArray(at, bytes, 0, count);
            return bytes;
        }

        /// <summary>
        /// The mutex is released in finally, so a throwing write cannot leave it held for later
        /// writes.
        /// </summary>
        private static void Locked(Action write)
        {
            Lock.WaitOne();
            try { write(); }
            finally { Lock.ReleaseMutex(); }
        }

        /// <summary>A string slot: its length in bytes, the 8-byte hash of the text, then the UTF-16 text.</summary>
        public static byte[] Slot(string text)
        {
            // Text longer than 64 characters overflows the 128 bytes after the header, and CopyTo
            // throws.
            var slot = new byte[137];
            var bytes = Encoding.Unicode.GetBytes(text);
            // The hash runs over the UTF-16 code units and wraps in 64-bit unsigned arithmetic.
            var hash = 3074457345618258791ul;
            foreach (var c in text)
                hash = (hash + c) * 3074457345618258799ul;
            // The length is in bytes, not characters: "from the host" gives 26.
            slot[0] = (byte)bytes.Length;
            BitConverter.GetBytes(hash).CopyTo(slot, 1);
            bytes.CopyTo(slot, 9);
            return slot;
        }

        /// <summary>
        /// A zero length byte reads as null, which is how a cleared slot shows.
        /// </summary>
        public static string Text(byte[] slot) => slot[0] == 0 ? null : Encoding.Unicode.GetString(slot, 9, slot[0]);

        /// <summary>
        /// Any value not matched above is taken as a string; DateTime and TimeSpan test values
        /// arrive as long ticks.
        /// </summary>
        public static byte[] Bytes(object value) => value switch
        {
            bool b => new[] { b ? (byte)1 : (byte)0 },
            byte b => new[] { b },
            short s => BitConverter.GetBytes(s),
            int i => BitConverter.GetBytes(i),
            long l => BitConverter.GetBytes(l),
            float f => BitConverter.GetBytes(f),
            double d => BitConverter.GetBytes(d),
            _ => Slot((string)value),
        };
    }
}
