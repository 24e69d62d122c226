using System;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace JalriTro.Engine
{
    /// <summary>
    /// Represents a map of all available memories.
    /// </summary>
    public sealed class MemoryMap : IDisposable
    {
        /// <summary>
        /// Represents the ID of memory-mapped file.
        /// </summary>
        private const string MapId = "JalriTro.MemoryMappedFile.ID";

        /// <summary>
        /// Represents the mutex ID.
        /// </summary>
        private const string MutexId = "JalriTro.Mutex.ID";

        /// <summary>
        /// Represents the maximum amount of time in milliseconds to wait the mutex.
        /// </summary>
        private const int MutexTimeout = 1000;

        /// <summary>
        /// Contains all the inputs besides the outputs and memories blocks.
        /// </summary>
        private readonly Block[] _inputs;

        /// <summary>
        /// Contains all the outputs besides the inputs and memories blocks.
        /// </summary>
        private readonly Block[] _outputs;

        /// <summary>
        /// Contains all the memories besides the inputs and outputs blocks.
        /// </summary>
        private readonly Block[] _memories;

        /// <summary>
        /// The mutex that this memory map uses.
        /// </summary>
        private readonly Mutex _mutex;

        /// <summary>
        /// The memory-mapped file that this memory map represents.
        /// </summary>
        private readonly MemoryMappedFile _map;

        /// <summary>
        /// The view of the memory-mapped file.
        /// </summary>
        private readonly MemoryMappedViewAccessor _view;

        /// <summary>
        /// Represents a value that indicates if the current memory map has been disposed.
        /// </summary>
        private bool _isDisposed = false;

        /// <summary>
        /// Represents the event handler for input name changed events.
        /// </summary>
        private MemoriesChangedEventHandler? _inputNamesChanged;

        /// <summary>
        /// Represents the event handler for input value changed events.
        /// </summary>
        private MemoriesChangedEventHandler? _inputValuesChanged;

        /// <summary>
        /// Represents the event handler for output name changed events.
        /// </summary>
        private MemoriesChangedEventHandler? _outputNamesChanged;

        /// <summary>
        /// Represents the event handler for output value changed events.
        /// </summary>
        private MemoriesChangedEventHandler? _outputValuesChanged;

        /// <summary>
        /// Represents the event handler for memory name changed events.
        /// </summary>
        private MemoriesChangedEventHandler? _memoryNamesChanged;

        /// <summary>
        /// Represents the event handler for memory value changed events.
        /// </summary>
        private MemoriesChangedEventHandler? _memoryValuesChanged;



        /// <summary>
        /// These are positions in the block arrays built in the constructor and must follow their
        /// order. Inputs and outputs hold only three blocks (bit, int, float), so DateTimeIndex and
        /// TimeSpanIndex are valid only with MemoryType.Memory. Using them with Input or Output
        /// throws IndexOutOfRangeException.
        /// </summary>
        private const int BitIndex      = 0;
        private const int IntIndex      = 1;
        private const int FloatIndex    = 2;
        private const int DateTimeIndex = 3;
        private const int TimeSpanIndex = 4;

        /// <summary>
        /// Represents the amount of <see cref="MemoryBit"/> elements.
        /// </summary>
        public const int BitCount      = 512;

        /// <summary>
        /// Represents the amount of <see cref="MemoryInt"/> elements.
        /// </summary>
        public const int IntCount      = 256;

        /// <summary>
        /// Represents the amount of <see cref="MemoryFloat"/> elements.
        /// </summary>
        public const int FloatCount    = 256;

        /// <summary>
        /// Represents the amount of <see cref="MemoryDateTime"/> elements.
        /// </summary>
        public const int DateTimeCount = 256;

        /// <summary>
        /// Represents the amount of <see cref="MemoryTimeSpan"/> elements.
        /// </summary>
        public const int TimeSpanCount = 256;

        /// <summary>
        /// Gets the singleton object instance.
        /// </summary>
        public static MemoryMap Instance { get; } = new MemoryMap();

        /// <summary>
        /// Creates a memory block in the specified region of the memory map.
        /// </summary>
        /// <typeparam name="T">The block memory element type.</typeparam>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <param name="count">The maximum amount of memories for the given type.</param>
        /// <param name="offset">The starting offset in the memory map with all the memory blocks already initialized.</param>
        /// <returns>The memory block initialized for the given type.</returns>
        internal static Block CreateBlock<T>(MemoryType type, int count, ref long offset)
        {
            // The running offset is the byte position of the next block in the shared file. Block
            // order and counts fix the layout, so every process using the map must build the same
            // blocks in the same order, or they read each other's regions at wrong positions.
            Block block = Block.Create<T>(type, count);
            offset += block.SizeInBytes;
            return block;
        }

        /// <summary>
        /// Fills the specified region of the memory-mapped file with the <see cref="Memory"/>'s current state.
        /// </summary>
        /// <param name="blocks">The array of memory blocks.</param>
        /// <param name="ptr">The pointer to the start of the region in the memory-mapped file.</param>
        /// <param name="namesWriteOnly">Determines if only the addresses should be written.</param>
        internal static unsafe void CopyToFile(Block[] blocks, ref byte* ptr, bool namesWriteOnly)
        {
            // The pointer advances by the same SizeInBytes used when the offset was summed, so
            // each block writes exactly the region reserved for it. Because the pointer is passed
            // by ref, the next call continues where this one stopped.
            foreach (Block block in blocks)
            {
                block.Update(ptr, namesWriteOnly);
                ptr += block.SizeInBytes;
            }
        }

        /// <summary>
        /// Resets the specified region of the memory-mapped file.
        /// </summary>
        /// <param name="blocks">The array of memory blocks.</param>
        /// <param name="ptr">The pointer to the start of the region in the memory-mapped file.</param>
        /// <param name="namesWriteOnly">Determines if only the addresses should be written.</param>
        internal static unsafe void ResetFile(Block[] blocks, ref byte* ptr, bool namesWriteOnly)
        {
            // Each block clears its own region, and the pointer steps through the regions in the
            // same layout order as CopyToFile.
            foreach (Block block in blocks)
            {
                block.Clear(ptr);
                ptr += block.SizeInBytes;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates if the names should be written only once.
        /// </summary>
        public bool NamesWriteOnly { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryMap"/> class.
        /// </summary>
        private MemoryMap()
        {
            // After all CreateBlock calls this holds the total size of every block, which becomes
            // the capacity and view size of the shared file.
            long offset = 0;

            // Initializes the memory blocks
            _inputs  = new Block[]
            {
                CreateBlock<bool>     (MemoryType.Input, BitCount     , ref offset),
                CreateBlock<int>      (MemoryType.Input, IntCount     , ref offset),
                CreateBlock<float>    (MemoryType.Input, FloatCount   , ref offset)
            };
            _outputs = new Block[]
            {
                CreateBlock<bool>     (MemoryType.Output, BitCount    , ref offset),
                CreateBlock<int>      (MemoryType.Output, IntCount    , ref offset),
                CreateBlock<float>    (MemoryType.Output, FloatCount  , ref offset),
            };
            _memories = new Block[]
            {
                CreateBlock<bool>     (MemoryType.Memory, BitCount     , ref offset),
                CreateBlock<int>      (MemoryType.Memory, IntCount     , ref offset),
                CreateBlock<float>    (MemoryType.Memory, FloatCount   , ref offset),
                CreateBlock<DateTime> (MemoryType.Memory, DateTimeCount, ref offset),
                CreateBlock<TimeSpan> (MemoryType.Memory, TimeSpanCount, ref offset)
            };

            // The named map is shared by every process on the machine. The first caller creates it
            // with this capacity, and later callers open the existing one. The capacity therefore
            // depends on the block counts and types being identical in every process.
            _map = MemoryMappedFile.CreateOrOpen(MapId, offset);
            // The view spans the whole map from offset 0, so the regions written by CopyToFile
            // start at the first byte.
            _view = _map.CreateViewAccessor(0, offset, MemoryMappedFileAccess.ReadWrite);

            // The named mutex serialises access to the shared file across processes. If opening
            // fails, the constructor creates it without taking ownership. A named Mutex
            // constructor also opens an existing mutex of that name, so two processes starting
            // together end up with the same one.
            if (!Mutex.TryOpenExisting(MutexId, out _mutex!))
            {
                _mutex = new Mutex(false, MutexId);
            }
        }

        /// <summary>
        /// Fills the memory buffer with the current state of the memory.
        /// </summary>
        public unsafe void Update()
        {
            // When nothing is subscribed, the change scan is skipped entirely.
            void FireNameChangeEvent(Block[] blocks, MemoriesChangedEventHandler? handler)
            {
                if (handler is null) return;
                // Blocks create the args only when they find a change. Args still null after all
                // blocks means nothing changed, and no event is raised.
                MemoriesChangedEventArgs? args = null;
                foreach (Block block in blocks)
                {
                    block.GetNameChanges(ref args);
                }
                if (args is not null)
                {
                    handler.Invoke(this, args);
                }
            }

            void FireValueChangeEvent(Block[] blocks, MemoriesChangedEventHandler? handler)
            {
                if (handler is null) return;
                MemoriesChangedEventArgs? args = null;
                foreach (Block block in blocks)
                {
                    block.GetValueChanges(ref args);
                }
                if (args is not null)
                {
                    handler.Invoke(this, args);
                }
            }

            try
            {
                // If another process holds the mutex for more than 1000 ms, Update returns
                // silently. Nothing is written and no change events fire on that call.
                if (!_mutex.WaitOne(MutexTimeout)) return;
            }
            catch (AbandonedMutexException) { }

            try
            {
                byte* ptr = null;
                // AcquirePointer and ReleasePointer must stay paired; the pointer is valid only
                // between them.
                _view.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);

                // The order inputs, outputs, memories must match the constructor, because the
                // pointer walks the file in that sequence.
                CopyToFile(_inputs, ref ptr, NamesWriteOnly);
                CopyToFile(_outputs, ref ptr, NamesWriteOnly);
                CopyToFile(_memories, ref ptr, NamesWriteOnly);

                _view.SafeMemoryMappedViewHandle.ReleasePointer();
            }
            finally
            {
                // The mutex is released only on the path that acquired it. That path includes an
                // abandoned mutex, whose wait still grants ownership to this thread.
                _mutex.ReleaseMutex();
            }

            // Try to update client names and fire change events
            FireNameChangeEvent(_inputs, _inputNamesChanged);
            // Events are raised after the mutex is released, so slow handlers do not hold up other
            // processes. They are raised per group: names before values, inputs before outputs
            // before memories.
            FireValueChangeEvent(_inputs, _inputValuesChanged);
            FireNameChangeEvent(_outputs, _outputNamesChanged);
            FireValueChangeEvent(_outputs, _outputValuesChanged);
            FireNameChangeEvent(_memories, _memoryNamesChanged);
            FireValueChangeEvent(_memories, _memoryValuesChanged);
        }

        /// <summary>
        /// Clears all the memories and resets the map.
        /// WARNING: clearing the memory map will invalidate all references of all memory objects.
        /// </summary>
        public unsafe void Clear()
        {
            try
            {
                // Clear follows the same pattern as Update: on a timeout it returns without
                // clearing anything.
                if (!_mutex.WaitOne(MutexTimeout)) return; 
            }
            catch (AbandonedMutexException) { }

            try
            {
                byte* ptr = null;
                _view.SafeMemoryMappedViewHandle.AcquirePointer(ref ptr);

                // The regions are cleared in the same layout order as the constructor.
                ResetFile(_inputs, ref ptr, NamesWriteOnly);
                ResetFile(_outputs, ref ptr, NamesWriteOnly);
                ResetFile(_memories, ref ptr, NamesWriteOnly);

                _view.SafeMemoryMappedViewHandle.ReleasePointer();
            }
            finally
            {
                // The mutex is released on every path that acquired it, including after an
                // abandoned wait.
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Gets a block from this memory map.
        /// </summary>
        /// <typeparam name="B">The block type.</typeparam>
        /// <typeparam name="M">The memory type.</typeparam>
        /// <typeparam name="T">The memory element type.</typeparam>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <param name="index">The block index.</param>
        /// <returns>The memory block with the given address and type.</returns>
        private B GetBlock<B, M, T>(MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            // Get the corresponding block
            B? block = type switch
            {
                MemoryType.Input => (B)_inputs[index],
                MemoryType.Output => (B)_outputs[index],
                MemoryType.Memory => (B)_memories[index],
                _ => null,
            };

            // Any MemoryType other than Input, Output or Memory gives a null block here.
            if (block is null)
            {
                return null!;
            }

            // The first request for an inactive block marks it active and runs Update at once, so
            // its region is written before the block is returned. If the mutex wait times out,
            // that Update writes nothing.
            if (!block.Active)
            {
                block.Active = true;
                // Refresh memory map so that the corresponding block gets created
                Update();
            }

            return block;
        }

        /// <summary>
        /// Returns all the available memories in this memory map.
        /// </summary>
        /// <typeparam name="B">The block type.</typeparam>
        /// <typeparam name="M">The memory type.</typeparam>
        /// <typeparam name="T">The memory element type.</typeparam>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <param name="index">The block index.</param>
        /// <returns>An array with all the memory elements.</returns>
        private M[] GetMemories<B, M, T>(MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            // Requesting memories activates the block as a side effect.
            B block = GetBlock<B, M, T>(type, index);
            // Clone copies the array only. Callers get their own array but share the memory
            // objects held by the block.
            return (M[])block.Memories.Clone();
        }

        /// <summary>
        /// Gets a single memory element by a given address in this memory map.
        /// </summary>
        /// <typeparam name="B">The block type.</typeparam>
        /// <typeparam name="M">The memory type.</typeparam>
        /// <typeparam name="T">The memory element type.</typeparam>
        /// <param name="address">The requested memory element address.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <param name="index">The block index.</param>
        /// <returns>The memory element with the given address and type.</returns>
        private M GetMemory<B, M, T>(int address, MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            B block = GetBlock<B, M, T>(type, index);
            // The address is used directly as an index into the block's Memories, with no range
            // check here.
            return block.Memories[address];
        }

        /// <summary>
        /// Gets a single memory element by a given name in this memory map.
        /// </summary>
        /// <typeparam name="B">The block type.</typeparam>
        /// <typeparam name="M">The memory type.</typeparam>
        /// <typeparam name="T">The memory element type.</typeparam>
        /// <param name="name">The name of the memory element.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <param name="index">The block index.</param>
        /// <returns>The memory element with the given name and type.</returns>
        private M GetMemory<B, M, T>(string name, MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            B block = GetBlock<B, M, T>(type, index);
            // The name lookup is done by the block.
            return block.GetMemoryByName(name);
        }

        /// <summary>
        /// Gets the first unnamed memory element in this memory map of a given a type.
        /// </summary>
        /// <typeparam name="B">The block type.</typeparam>
        /// <typeparam name="M">The memory type.</typeparam>
        /// <typeparam name="T">The memory element type.</typeparam>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <param name="index">The block index.</param>
        /// <returns>The first unnamed memory of the given type.</returns>
        private M GetFreeMemory<B, M, T>(MemoryType type, int index)
            where B : Block<M, T>
            where M : Memory<T>, new()
            where T : IEquatable<T>
        {
            B block = GetBlock<B, M, T>(type, index);
            // The block decides which memory counts as free.
            return block.GetFreeMemory();
        }

        /// <summary>
        /// Releases all the resources used by the current memory map.
        /// </summary>
        public void Dispose()
        {
            // Dispose is safe to call more than once; later calls do nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><b>True</b> to release both managed and unmanaged resources;
        /// <b>false</b> to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // Repeated calls return here, so the mutex, view and map are disposed at most once.
            if (_isDisposed) return;

            if (disposing)
            {
                // Free managed resources
                _mutex?.Dispose();
                // The view is disposed before the map it was created from.
                _view?.Dispose();
                _map?.Dispose();
            }

            // The flag is set even when disposing is false, so a later Dispose(true) would skip
            // the managed resources.
            _isDisposed = true;
        }

        /// <summary>
        /// Occurs when any input memory name changes.
        /// </summary>
        public event MemoriesChangedEventHandler? InputsNameChanged
        {
            add
            {
                // Subscribing activates every input block, so the next Update writes them and
                // collects their name changes.
                _inputNamesChanged += value;
                foreach (var block in _inputs)
                {
                    block.Active = true;
                }
            }
            remove
            {
                // Unsubscribing leaves the blocks active; they keep being written on each Update.
                _inputNamesChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when any input memory value changes.
        /// </summary>
        public event MemoriesChangedEventHandler? InputsValueChanged
        {
            add
            {
                // Subscribing activates every input block, so their value changes are collected on
                // the next Update.
                _inputValuesChanged += value;
                foreach (var block in _inputs)
                {
                    block.Active = true;
                }
            }
            remove
            {
                // The blocks stay active after the last handler is removed.
                _inputValuesChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when any output memory name changes.
        /// </summary>
        public event MemoriesChangedEventHandler? OutputsNameChanged
        {
            add
            {
                // Subscribing activates every output block so that name changes are collected.
                _outputNamesChanged += value;
                foreach (var block in _outputs)
                {
                    block.Active = true;
                }
            }
            remove
            {
                // The output blocks stay active after unsubscribing.
                _outputNamesChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when any output memory value changes.
        /// </summary>
        public event MemoriesChangedEventHandler? OutputsValueChanged
        {
            add
            {
                // Subscribing activates every output block so that value changes are collected.
                _outputValuesChanged += value;
                foreach (var block in _outputs)
                {
                    block.Active = true;
                }
            }
            remove
            {
                // The output blocks stay active after unsubscribing.
                _outputValuesChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when any memory name changes.
        /// </summary>
        public event MemoriesChangedEventHandler? MemoriesNameChanged
        {
            add
            {
                // Subscribing activates all five memory blocks, including date and duration
                // blocks.
                _memoryNamesChanged += value;
                foreach (var block in _memories)
                {
                    block.Active = true;
                }
            }
            remove
            {
                // The memory blocks stay active after unsubscribing.
                _memoryNamesChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when any memory value changes.
        /// </summary>
        public event MemoriesChangedEventHandler? MemoriesValueChanged
        {
            add
            {
                // Subscribing activates all five memory blocks so their value changes are
                // collected.
                _memoryValuesChanged += value;
                foreach (var block in _memories)
                {
                    block.Active = true;
                }
            }
            remove
            {
                // The memory blocks stay active after unsubscribing.
                _memoryValuesChanged -= value;
            }
        }

        /// <summary>
        /// Returns all the available <see cref="MemoryBit"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>An array with all <see cref="MemoryBit"/> of a given type.</returns>
        public MemoryBit[] GetBitMemories(MemoryType type)
            => GetMemories<BlockBit, MemoryBit, bool>(type, BitIndex);

        /// <summary>
        /// Returns all the available <see cref="MemoryInt"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>An array with all <see cref="MemoryInt"/> of a given type.</returns>
        public MemoryInt[] GetIntMemories(MemoryType type) 
            => GetMemories<BlockInt, MemoryInt, int>(type, IntIndex);

        /// <summary>
        /// Returns all the available <see cref="MemoryFloat"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>An array with all <see cref="MemoryFloat"/> of a given type.</returns>
        public MemoryFloat[] GetFloatMemories(MemoryType type)
            => GetMemories<BlockFloat, MemoryFloat, float>(type, FloatIndex);

        /// <summary>
        /// Returns all the available <see cref="MemoryDateTime"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>An array with all <see cref="MemoryDateTime"/> of a given type.</returns>
        public MemoryDateTime[] GetDateTimeMemories(MemoryType type)
            => GetMemories<BlockDateTime, MemoryDateTime, DateTime>(type, DateTimeIndex);

        /// <summary>
        /// Returns all the available <see cref="MemoryTimeSpan"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>An array with all <see cref="MemoryTimeSpan"/> of a given type.</returns>
        public MemoryTimeSpan[] GetTimeSpanMemories(MemoryType type)
            => GetMemories<BlockTimeSpan, MemoryTimeSpan, TimeSpan>(type, TimeSpanIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryBit"/> by a given address and type from this memory map.
        /// </summary>
        /// <param name="address">The requested memory address.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryBit"/> with the given address and type.</returns>
        public MemoryBit GetBit(int address, MemoryType type)
            => GetMemory<BlockBit, MemoryBit, bool>(address, type, BitIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryInt"/> by a given address and type from this memory map.
        /// </summary>
        /// <param name="address">The requested memory address.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryInt"/> with the given address and type.</returns>
        public MemoryInt GetInt(int address, MemoryType type)
            => GetMemory<BlockInt, MemoryInt, int>(address, type, IntIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryFloat"/> by a given address and type from this memory map.
        /// </summary>
        /// <param name="address">The requested memory address.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryFloat"/> with the given address and type.</returns>
        public MemoryFloat GetFloat(int address, MemoryType type)
            => GetMemory<BlockFloat, MemoryFloat, float>(address, type, FloatIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryDateTime"/> by a given address and type from this memory map.
        /// </summary>
        /// <param name="address">The requested memory address.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryDateTime"/> with the given address and type.</returns>
        public MemoryDateTime GetDateTime(int address, MemoryType type)
            => GetMemory<BlockDateTime, MemoryDateTime, DateTime>(address, type, DateTimeIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryTimeSpan"/> by a given address and type from this memory map.
        /// </summary>
        /// <param name="address">The requested memory address.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryTimeSpan"/> with the given address and type.</returns>
        public MemoryTimeSpan GetTimeSpan(int address, MemoryType type)
            => GetMemory<BlockTimeSpan, MemoryTimeSpan, TimeSpan>(address, type, TimeSpanIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryBit"/> by a given name and type from this memory map.
        /// </summary>
        /// <param name="name">The name of the memory.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryBit"/> with the given name and type.</returns>
        public MemoryBit GetBit(string name, MemoryType type) 
            => GetMemory<BlockBit, MemoryBit, bool>(name, type, BitIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryInt"/> by a given name and type from this memory map.
        /// </summary>
        /// <param name="name">The name of the memory.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryInt"/> with the given name and type.</returns>
        public MemoryInt GetInt(string name, MemoryType type)
            => GetMemory<BlockInt, MemoryInt, int>(name, type, IntIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryFloat"/> by a given name and type from this memory map.
        /// </summary>
        /// <param name="name">The name of the memory.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryFloat"/> with the given name and type.</returns>
        public MemoryFloat GetFloat(string name, MemoryType type)
            => GetMemory<BlockFloat, MemoryFloat, float>(name, type, FloatIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryDateTime"/> by a given name and type from this memory map.
        /// </summary>
        /// <param name="name">The name of the memory.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryDateTime"/> with the given name and type.</returns>
        public Memory<DateTime> GetDateTime(string name, MemoryType type)
            => GetMemory<BlockDateTime, MemoryDateTime, DateTime>(name, type, DateTimeIndex);

        /// <summary>
        /// Gets a single <see cref="MemoryTimeSpan"/> by a given name and type from this memory map.
        /// </summary>
        /// <param name="name">The name of the memory.</param>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The corresponding <see cref="MemoryTimeSpan"/> with the given name and type.</returns>
        public Memory<TimeSpan> GetTimeSpan(string name, MemoryType type)
            => GetMemory<BlockTimeSpan, MemoryTimeSpan, TimeSpan>(name, type, TimeSpanIndex);

        /// <summary>
        /// Gets the first unnamed <see cref="MemoryBit"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The first unnamed <see cref="MemoryBit"/> of a given type.</returns>
        public MemoryBit GetBit(MemoryType type)
            => GetFreeMemory<BlockBit, MemoryBit, bool>(type, BitIndex);

        /// <summary>
        /// Gets the first unnamed <see cref="MemoryInt"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The first unnamed <see cref="MemoryInt"/> of a given type.</returns>
        public MemoryInt GetInt(MemoryType type)
            => GetFreeMemory<BlockInt, MemoryInt, int>(type, IntIndex);

        /// <summary>
        /// Gets the first unnamed <see cref="MemoryFloat"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The first unnamed <see cref="MemoryFloat"/> of a given type.</returns>
        public MemoryFloat GetFloat(MemoryType type)
            => GetFreeMemory<BlockFloat, MemoryFloat, float>(type, FloatIndex);

        /// <summary>
        /// Gets the first unnamed <see cref="MemoryDateTime"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The first unnamed <see cref="MemoryDateTime"/> of a given type.</returns>
        public MemoryDateTime GetDateTime(MemoryType type)
            => GetFreeMemory<BlockDateTime, MemoryDateTime, DateTime>(type, DateTimeIndex);

        /// <summary>
        /// Gets the first unnamed <see cref="MemoryTimeSpan"/> of a given type from this memory map.
        /// </summary>
        /// <param name="type">The <see cref="MemoryType"/>.</param>
        /// <returns>The first unnamed <see cref="MemoryTimeSpan"/> of a given type.</returns>
        public MemoryTimeSpan GetTimeSpan(MemoryType type)
            => GetFreeMemory<BlockTimeSpan, MemoryTimeSpan, TimeSpan>(type, TimeSpanIndex);
    }
}
