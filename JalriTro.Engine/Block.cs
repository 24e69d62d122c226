/*
 * Mirrors arrays of typed, named values to and from an unmanaged byte buffer, with one fixed-size
 * slot per element. Create<T> picks the concrete block for a value type, and each block lays out
 * its Memories as a SyncStr name header followed by the raw value. Update walks the slots in
 * order, pushing flagged local edits into the buffer and pulling everything else. It collects
 * pulled changes into lists that GetNameChanges and GetValueChanges then copy into event args.
 * Update and Clear expect the pointer at this block's first slot and touch exactly SizeInBytes
 * bytes from it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace JalriTro.Engine
{
    abstract class Block
    {
        protected static class Offsets
        {
            public const int Header = 0;
            /// <summary>
            /// Element data starts right after the name header, which is byte 137 of each slot with
            /// the current SyncStr sizes.
            /// </summary>
            public const int Data = Header + Sizes.Header;
        }
        protected static class Sizes
        {
            public const int Header = SyncStr.Sizes.Total;
        }

        #region [————— PROPERTIES —————]

        /// <summary>
        /// When false, Update and Clear return at once, leaving both the buffer and the memories
        /// untouched.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Set once by the generic constructor as slot size times element count.
        /// </summary>
        public long SizeInBytes { get; protected set; }

        #endregion

        #region [————— CREATORS —————]

        /// <summary>
        /// Any other type, such as long or double, returns null rather than throwing.
        /// </summary>
        public static Block Create<T>(MemoryType type, int count)
        {
            Type tType = typeof(T);
            if (tType == typeof(bool)) return new BlockBit(type, count);
            if (tType == typeof(int)) return new BlockInt(type, count);
            if (tType == typeof(float)) return new BlockFloat(type, count);
            if (tType == typeof(DateTime)) return new BlockDateTime(type, count);
            if (tType == typeof(TimeSpan)) return new BlockTimeSpan(type, count);
            return null;
        }

        #endregion

        #region [————— NOT TYPED —————]

        public abstract unsafe void Update(byte* pointer, bool namesWriteOnly);

        public abstract unsafe void Clear(byte* pointer);
        
        public abstract void GetNameChanges(ref MemoriesChangedEventArgs receiver);

        public abstract void GetValueChanges(ref MemoriesChangedEventArgs receiver);

        #endregion
    }
    
    /// <summary>
    /// Holds the slot logic shared by all value types; subclasses supply only how a value is read,
    /// written and handed to the event args.
    /// </summary>
    abstract class Block<M, T> : Block where M : Memory<T>, new() where T : IEquatable<T>
    {
        /// <summary>
        /// This is the stride between slots: the name header plus the value size. For BlockInt that
        /// is 137 + 4 = 141 bytes.
        /// </summary>
        private readonly int _elementSizeInBytes;

        public M[] Memories { get; }

        /// <summary>
        /// Refilled on each active Update with memories whose name or value was pulled from the
        /// buffer. They are kept between calls so the Get...Changes methods can read them
        /// afterwards.
        /// </summary>
        private readonly List<M> _changedNames = new List<M>();
        private readonly List<M> _changedValues = new List<M>();

        #region [————— CONSTRUCTORS —————]

        public Block(MemoryType type, int elementCount, int dataSizeInBytes)
        {
            // Address is the element's index, which also fixes its slot: slot i starts i *
            // _elementSizeInBytes bytes after the block pointer.
            Memories = new M[elementCount];
            for (int i = 0; i < elementCount; i++)
                Memories[i] = new M() { MemoryType = type, Address = i };

            _elementSizeInBytes = Sizes.Header + dataSizeInBytes;
            // For 10 ints this is 141 * 10 = 1410 bytes.
            SizeInBytes = _elementSizeInBytes * elementCount;
        }

        #endregion

        #region [————— GETTERS —————]

        /// <summary>
        /// A free memory is one whose name is the empty string; the result is null when there is
        /// none.
        /// </summary>
        public M GetFreeMemory()
            => GetMemoryByName(string.Empty);

        public M GetMemoryByName(string name)
        {
            // A linear scan returns the first match by ordinal string equality, so a later
            // duplicate is never found; null results when nothing matches.
            foreach (M m in Memories)
                if (m?.Name == name) return m;
            return default;
        }

        #endregion

        #region [————— OVERRIDES —————]

        /// <summary>
        /// Local edits win: a memory flagged as changed is written to its slot and not read, so a
        /// pending name edit alone also skips reading that slot's value this pass. Unflagged
        /// memories are read, and any flag the reads leave set marks a remote change. Memories
        /// written here never appear in the change lists.
        /// </summary>
        public override unsafe void Update(byte* pointer, bool namesWriteOnly)
        {
            if (!Active) return;

            // Clear receivers
            _changedNames.Clear();
            // The lists describe only this pass, so changes from an earlier Update are lost if
            // they were not fetched in between.
            _changedValues.Clear();

            // Read/Write data.
            foreach (M m in Memories)
            {
                // Possible Write ?
                if (m.NameHasChanged || m.ValueHasChanged)
                {
                    // Write:     NAME

                    if (m.NameHasChanged)
                        SyncStr.Write(pointer, m.Name);

                    // Read/Write:  VALUE

                    if (m.ValueHasChanged)
                        Write(pointer + Sizes.Header, m);
                }
                else
                {
                    // Read:     NAME

                    if (!namesWriteOnly)
                        m.Name = SyncStr.Read(pointer, m.Name);

                    // Read/Write:  VALUE

                    Read(pointer + Sizes.Header, m);

                    // Add data to receiver
                    if (m.NameHasChanged) _changedNames.Add(m);
                    if (m.ValueHasChanged) _changedValues.Add(m);
                }

                // Flags are reset after both branches, so a local edit is pushed once and a remote
                // change is reported once. Without this, each later Update would rewrite or
                // re-report the same element.
                m.NameHasChanged = false;
                m.ValueHasChanged = false;

                // Next pointer
                pointer += _elementSizeInBytes;
            }
        }

        /// <summary>
        /// Sets every slot to the default value and an empty name, which SyncStr stores with length
        /// 0, just as it stores null.
        /// </summary>
        public override unsafe void Clear(byte* pointer)
        {
            if (!Active) return;

            foreach (M m in Memories)
            {
                // Update memory
                m.Value = default;
                m.Name = string.Empty;

                // Update memory on pointer
                SyncStr.Write(pointer, m.Name);
                Write(pointer + Sizes.Header, m);

                // Next pointer
                pointer += _elementSizeInBytes;
            }
        }
        
        public override void GetNameChanges(ref MemoriesChangedEventArgs receiver)
        {
            if (_changedNames.Count == 0) return;
            // The receiver stays null unless some block has changes, so callers can share one args
            // object across blocks and test it for null. ToArray snapshots the list because the
            // next Update clears it.
            SetChanges(receiver ??= new MemoriesChangedEventArgs(), _changedNames.ToArray());
        }

        public override void GetValueChanges(ref MemoriesChangedEventArgs receiver)
        {
            if (_changedValues.Count == 0) return;
            SetChanges(receiver ??= new MemoriesChangedEventArgs(), _changedValues.ToArray());
        }
        
        #endregion

        #region [————— ABSTRACT —————]

        /// <summary>
        /// ptr points at the slot's data area, past the name header.
        /// </summary>
        protected abstract unsafe void Read(byte* ptr, M memory);
        
        protected abstract unsafe void Write(byte* ptr, M memory);

        protected abstract void SetChanges(MemoriesChangedEventArgs args, M[] changes);

        #endregion
    }
    
    sealed class BlockBit : Block<MemoryBit, bool>
    {
        public BlockBit(MemoryType type, int count) : base(type, count, Unsafe.SizeOf<byte>()) { }

        /// <summary>
        /// Any nonzero byte reads as true; writes store only 0 or 1.
        /// </summary>
        protected override unsafe void Read(byte* ptr, MemoryBit m) => m.Value = Unsafe.Read<byte>(ptr) != 0;

        protected override unsafe void Write(byte* ptr, MemoryBit m) => Unsafe.Write<byte>(ptr, m.Value ? (byte)1 : (byte)0);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryBit[] changes) => args.MemoriesBit = changes;
    }

    sealed class BlockInt : Block<MemoryInt, int>
    {
        public BlockInt(MemoryType type, int count) : base(type, count, Unsafe.SizeOf<int>()) { }

        protected override unsafe void Read(byte* ptr, MemoryInt m) => m.Value = Unsafe.Read<int>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryInt m) => Unsafe.Write<int>(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryInt[] changes) => args.MemoriesInt = changes;
    }
    
    sealed class BlockFloat : Block<MemoryFloat, float>
    {
        public BlockFloat(MemoryType type, int count) : base(type, count, Unsafe.SizeOf<float>()) { }

        protected override unsafe void Read(byte* ptr, MemoryFloat m) => m.Value = Unsafe.Read<float>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryFloat m) => Unsafe.Write<float>(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryFloat[] changes) => args.MemoriesFloat = changes;
    }

    sealed class BlockDateTime : Block<MemoryDateTime, DateTime>
    {
        public BlockDateTime(MemoryType type, int count) : base(type, count, Unsafe.SizeOf<long>()) { }

        /// <summary>
        /// Only Ticks are stored, so Kind is not carried and values read back have Kind
        /// Unspecified.
        /// </summary>
        protected override unsafe void Read(byte* ptr, MemoryDateTime m) => m.Value = new DateTime(Unsafe.Read<long>(ptr));

        protected override unsafe void Write(byte* ptr, MemoryDateTime m) => Unsafe.Write<long>(ptr, m.Value.Ticks);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryDateTime[] changes) => args.MemoriesDateTime = changes;
    }

    sealed class BlockTimeSpan : Block<MemoryTimeSpan, TimeSpan>
    {
        public BlockTimeSpan(MemoryType type, int count) : base(type, count, Unsafe.SizeOf<TimeSpan>()) { }

        /// <summary>
        /// The TimeSpan struct is copied as its raw bytes.
        /// </summary>
        protected override unsafe void Read(byte* ptr, MemoryTimeSpan m) => m.Value = Unsafe.Read<TimeSpan>(ptr);

        protected override unsafe void Write(byte* ptr, MemoryTimeSpan m) => Unsafe.Write<TimeSpan>(ptr, m.Value);

        protected override void SetChanges(MemoriesChangedEventArgs args, MemoryTimeSpan[] changes) => args.MemoriesTimeSpan = changes;
    }
}
