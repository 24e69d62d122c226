/*
 * Mirrors arrays of named, typed values into a flat shared-memory region, with one fixed-size slot
 * per value. Each slot holds a name header encoded by SyncStr, followed by a data area whose size
 * and encoding come from the concrete block's Read and Write. Update walks the slots in order. It
 * pushes locally changed names and values out, pulls the rest in, and records what the pull
 * changed. GetNameChanges and GetValueChanges hand those records to a MemoriesChangedEventArgs, so
 * they report the result of the most recent Update. SyncStr stores each string as a length byte, a
 * hash and up to 128 bytes of UTF-16 text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace JalriTro.IPC
{
    internal sealed class BlockBit : Block<MemoryBit, bool>
    {
        public BlockBit(MemoryType type, int count)
            : base(type, count, Unsafe.SizeOf<byte>())
        {
        }

        /// <summary>
        /// Any nonzero byte reads as true; true is written as 1 and false as 0.
        /// </summary>
        protected override unsafe void Read(byte* ptr, MemoryBit m) => m.Value = Unsafe.Read<byte>(ptr) != 0;

        protected override unsafe void Write(byte* ptr, MemoryBit m) => Unsafe.Write(ptr, m.Value ? (byte) 1 : (byte) 0);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryBit[] changes) => args.MemoriesBit = changes;
    }

    internal sealed class BlockByte : Block<MemoryByte, byte>
    {
        public BlockByte(MemoryType type, int count)
            : base(type, count, Unsafe.SizeOf<byte>())
        {
        }

        protected override unsafe void Read(byte* ptr, MemoryByte m) => m.Value = Unsafe.Read<byte>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryByte m) => Unsafe.Write(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryByte[] changes) =>
            args.MemoriesByte = changes;
    }

    internal sealed class BlockShort : Block<MemoryShort, short>
    {
        public BlockShort(MemoryType type, int count)
            : base(type, count, Unsafe.SizeOf<short>())
        {
        }

        protected override unsafe void Read(byte* ptr, MemoryShort m) => m.Value = Unsafe.Read<short>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryShort m) => Unsafe.Write(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryShort[] changes) =>
            args.MemoriesShort = changes;
    }

    internal sealed class BlockInt : Block<MemoryInt, int>
    {
        public BlockInt(MemoryType type, int count)
            : base(type, count, Unsafe.SizeOf<int>())
        {
        }

        protected override unsafe void Read(byte* ptr, MemoryInt m) => m.Value = Unsafe.Read<int>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryInt m) => Unsafe.Write(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryInt[] changes) =>
            args.MemoriesInt = changes;
    }

    internal sealed class BlockLong : Block<MemoryLong, long>
    {
        public BlockLong(MemoryType type, int count)
            : base(type, count, Unsafe.SizeOf<long>())
        {
        }

        protected override unsafe void Read(byte* ptr, MemoryLong m) => m.Value = Unsafe.Read<long>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryLong m) => Unsafe.Write(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryLong[] changes) =>
            args.MemoriesLong = changes;
    }

    internal sealed class BlockFloat : Block<MemoryFloat, float>
    {
        public BlockFloat(MemoryType type, int count)
            : base(type, count, Unsafe.SizeOf<float>())
        {
        }

        protected override unsafe void Read(byte* ptr, MemoryFloat m) => m.Value = Unsafe.Read<float>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryFloat m) => Unsafe.Write(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryFloat[] changes) =>
            args.MemoriesFloat = changes;
    }

    internal sealed class BlockDouble : Block<MemoryDouble, double>
    {
        public BlockDouble(MemoryType type, int count)
            : base(type, count, Unsafe.SizeOf<double>())
        {
        }

        protected override unsafe void Read(byte* ptr, MemoryDouble m) => m.Value = Unsafe.Read<double>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryDouble m) => Unsafe.Write(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryDouble[] changes) =>
            args.MemoriesDouble = changes;
    }

    internal sealed class BlockString : Block<MemoryString, string>
    {
        public BlockString(MemoryType type, int count)
            : base(type, count, SyncStr.Sizes.Total)
        {
        }

        /// <summary>
        /// Passing the current value lets SyncStr skip decoding when the stored hash matches it.
        /// </summary>
        protected override unsafe void Read(byte* ptr, MemoryString m) => m.Value = SyncStr.Read(ptr, m.Value);

        protected override unsafe void Write(byte* ptr, MemoryString m) => SyncStr.Write(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryString[] changes) =>
            args.MemoriesString = changes;
    }

    internal sealed class BlockDateTime : Block<MemoryDateTime, DateTime>
    {
        public BlockDateTime(MemoryType type, int count)
            : base(type, count, Unsafe.SizeOf<long>())
        {
        }

        /// <summary>
        /// Only Ticks are stored, so a value read back always has DateTimeKind.Unspecified,
        /// whatever kind was written.
        /// </summary>
        protected override unsafe void Read(byte* ptr, MemoryDateTime m) => m.Value = new DateTime(Unsafe.Read<long>(ptr));

        protected override unsafe void Write(byte* ptr, MemoryDateTime m) => Unsafe.Write(ptr, m.Value.Ticks);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryDateTime[] changes) =>
            args.MemoriesDateTime = changes;
    }

    internal sealed class BlockTimeSpan : Block<MemoryTimeSpan, TimeSpan>
    {
        public BlockTimeSpan(MemoryType type, int count)
            : base(type, count, Unsafe.SizeOf<TimeSpan>())
        {
        }

        /// <summary>
        /// TimeSpan is copied as its raw 8-byte struct, so the slot holds its tick count directly.
        /// </summary>
        protected override unsafe void Read(byte* ptr, MemoryTimeSpan m) => m.Value = Unsafe.Read<TimeSpan>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryTimeSpan m) => Unsafe.Write(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryTimeSpan[] changes) =>
            args.MemoriesTimeSpan = changes;
    }

    internal abstract partial class Block
    {
        /// <summary>
        /// When false, Update and Clear return at once and touch neither the memories nor the
        /// shared region.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Slot size times element count; for example, an int block of 10 takes (137 + 4) * 10 =
        /// 1410 bytes.
        /// </summary>
        public long SizeInBytes { get; protected set; }

        public abstract unsafe void Update(byte* pointer, bool namesWriteOnly);

        public abstract unsafe void Clear(byte* pointer);

        public abstract void GetNameChanges(ref MemoriesChangedEventArgs receiver);

        public abstract void GetValueChanges(ref MemoriesChangedEventArgs receiver);

        protected static class Offsets
        {
            public const int Header = 0;
            /// <summary>
            /// Typed data starts right after the name header, 137 bytes into each slot: 1 length
            /// byte, 8 hash bytes and 128 text bytes.
            /// </summary>
            public const int Data = Sizes.Header;
        }

        protected static class Sizes
        {
            public const int Header = SyncStr.Sizes.Total;
        }
    }

    /// <summary>
    /// Holds the slot logic shared by every typed block; subclasses supply only the data encoding
    /// and which MemoriesChangedEventArgs property receives the changes.
    /// </summary>
    internal abstract class Block<M, T> : Block where M : Memory<T>, new() where T : IEquatable<T>
    {
        /// <summary>
        /// Name header plus typed data, which is the stride between consecutive slots.
        /// </summary>
        private readonly int _elementSizeInBytes;

        // Stored to avoid the needs to reevaluate all the memories.
        private readonly List<M> _changedNames = new List<M>();
        private readonly List<M> _changedValues = new List<M>();

        protected abstract unsafe void Read(byte* ptr, M memory);

        protected abstract unsafe void Write(byte* ptr, M memory);

        protected abstract void SetChanges(MemoriesChangedEventArgs args, M[] changes);

        public M[] Memories { get; }

        /// <summary>
        /// Memory i gets Address i and maps to the i-th slot, because Update and Clear walk
        /// Memories in this same order from the region start.
        /// </summary>
        public Block(MemoryType type, int elementCount, int dataSizeInBytes)
        {
            Memories = new M[elementCount];
            for (var i = 0; i < elementCount; i++)
            {
                Memories[i] = new M {MemoryType = type, Address = i};
            }

            _elementSizeInBytes = Sizes.Header + dataSizeInBytes;
            SizeInBytes = _elementSizeInBytes * elementCount;
        }

        /// <summary>
        /// A free memory is the first whose name is the empty string, as Clear sets it; null when
        /// none matches.
        /// </summary>
        public M GetFreeMemory() => GetMemoryByName(string.Empty);

        /// <summary>
        /// Linear scan that returns the first memory with an equal name, or null.
        /// </summary>
        public M GetMemoryByName(string name)
        {
            foreach (var m in Memories)
                if (m?.Name == name)
                    return m;

            return null;
        }

        /// <summary>
        /// Expects pointer at the start of this block's region, covering at least SizeInBytes. With
        /// namesWriteOnly true, names are only written out and never read back, while values still
        /// sync both ways.
        /// </summary>
        public override unsafe void Update(byte* pointer, bool namesWriteOnly)
        {
            if (!Active) return;

            _changedNames.Clear();
            _changedValues.Clear();

            foreach (var m in Memories)
            {
                // Local edits take priority: a memory with any pending local change is only
                // written this pass. Whichever of its name or value was not changed is neither
                // written nor read until the next Update.
                if (m.NameHasChanged || m.ValueHasChanged)
                {
                    if (m.NameHasChanged)
                        SyncStr.Write(pointer + Offsets.Header, m.Name);

                    if (m.ValueHasChanged)
                        Write(pointer + Offsets.Data, m);
                }
                else
                {
                    // The name header sits at offset 0 of the slot, so the unshifted pointer is
                    // the header address.
                    if (!namesWriteOnly) m.Name = SyncStr.Read(pointer, m.Name);
                    Read(pointer + Offsets.Data, m);
                    // Flags raised by the reads above mark changes made in the shared region; they
                    // are collected here before being cleared below.
                    if (m.NameHasChanged) _changedNames.Add(m);
                    if (m.ValueHasChanged) _changedValues.Add(m);
                }

                // Without this reset, values just read would count as local changes and be written
                // back on the next Update.
                m.NameHasChanged = false;
                m.ValueHasChanged = false;
                // Advances by the stride in both branches, so each memory stays on its own slot.
                pointer += _elementSizeInBytes;
            }
        }

        /// <summary>
        /// Resets every memory to its default value and an empty name, then writes both to its
        /// slot; an empty name is stored as length 0 and hash 0.
        /// </summary>
        public override unsafe void Clear(byte* pointer)
        {
            if (!Active) return;

            foreach (var m in Memories)
            {
                m.Value = default;
                m.Name = string.Empty;
                SyncStr.Write(pointer + Offsets.Header, m.Name);
                Write(pointer + Offsets.Data, m);
                pointer += _elementSizeInBytes;
            }
        }

        public override void GetNameChanges(ref MemoriesChangedEventArgs receiver)
        {
            if (_changedNames.Count == 0)
                return;

            // Leaves receiver untouched when nothing changed and creates it only on first need, so
            // one args object can collect changes from several blocks. ToArray copies the list, so
            // the next Update clearing it does not alter the reported array.
            SetChanges(receiver ?? (receiver = new MemoriesChangedEventArgs()), _changedNames.ToArray());
        }

        public override void GetValueChanges(ref MemoriesChangedEventArgs receiver)
        {
            if (_changedValues.Count == 0)
                return;

            // Same as GetNameChanges, for the values collected by the last Update.
            SetChanges(receiver ?? (receiver = new MemoriesChangedEventArgs()), _changedValues.ToArray());
        }
    }

    /// <summary>
    /// Encodes a string into a fixed 137-byte field: the length byte at offset 0, the hash at 1 and
    /// the UTF-16 text at 9.
    /// </summary>
    internal static class SyncStr
    {
        public const int CharSize = 2;

        public static class Sizes
        {
            public const int Length = sizeof(byte);
            public const int Hash = sizeof(ulong);
            /// <summary>
            /// 128 bytes holds 64 UTF-16 chars.
            /// </summary>
            public const int Value = 128;
            public const int Total = Length + Hash + Value;
        }

        public static class Offsets
        {
            public const int Length = 0;
            public const int Hash = Length + Sizes.Length;
            public const int Value = Hash + Sizes.Hash;
        }

        public static unsafe string Read(byte* ptr, string currentValue)
        {
            // The length byte is capped at 128; a zero length yields null rather than an empty
            // string.
            var length = Math.Min((byte) Sizes.Value, Unsafe.Read<byte>(ptr));
            if (length == 0) return null;
            // If the stored hash equals the hash of currentValue, the existing string is returned
            // without decoding or allocating a new one.
            if (Unsafe.Read<ulong>(ptr + Sizes.Length) == StableHash(currentValue)) return currentValue;

            // Decodes length bytes as UTF-16; for example, a length of 8 gives a four-char string.
            return System.Text.Encoding.Unicode.GetString(ptr + Offsets.Value, length);
        }

        public static unsafe void Write(byte* ptr, string value)
        {
            // UTF-16 byte count capped at 128; for example, "Pump" gives 8 and null gives 0.
            byte length = value == null ? (byte) 0 : (byte) Math.Min(Sizes.Value, System.Text.Encoding.Unicode.GetByteCount(value));

            Unsafe.Write(ptr + Offsets.Length, length);
            Unsafe.Write(ptr + Offsets.Hash, StableHash(value));
            // For null or empty values the old text bytes stay in place, but Read ignores them
            // because it stops at length 0.
            if (length > 0)
                fixed (char* charPtr = value)
                    System.Text.Encoding.Unicode.GetBytes(charPtr, value.Length, ptr + Offsets.Value, length);
        }

        /// <summary>
        /// Unlike string.GetHashCode, which can differ between processes, this multiply-add hash
        /// depends only on the characters, so both sides compute the same value for equal strings.
        /// Null and empty both hash to 0.
        /// </summary>
        private static ulong StableHash(string value)
        {
            if (string.IsNullOrEmpty(value)) return default;

            const ulong seed = 3074457345618258791ul;
            const ulong multiplier = 3074457345618258799ul;

            var hash = seed;
            for (var i = 0; i < value.Length; i++)
            {
                hash += value[i];
                hash *= multiplier;
            }

            return hash;
        }
    }
}
