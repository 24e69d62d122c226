/*
 * Checks the engine's shared memory map from both sides. Tests change memories through
 * MemoryMap.Instance, then read or write the same named memory-mapped file directly, as the
 * simulation host would, using slot offsets computed from their own copy of the layout. Map.Update
 * is the step that publishes local names and values and pulls in what the host wrote. The
 * constructor clears the map, runs one Update and empties the event log, so each test starts with
 * empty slots and no recorded events. Dispose removes the handlers and turns NamesWriteOnly off
 * again, because the map is a singleton that outlives every test.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using JalriTro.Engine;
using Xunit;

namespace Tests
{
    /// <summary>JalriTro.Engine: a caller on MemoryMap.Instance, and the simulation host on the same named map.</summary>
    [Collection("MemoryMap")]
    public class EngineTests : IDisposable
    {
        private static MemoryMap Map => MemoryMap.Instance;

        // The host's view of the layout: Input and Output areas hold bit, int and float blocks, the
        // Memory area adds DateTime and TimeSpan; each slot is a 137-byte name header then the value.
        private const int Header = 1 + 8 + 128;
        /// <summary>
        /// Slot counts per kind, indexed by the kind constants below: 512 bits, then 256 each of
        /// ints, floats, DateTime and TimeSpan.
        /// </summary>
        private static readonly int[] Counts = { 512, 256, 256, 256, 256 };
        /// <summary>
        /// Value sizes in bytes per kind; a slot is Header plus this, so an int slot is 141 bytes
        /// and a bit slot 138.
        /// </summary>
        private static readonly int[] Sizes = { 1, 4, 4, 8, 8 };
        private const int Bit = 0, Int = 1, Float = 2, DateTimeKind = 3, TimeSpanKind = 4;

        private readonly MemoryMappedFile _file;
        private readonly MemoryMappedViewAccessor _host;
        /// <summary>
        /// Each change event in the order it was raised, tagged with the area and part (Name or
        /// Value) its handler was registered for.
        /// </summary>
        private readonly List<(string Name, MemoriesChangedEventArgs Args)> _events = new List<(string, MemoriesChangedEventArgs)>();
        /// <summary>
        /// Kept so Dispose can unsubscribe the very same delegates; a freshly built lambda would
        /// not match and would leave the handler attached.
        /// </summary>
        private readonly MemoriesChangedEventHandler[] _handlers;

        public EngineTests()
        {
            // One handler per event, each capturing its own label n, in the same order as the
            // subscriptions below.
            _handlers = new[] { "InputsName", "InputsValue", "OutputsName", "OutputsValue", "MemoriesName", "MemoriesValue" }
                .Select(n => (MemoriesChangedEventHandler)((s, e) => _events.Add((n, e)))).ToArray();
            Map.InputsNameChanged += _handlers[0];
            Map.InputsValueChanged += _handlers[1];
            Map.OutputsNameChanged += _handlers[2];
            Map.OutputsValueChanged += _handlers[3];
            Map.MemoriesNameChanged += _handlers[4];
            Map.MemoriesValueChanged += _handlers[5];
            Map.Clear();
            Map.Update();
            _events.Clear();
            // OpenExisting throws unless a map of this name already exists.
            _file = MemoryMappedFile.OpenExisting("JalriTro.MemoryMappedFile.ID");
            _host = _file.CreateViewAccessor();
        }

        public void Dispose()
        {
            Map.InputsNameChanged -= _handlers[0];
            Map.InputsValueChanged -= _handlers[1];
            Map.OutputsNameChanged -= _handlers[2];
            Map.OutputsValueChanged -= _handlers[3];
            Map.MemoriesNameChanged -= _handlers[4];
            Map.MemoriesValueChanged -= _handlers[5];
            Map.NamesWriteOnly = false;
            _host.Dispose();
            _file.Dispose();
        }

        /// <summary>
        /// Byte offset of a slot in the host's view. Areas follow as Input, Output, Memory, each
        /// starting one I/O area width after the last, and kinds follow in index order inside an
        /// area. Example: Slot(Output, Int, 7) = 142848 (512×138 + 256×141 + 256×141) + 70656 (the
        /// bit block) + 7×141 = 214491.
        /// </summary>
        private static long Slot(MemoryType type, int kind, int address)
        {
            // Memory is the last area, so its extra DateTime and TimeSpan blocks never shift
            // another area's start.
            long ioArea = Enumerable.Range(0, 3).Sum(k => Counts[k] * (Header + Sizes[k]));
            long offset = (type == MemoryType.Input ? 0 : type == MemoryType.Output ? 1 : 2) * ioArea;
            for (int k = 0; k < kind; k++)
                offset += Counts[k] * (Header + Sizes[k]);
            return offset + address * (Header + Sizes[kind]);
        }

        /// <summary>
        /// The first header byte is the name's length in UTF-16 bytes, not in chars; the text
        /// starts at offset 9, after the 8-byte hash.
        /// </summary>
        private string HostReadName(long slot)
        {
            var bytes = new byte[_host.ReadByte(slot)];
            _host.ReadArray(slot + 9, bytes, 0, bytes.Length);
            return Encoding.Unicode.GetString(bytes);
        }

        /// <summary>
        /// Writes a name as the host would: length byte at offset 0, a 64-bit hash of the
        /// characters at offset 1, and the UTF-16 text at offset 9.
        /// </summary>
        private void HostWriteName(long slot, string name)
        {
            // The hash starts from the first constant and folds in each char as (hash + c) times
            // the second constant.
            ulong hash = 3074457345618258791ul;
            foreach (char c in name)
                hash = (hash + c) * 3074457345618258799ul;
            byte[] bytes = Encoding.Unicode.GetBytes(name);
            _host.Write(slot, (byte)bytes.Length);
            _host.Write(slot + 1, hash);
            _host.WriteArray(slot + 9, bytes, 0, bytes.Length);
        }

        [Fact]
        public void NamedMemoriesArePublishedPulledInAndCleared()
        {
            // A call without an address takes the first free slot of that kind in the area. After
            // the constructor's Clear that slot is address 0, which the later reads of Memory
            // float slot 0 and DateTime slot 0 rely on.
            MemoryBit bit = Map.GetBit(MemoryType.Input);
            MemoryInt count = Map.GetInt(7, MemoryType.Output);
            MemoryFloat level = Map.GetFloat(MemoryType.Memory);
            MemoryDateTime start = Map.GetDateTime(MemoryType.Memory);
            MemoryTimeSpan cycle = Map.GetTimeSpan(3, MemoryType.Memory);
            (bit.Name, bit.Value) = ("Pump", true);
            (count.Name, count.Value) = ("Parts", 1234);
            (level.Name, level.Value) = ("Level", 2.5f);
            (start.Name, start.Value) = ("Start", new DateTime(2024, 5, 1, 8, 0, 0));
            (cycle.Name, cycle.Value) = ("Cycle", TimeSpan.FromSeconds(90));
            // Nothing reaches the host map until this Update.
            Map.Update();

            long countSlot = Slot(MemoryType.Output, Int, 7);
            long bitSlot = Slot(MemoryType.Input, Bit, bit.Address);
            // A true bit is stored as the byte 1.
            Assert.Equal(("Pump", (byte)1), (HostReadName(bitSlot), _host.ReadByte(bitSlot + Header)));
            Assert.Equal(("Parts", 1234), (HostReadName(countSlot), _host.ReadInt32(countSlot + Header)));
            Assert.Equal(2.5f, _host.ReadSingle(Slot(MemoryType.Memory, Float, 0) + Header));
            // DateTime and TimeSpan values are stored as their Ticks.
            Assert.Equal(start.Value.Ticks, _host.ReadInt64(Slot(MemoryType.Memory, DateTimeKind, 0) + Header));
            Assert.Equal(("Cycle", TimeSpan.FromSeconds(90).Ticks), (HostReadName(Slot(MemoryType.Memory, TimeSpanKind, 3)), _host.ReadInt64(Slot(MemoryType.Memory, TimeSpanKind, 3) + Header)));

            // The host changes the value in place. Update reads it into the existing object, and
            // Assert.Same confirms the lookup by name returns that same object.
            _host.Write(countSlot + Header, 99);
            Map.Update();
            Assert.Same(count, Map.GetInt("Parts", MemoryType.Output));
            Assert.Equal(99, count.Value);

            // Clear empties both the local objects and the host slots, with no further Update
            // needed.
            Map.Clear();
            Assert.Equal(("", 0), (count.Name, count.Value));
            Assert.Equal(("", 0), (HostReadName(countSlot), _host.ReadInt32(countSlot + Header)));
        }

        [Fact]
        public void EventsFireOncePerAreaForWhatTheHostWrote()
        {
            // Input bit 2 gets both a name and a value, input int 4 only a name, and memory float
            // 5 only a value.
            HostWriteName(Slot(MemoryType.Input, Bit, 2), "Alarm");
            _host.Write(Slot(MemoryType.Input, Bit, 2) + Header, (byte)1);
            HostWriteName(Slot(MemoryType.Input, Int, 4), "Speed");
            _host.Write(Slot(MemoryType.Memory, Float, 5) + Header, 7.5f);
            Map.Update();

            // One event is raised per area and part that changed, name before value. Outputs and
            // memory names did not change, so only three events fire.
            Assert.Equal(new[] { "InputsName", "InputsValue", "MemoriesValue" }, _events.Select(e => e.Name));
            MemoriesChangedEventArgs names = _events[0].Args, values = _events[1].Args;
            Assert.Equal(new[] { "Alarm" }, names.MemoriesBit.Select(m => m.Name));
            Assert.Equal(new[] { "Speed" }, names.MemoriesInt.Select(m => m.Name));
            Assert.Equal(new[] { true }, values.MemoriesBit.Select(m => m.Value));
            // Speed's name changed but its value stayed 0, so it is absent from the value event.
            Assert.Empty(values.MemoriesInt);
            // An unnamed slot still reports a value change.
            Assert.Equal(new[] { (5, 7.5f) }, _events[2].Args.MemoriesFloat.Select(m => (m.Address, m.Value)));
        }

        [Fact]
        public void NamesWriteOnlyPublishesNamesButReadsOnlyValues()
        {
            Map.NamesWriteOnly = true;
            MemoryInt speed = Map.GetInt(MemoryType.Input);
            speed.Name = "Speed";
            Map.Update();
            long slot = Slot(MemoryType.Input, Int, speed.Address);
            Assert.Equal("Speed", HostReadName(slot));

            HostWriteName(slot, "Renamed");
            _host.Write(slot + Header, 42);
            Map.Update();
            Assert.Equal(("Speed", 42), (speed.Name, speed.Value));
            // Publishing Speed in the first Update raised no event; only the value read back from
            // the host does.
            Assert.Equal(new[] { "InputsValue" }, _events.Select(e => e.Name));
        }

        [Fact]
        public void LocalWritesRaiseNoEventWhenPublishedNorWhenReadBack()
        {
            MemoryFloat f = Map.GetFloat(MemoryType.Output);
            (f.Name, f.Value) = ("Torque", 3f);
            Map.Update();
            // The second Update reads back what the first one wrote; since it matches, nothing is
            // reported.
            Map.Update();
            Assert.Empty(_events);
        }

        [Fact]
        public void FirstFreeSlotIsTheFirstUnnamedOne()
        {
            // Naming a slot marks it as taken at once, with no Update needed.
            MemoryInt first = Map.GetInt(MemoryType.Memory);
            first.Name = "A";
            Assert.Equal(1, Map.GetInt(MemoryType.Memory).Address);
            // A name written by the host also marks its slot as taken, but only after Update reads
            // it.
            HostWriteName(Slot(MemoryType.Memory, Int, 1), "FromHost");
            Map.Update();
            Assert.Equal(2, Map.GetInt(MemoryType.Memory).Address);
            // Reset frees the slot again, so the same object is handed out.
            first.Reset();
            Assert.Same(first, Map.GetInt(MemoryType.Memory));
        }

        [Theory]
        [InlineData(null, "")]
        [InlineData("Pump", "Pump")]
        [InlineData("0123456789012345678901234567890123456789012345678901234567890123456789", "0123456789012345678901234567890123456789012345678901234567890123")]
        public void NameIsCutTo64CharactersAndNullIsEmpty(string given, string kept)
        {
            // 64 chars is 128 bytes, the width of the name field.
            MemoryBit m = Map.GetBit(MemoryType.Memory);
            m.Name = given;
            Assert.Equal(kept, m.Name);
        }

        [Theory]
        [InlineData(70, 128, 128)]
        [InlineData(10, 200, 128)]
        public unsafe void SyncStrKeepsAtMost128Bytes(int chars, int lengthByte, int bytesRead)
        {
            var buffer = new byte[SyncStr.Sizes.Total + 64];
            fixed (byte* p = buffer)
            {
                SyncStr.Write(p, new string('x', chars));
                // The length byte is twice the char count, capped at 128: 70 chars give 128, and
                // 10 chars give 20.
                Assert.Equal(Math.Min(128, 2 * chars), buffer[0]);
                // A forged length of 200 still reads only 128 bytes, which is 64 chars.
                buffer[0] = (byte)lengthByte;
                Assert.Equal(bytesRead / 2, SyncStr.Read(p, null).Length);
            }
        }

        [Fact]
        public unsafe void SyncStrReusesTheCurrentStringWhenHashesMatch()
        {
            var buffer = new byte[SyncStr.Sizes.Total];
            fixed (byte* p = buffer)
            {
                SyncStr.Write(p, "Motor");
                // A separate instance equal to "Motor", so Assert.Same shows that no new string
                // was built.
                string current = new string("Motor".ToCharArray());
                Assert.Same(current, SyncStr.Read(p, current));
                Assert.Equal("Motor", SyncStr.Read(p, "Other"));
                SyncStr.Write(p, null);
                // A null write reads back as null, not as an empty string.
                Assert.Null(SyncStr.Read(p, "Other"));
            }
        }

        [Fact]
        public unsafe void InactiveBlockLeavesMapAndMemoriesUntouched()
        {
            // A new block starts inactive, which the first half of the test relies on.
            var block = new BlockInt(MemoryType.Input, 2);
            (block.Memories[0].Name, block.Memories[0].Value) = ("A", 5);
            // Filled with 0xAB so that any write by Update or Clear would show up.
            var buffer = Enumerable.Repeat((byte)0xAB, (int)block.SizeInBytes).ToArray();
            fixed (byte* p = buffer)
            {
                block.Update(p, false);
                block.Clear(p);
                Assert.All(buffer, b => Assert.Equal(0xAB, b));
                Assert.Equal(("A", 5), (block.Memories[0].Name, block.Memories[0].Value));
                block.Active = true;
                block.Update(p, false);
                // Once the block is active, memory 0's value lands right after its 137-byte
                // header.
                Assert.Equal(5, BitConverter.ToInt32(buffer, Header));
            }
        }
    }
}
