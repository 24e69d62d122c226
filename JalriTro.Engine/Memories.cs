using System;
using System.Collections.Generic;

namespace JalriTro.Engine
{
    /// <summary>Represents the basis for all typed memory instances.</summary>
    /// <typeparam name="T">The T type parameter.</typeparam>
    public abstract class Memory<T> : Memory where T : IEquatable<T>
    {
        private T _value;

        /// <summary>Resets this instance by clearing its <see cref="Memory.Name" /> and setting its <see cref="Memory{T}.Value" /> to default(<see typeparam="T">T</see>).</summary>
        public sealed override void Reset()
        {
            // Reset uses string.Empty, not null, so the slot is found again by GetFreeMemory.
            Name = string.Empty;
            Value = default;
        }

        /// <summary>Gets or sets the value of this memory instance.</summary>
        /// <value>The value.</value>
        public T Value
        {
            get => _value;
            set
            {
                // Equality is tested against the clipped value, so a value that clips to the
                // current one raises no change.
                var clipped = Clip(in value);
                if (EqualityComparer<T>.Default.Equals(_value, clipped)) return;

                // The change flag is what Block.Update uses to decide between writing and reading,
                // so every assignment of a different value schedules a write unless Update clears
                // the flag after a read.
                _value = clipped;
                ValueHasChanged = true;
                NotifyPropertyChanged(nameof(Value));
            }
        }

        /// <summary>Clips the specified value to fit in the engine's memory capacity.</summary>
        /// <param name="value">The value.</param>
        /// <returns>The clipped value.</returns>
        protected virtual T Clip(in T value) => value;
    }

    /// <summary>Represents the one bit memory type.</summary>
    public sealed class MemoryBit : Memory<bool>
    {
        /// <summary>Initializes the MemoryBit class.</summary>
        public MemoryBit() { }
    }

    /// <summary>Represents the 8 bit memory type.</summary>
    public sealed class MemoryByte : Memory<byte>
    {
        /// <summary>Initializes the MemoryByte class.</summary>
        public MemoryByte() { }
    }

    /// <summary>Represents the 16 bit memory type.</summary>
    public sealed class MemoryShort : Memory<short>
    {
        /// <summary>Initializes the MemoryShort class.</summary>
        public MemoryShort() { }
    }

    /// <summary>Represents the 32 bit memory type.</summary>
    public sealed class MemoryInt : Memory<int>
    {
        /// <summary>Initializes the MemoryInt class.</summary>
        public MemoryInt() { }
    }

    /// <summary>Represents the 64 bit memory type.</summary>
    public sealed class MemoryLong : Memory<long>
    {
        /// <summary>Initializes the MemoryLong class.</summary>
        public MemoryLong() { }
    }

    /// <summary>Represents the 32 bit floating point memory type.</summary>
    public sealed class MemoryFloat : Memory<float>
    {
        /// <summary>Initializes the MemoryFloat class.</summary>
        public MemoryFloat() { }
    }

    /// <summary>Represents the 64 bit floating point memory type.</summary>
    public sealed class MemoryDouble : Memory<double>
    {
        /// <summary>Initializes the MemoryDouble class.</summary>
        public MemoryDouble() { }
    }

    /// <summary>Represents the string memory type.</summary>
    public sealed class MemoryString : Memory<string>
    {
        private const int MaxValueLength = 64;

        /// <summary>Clips the specified value to fit a <see cref="MemoryString.MaxValueLength" />.</summary>
        /// <param name="value">The value.</param>
        /// <returns>The value clipped to fit a <see cref="MemoryString.MaxValueLength" />.</returns>
        protected override string Clip(in string value) => value != null && value.Length > MaxValueLength ? value.Substring(0, MaxValueLength) : value;

        /// <summary>Initializes the MemoryString class.</summary>
        public MemoryString() { }
    }

    /// <summary>Represents the date and time memory type.</summary>
    public sealed class MemoryDateTime : Memory<DateTime>
    {
        /// <summary>Initializes the MemoryDateTime class.</summary>
        public MemoryDateTime() { }
    }

    /// <summary>Represents the time interval memory type.</summary>
    public sealed class MemoryTimeSpan : Memory<TimeSpan>
    {
        /// <summary>Initializes the MemoryTimeSpan class.</summary>
        public MemoryTimeSpan() { }
    }

    /// <summary>Arguments for memories change events.</summary>
    public class MemoriesChangedEventArgs : EventArgs
    {
        /// <summary>Gets the memories bit.</summary>
        /// <value>The memories bit.</value>
        public MemoryBit[] MemoriesBit { get; internal set; } = Array.Empty<MemoryBit>();

        /// <summary>Gets the memories int.</summary>
        /// <value>The memories int.</value>
        public MemoryInt[] MemoriesInt { get; internal set; } = Array.Empty<MemoryInt>();

        /// <summary>Gets the memories float.</summary>
        /// <value>The memories float.</value>
        public MemoryFloat[] MemoriesFloat { get; internal set; } = Array.Empty<MemoryFloat>();

        /// <summary>Gets the memories date time.</summary>
        /// <value>The memories date time.</value>
        public MemoryDateTime[] MemoriesDateTime { get; internal set; } = Array.Empty<MemoryDateTime>();

        /// <summary>Gets the memories time span.</summary>
        /// <value>The memories time span.</value>
        public MemoryTimeSpan[] MemoriesTimeSpan { get; internal set; } = Array.Empty<MemoryTimeSpan>();

        /// <summary>Initializes the MemoriesChangedEventArgs class.</summary>
        public MemoriesChangedEventArgs() { }
    }
}
