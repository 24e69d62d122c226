/*
 * Keeps a named memory-mapped file, shared across processes, in sync with local typed blocks of
 * memories. It has three groups (inputs, outputs, memories), each holding ten blocks, one per
 * value type. A named mutex guards every read or write of the shared view, and change events fire
 * only after the mutex is released. Each block's byte offset is never stored. Instead, Update and
 * Clear walk a pointer through the groups and blocks in the same order the constructor sized them.
 * That creation order is therefore the binary layout that every process must agree on.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.CompilerServices;
using System.Threading;

namespace JalriTro.IPC
{
    public sealed class MemoryMap : IDisposable
    {
        /// <summary>
        /// The map name and mutex name are what let separate processes reach the same shared
        /// memory, so all of them must use identical strings.
        /// </summary>
        private const string MapId = "JalriTro.MemoryMappedFile.2";
        private const int BitIndex = 0;

        private const string MutexId = "JalriTro.Mutex.2";
        /// <summary>
        /// Milliseconds that Update and Clear wait for the mutex before giving up without touching
        /// the view.
        /// </summary>
        private const int MutexTimeout = 1000;

        /// <summary>
        /// Held only for the duration of one Update or Clear pass over the shared view.
        /// </summary>
        private readonly Mutex _mutex;
        private readonly MemoryMappedFile _map;
        private readonly MemoryMappedViewAccessor _view;

        /// <summary>
        /// Each array holds ten blocks in Create order, so an index constant such as IntIndex picks
        /// the same type in all three groups.
        /// </summary>
        private readonly Block[] _inputs;
        private readonly Block[] _outputs;
        private readonly Block[] _memories;

        private bool _isDisposed;

        private MemoriesChangedEventHandler _inputNamesChanged;
        private MemoriesChangedEventHandler _inputValuesChanged;
        private MemoriesChangedEventHandler _outputNamesChanged;
        private MemoriesChangedEventHandler _outputValuesChanged;
        private MemoriesChangedEventHandler _memoryNamesChanged;
        private MemoriesChangedEventHandler _memoryValuesChanged;

        public bool NamesWriteOnly { get; set; }

        /// <summary>
        /// Private because the only instance is the static Instance below.
        /// </summary>
        private MemoryMap()
        {
            // The running size is threaded through all three groups. The mapped file length is the
            // sum of all thirty block sizes, and the view covers that whole range.
            long size = 0;
            _inputs = Create(MemoryType.Input, ref size);
            _outputs = Create(MemoryType.Output, ref size);
            _memories = Create(MemoryType.Memory, ref size);
            // CreateOrOpen joins an existing map of this name if another process already made it,
            // instead of creating a second one.
            _map = MemoryMappedFile.CreateOrOpen(MapId, size);
            _view = _map.CreateViewAccessor(0, size, MemoryMappedFileAccess.ReadWrite);
            // Opening first and creating only on failure gives every process the same named mutex.
            // Passing false means the creator does not start out owning it.
            if (!Mutex.TryOpenExisting(MutexId, out _mutex))
                _mutex = new Mutex(false, MutexId);
        }

        #region Constants

        /// <summary>
        /// Bit blocks have 512 entries and every other type has 256. Each Index constant that
        /// follows a count is the position of the next type in the Create list.
        /// </summary>
        public const int BitCount = 512;
        private const int ByteIndex = 1;

        public const int ByteCount = 256;
        private const int ShortIndex = 2;

        public const int ShortCount = 256;
        private const int IntIndex = 3;

        public const int IntCount = 256;
        private const int LongIndex = 4;

        public const int LongCount = 256;
        private const int FloatIndex = 5;

        public const int FloatCount = 256;
        private const int DoubleIndex = 6;

        public const int DoubleCount = 256;
        private const int StringIndex = 7;

        public const int StringCount = 256;
        private const int DateTimeIndex = 8;

        public const int DateTimeCount = 256;
        private const int TimeSpanIndex = 9;

        public const int TimeSpanCount = 256;

        #endregion

        #region Events

        /// <summary>
        /// Subscribing to any of these events activates every block in the matching group, so the
        /// next Update syncs them. Unsubscribing leaves them active.
        /// </summary>
        public event MemoriesChangedEventHandler InputsNameChanged
        {
            add
            {
                _inputNamesChanged += value;
                foreach (var input in _inputs)
                    input.Active = true;
            }
            remove => _inputNamesChanged -= value;
        }
        public event MemoriesChangedEventHandler InputsValueChanged
        {
            add
            {
                _inputValuesChanged += value;
                foreach (var input in _inputs)
                    input.Active = true;
            }
            remove => _inputValuesChanged -= value;
        }

        public event MemoriesChangedEventHandler OutputsNameChanged
        {
            add
            {
                _outputNamesChanged += value;
                foreach (var output in _outputs)
                    output.Active = true;
            }
            remove => _outputNamesChanged -= value;
        }
        public event MemoriesChangedEventHandler OutputsValueChanged
        {
            add
            {
                _outputValuesChanged += value;
                foreach (var output in _outputs)
                    output.Active = true;
            }
            remove => _outputValuesChanged -= value;
        }

        public event MemoriesChangedEventHandler MemoriesNameChanged
        {
            add
            {
                _memoryNamesChanged += value;
                foreach (var memory in _memories)
                    memory.Active = true;
            }
            remove => _memoryNamesChanged -= value;
        }
        public event MemoriesChangedEventHandler MemoriesValueChanged
        {
            add
            {
                _memoryValuesChanged += value;
                foreach (var memory in _memories)
                    memory.Active = true;
            }
            remove => _memoryValuesChanged -= value;
        }

        #endregion

        #region Methods

        public unsafe void Update()
        {
            // The block collectors accumulate into one shared args object through the ref
            // parameter. It stays null when no block reports a change, and then the handler is not
            // invoked. With no subscriber, the blocks are not asked for changes at all.
            void FireNameChangeEvent(Block[] blocks, MemoriesChangedEventHandler handler)
            {
                if (handler == null)
                    return;

                MemoriesChangedEventArgs change = null;
                foreach (var block in blocks)
                    block.GetNameChanges(ref change);
                if (change != null)
                    handler(this, change);
            }
            void FireValueChangeEvent(Block[] blocks, MemoriesChangedEventHandler handler)
            {
                if (handler == null)
                    return;

                MemoriesChangedEventArgs change = null;
                foreach (var block in blocks)
                    block.GetValueChanges(ref change);
                if (change != null)
                    handler(this, change);
            }

            // If the wait times out, Update returns without syncing and without firing any event.
            try
            {
                if (!_mutex.WaitOne(MutexTimeout))
                    return;
            }
            catch (AbandonedMutexException) { }
            try
            {
                byte* ptr = null;
                // One raw pointer to the start of the view is advanced block by block. Inputs,
                // outputs and memories must be visited in the same order as the constructor, or
                // each block would read another block's bytes.
                _view.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);

                // Worked layout: the input byte block starts at the input bit block's size. The
                // first output block starts after all ten input blocks, and the memories group
                // starts after all twenty input and output blocks.
                Update(_inputs, ref ptr, NamesWriteOnly);
                Update(_outputs, ref ptr, NamesWriteOnly);
                Update(_memories, ref ptr, NamesWriteOnly);

                _view.SafeMemoryMappedViewHandle.ReleasePointer();
            }
            finally { _mutex.ReleaseMutex(); }

            // Events fire outside the mutex, so handlers that call back into this class can lock
            // it again. Handlers are never invoked while another process waits.
            FireNameChangeEvent(_inputs, _inputNamesChanged);
            FireValueChangeEvent(_inputs, _inputValuesChanged);
            FireNameChangeEvent(_outputs, _outputNamesChanged);
            FireValueChangeEvent(_outputs, _outputValuesChanged);
            FireNameChangeEvent(_memories, _memoryNamesChanged);
            FireValueChangeEvent(_memories, _memoryValuesChanged);
        }
        /// <summary>
        /// Follows the same mutex, timeout and pointer-walk order as Update, but asks each block to
        /// clear its region of the view. No events are fired.
        /// </summary>
        public unsafe void Clear()
        {
            try
            {
                if (!_mutex.WaitOne(MutexTimeout))
                    return;
            }
            catch (AbandonedMutexException) { }
            try
            {
                byte* ptr = null;
                _view.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);

                Clear(_inputs, ref ptr);
                Clear(_outputs, ref ptr);
                Clear(_memories, ref ptr);

                _view.SafeMemoryMappedViewHandle.ReleasePointer();
            }
            finally { _mutex.ReleaseMutex(); }
        }

        /// <summary>
        /// Casts the block at the given index in the chosen group to the requested block type. An
        /// index that does not match B fails the cast. An unknown MemoryType yields null.
        /// </summary>
        private B GetBlock<B, M, T>(MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            B block;
            switch (type)
            {
                case MemoryType.Input:
                    block = (B)_inputs[index];
                    break;
                case MemoryType.Output:
                    block = (B)_outputs[index];
                    break;
                case MemoryType.Memory:
                    block = (B)_memories[index];
                    break;
                default:
                    return null;
            }
            // A block that nobody has used yet is activated and immediately synced with a full
            // Update before being returned.
            if (!block.Active)
            {
                block.Active = true;
                Update();
            }
            return block;
        }
        /// <summary>
        /// Returns a copy of the block's array. Array Clone is shallow, so the entries are the same
        /// memory objects the block holds and syncs.
        /// </summary>
        private M[] GetMemories<B, M, T>(MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            var block = GetBlock<B, M, T>(type, index);
            return (M[])block.Memories.Clone();
        }
        /// <summary>
        /// The address indexes the block's Memories array directly, so it must lie from 0 up to
        /// that type's count minus one.
        /// </summary>
        private M GetMemory<B, M, T>(int address, MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            var block = GetBlock<B, M, T>(type, index);
            return block.Memories[address];
        }
        /// <summary>
        /// Name lookup is done entirely by the block's GetMemoryByName.
        /// </summary>
        private M GetMemory<B, M, T>(string name, MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            var block = GetBlock<B, M, T>(type, index);
            return block.GetMemoryByName(name);
        }
        /// <summary>
        /// Delegates the choice of a free entry to the block's GetFreeMemory.
        /// </summary>
        private M GetFreeMemory<B, M, T>(MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            var block = GetBlock<B, M, T>(type, index);
            return block.GetFreeMemory();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The flag makes repeated Dispose calls do nothing. The handles are disposed only on the
        /// explicit Dispose path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            if (disposing)
            {
                // The mutex, the view and the map are released in that order. The view is released
                // before the map it was created from.
                _mutex?.Dispose();
                _view?.Dispose();
                _map?.Dispose();
            }
            _isDisposed = true;
        }

        /// <summary>
        /// The index constant on each call is the block's position in the Create list. It must
        /// change if that list is reordered.
        /// </summary>
        public MemoryBit[] GetBitMemories(MemoryType type) =>
            GetMemories<BlockBit, MemoryBit, bool>(type, BitIndex);
        /// <summary>
        /// Each typed accessor passes the block class, memory class and value type that belong to
        /// its index constant. All three must stay consistent with the Create list, or the cast in
        /// GetBlock fails.
        /// </summary>
        public MemoryByte[] GetByteMemories(MemoryType type) =>
            GetMemories<BlockByte, MemoryByte, byte>(type, ByteIndex);
        public MemoryShort[] GetShortMemories(MemoryType type) =>
            GetMemories<BlockShort, MemoryShort, short>(type, ShortIndex);
        public MemoryInt[] GetIntMemories(MemoryType type) =>
            GetMemories<BlockInt, MemoryInt, int>(type, IntIndex);
        public MemoryLong[] GetLongMemories(MemoryType type) =>
            GetMemories<BlockLong, MemoryLong, long>(type, LongIndex);
        public MemoryFloat[] GetFloatMemories(MemoryType type) =>
            GetMemories<BlockFloat, MemoryFloat, float>(type, FloatIndex);
        public MemoryDouble[] GetDoubleMemories(MemoryType type) =>
            GetMemories<BlockDouble, MemoryDouble, double>(type, DoubleIndex);
        public MemoryString[] GetStringMemories(MemoryType type) =>
            GetMemories<BlockString, MemoryString, string>(type, StringIndex);
        public MemoryDateTime[] GetDateTimeMemories(MemoryType type) =>
            GetMemories<BlockDateTime, MemoryDateTime, DateTime>(type, DateTimeIndex);
        public MemoryTimeSpan[] GetTimeSpanMemories(MemoryType type) =>
            GetMemories<BlockTimeSpan, MemoryTimeSpan, TimeSpan>(type, TimeSpanIndex);

        /// <summary>
        /// Address-based getters return the live memory object at that position in the chosen
        /// group's block.
        /// </summary>
        public MemoryBit GetBit(int address, MemoryType type) =>
            GetMemory<BlockBit, MemoryBit, bool>(address, type, BitIndex);
        public MemoryByte GetByte(int address, MemoryType type) =>
            GetMemory<BlockByte, MemoryByte, byte>(address, type, ByteIndex);
        public MemoryShort GetShort(int address, MemoryType type) =>
            GetMemory<BlockShort, MemoryShort, short>(address, type, ShortIndex);
        public MemoryInt GetInt(int address, MemoryType type) =>
            GetMemory<BlockInt, MemoryInt, int>(address, type, IntIndex);
        public MemoryLong GetLong(int address, MemoryType type) =>
            GetMemory<BlockLong, MemoryLong, long>(address, type, LongIndex);
        public MemoryFloat GetFloat(int address, MemoryType type) =>
            GetMemory<BlockFloat, MemoryFloat, float>(address, type, FloatIndex);
        public MemoryDouble GetDouble(int address, MemoryType type) =>
            GetMemory<BlockDouble, MemoryDouble, double>(address, type, DoubleIndex);
        public MemoryString GetString(int address, MemoryType type) =>
            GetMemory<BlockString, MemoryString, string>(address, type, StringIndex);
        public MemoryDateTime GetDateTime(int address, MemoryType type) =>
            GetMemory<BlockDateTime, MemoryDateTime, DateTime>(address, type, DateTimeIndex);
        public MemoryTimeSpan GetTimeSpan(int address, MemoryType type) =>
            GetMemory<BlockTimeSpan, MemoryTimeSpan, TimeSpan>(address, type, TimeSpanIndex);

        /// <summary>
        /// Name-based getters search the chosen group's block by name.
        /// </summary>
        public MemoryBit GetBit(string name, MemoryType type) =>
            GetMemory<BlockBit, MemoryBit, bool>(name, type, BitIndex);
        public MemoryByte GetByte(string name, MemoryType type) =>
            GetMemory<BlockByte, MemoryByte, byte>(name, type, ByteIndex);
        public MemoryShort GetShort(string name, MemoryType type) =>
            GetMemory<BlockShort, MemoryShort, short>(name, type, ShortIndex);
        public MemoryInt GetInt(string name, MemoryType type) =>
            GetMemory<BlockInt, MemoryInt, int>(name, type, IntIndex);
        public MemoryLong GetLong(string name, MemoryType type) =>
            GetMemory<BlockLong, MemoryLong, long>(name, type, LongIndex);
        public MemoryFloat GetFloat(string name, MemoryType type) =>
            GetMemory<BlockFloat, MemoryFloat, float>(name, type, FloatIndex);
        public MemoryDouble GetDouble(string name, MemoryType type) =>
            GetMemory<BlockDouble, MemoryDouble, double>(name, type, DoubleIndex);
        public MemoryString GetString(string name, MemoryType type) =>
            GetMemory<BlockString, MemoryString, string>(name, type, StringIndex);
        public Memory<DateTime> GetDateTime(string name, MemoryType type) =>
            GetMemory<BlockDateTime, MemoryDateTime, DateTime>(name, type, DateTimeIndex);
        public Memory<TimeSpan> GetTimeSpan(string name, MemoryType type) =>
            GetMemory<BlockTimeSpan, MemoryTimeSpan, TimeSpan>(name, type, TimeSpanIndex);

        /// <summary>
        /// Getters without an address or name ask the block for a free memory.
        /// </summary>
        public MemoryBit GetBit(MemoryType type) =>
            GetFreeMemory<BlockBit, MemoryBit, bool>(type, BitIndex);
        public MemoryByte GetByte(MemoryType type) =>
            GetFreeMemory<BlockByte, MemoryByte, byte>(type, ByteIndex);
        public MemoryShort GetShort(MemoryType type) =>
            GetFreeMemory<BlockShort, MemoryShort, short>(type, ShortIndex);
        public MemoryInt GetInt(MemoryType type) =>
            GetFreeMemory<BlockInt, MemoryInt, int>(type, IntIndex);
        public MemoryLong GetLong(MemoryType type) =>
            GetFreeMemory<BlockLong, MemoryLong, long>(type, LongIndex);
        public MemoryFloat GetFloat(MemoryType type) =>
            GetFreeMemory<BlockFloat, MemoryFloat, float>(type, FloatIndex);
        public MemoryDouble GetDouble(MemoryType type) =>
            GetFreeMemory<BlockDouble, MemoryDouble, double>(type, DoubleIndex);
        public MemoryString GetString(MemoryType type) =>
            GetFreeMemory<BlockString, MemoryString, string>(type, StringIndex);
        public MemoryDateTime GetDateTime(MemoryType type) =>
            GetFreeMemory<BlockDateTime, MemoryDateTime, DateTime>(type, DateTimeIndex);
        public MemoryTimeSpan GetTimeSpan(MemoryType type) =>
            GetFreeMemory<BlockTimeSpan, MemoryTimeSpan, TimeSpan>(type, TimeSpanIndex);

        #endregion

        #region Static

        /// <summary>
        /// Built when the class is first used. Each process therefore opens the shared map and
        /// mutex once and works with this single object.
        /// </summary>
        public static MemoryMap Instance { get; } = new MemoryMap();

        /// <summary>
        /// The order of these ten calls defines both the block indexes and the byte layout of each
        /// group in the shared file.
        /// </summary>
        internal static Block[] Create(MemoryType type, ref long offset) => new Block[]
        {
            Create<bool>(type, BitCount, ref offset),
            Create<byte>(type, ByteCount, ref offset),
            Create<short>(type, ShortCount, ref offset),
            Create<int>(type, IntCount, ref offset),
            Create<long>(type, LongCount, ref offset),
            Create<float>(type, FloatCount, ref offset),
            Create<double>(type, DoubleCount, ref offset),
            Create<string>(type, StringCount, ref offset),
            Create<DateTime>(type, DateTimeCount, ref offset),
            Create<TimeSpan>(type, TimeSpanCount, ref offset)
        };
        /// <summary>
        /// The offset only accumulates block sizes to reach the total map length. Blocks are not
        /// told their position, which is recovered later by the pointer walk.
        /// </summary>
        internal static Block Create<T>(MemoryType type, int count, ref long offset)
        {
            var block = Block.Create<T>(type, count);
            offset += block.SizeInBytes;
            return block;
        }

        /// <summary>
        /// After the call, ptr points just past the last block of this group, so the caller can
        /// pass it straight to the next group.
        /// </summary>
        internal static unsafe void Update(Block[] blocks, ref byte* ptr, bool namesWriteOnly)
        {
            foreach (var block in blocks)
            {
                block.Update(ptr, namesWriteOnly);
                ptr += block.SizeInBytes;
            }
        }
        /// <summary>
        /// Advances ptr the same way Update does, so the three Clear calls cover the view in the
        /// same layout.
        /// </summary>
        internal static unsafe void Clear(Block[] blocks, ref byte* ptr)
        {
            foreach (var block in blocks)
            {
                block.Clear(ptr);
                ptr += block.SizeInBytes;
            }
        }

        #endregion
    }
}
