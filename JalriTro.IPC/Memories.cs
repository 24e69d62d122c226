using System;
using System.Collections.Generic;

#pragma warning disable CS1591

namespace JalriTro.IPC
{
    public sealed class MemoryBit : Memory<bool>
    {
    }

    public sealed class MemoryByte : Memory<byte>
    {
    }

    public sealed class MemoryShort : Memory<short>
    {
    }

    public sealed class MemoryInt : Memory<int>
    {
    }

    public sealed class MemoryLong : Memory<long>
    {
    }

    public sealed class MemoryFloat : Memory<float>
    {
    }

    public sealed class MemoryDouble : Memory<double>
    {
    }

    /// <summary>
    /// Keeps values within the 64 characters that fit the 128-byte shared slot at 2 bytes per char.
    /// </summary>
    public sealed class MemoryString : Memory<string>
    {
        private const int MaxValueLength = SyncStr.Sizes.Value / SyncStr.CharSize;

        protected override string Clip(in string value) =>
            value != null && value.Length > MaxValueLength ? value.Substring(0, MaxValueLength) : value;
    }

    public sealed class MemoryDateTime : Memory<DateTime>
    {
    }

    public sealed class MemoryTimeSpan : Memory<TimeSpan>
    {
    }

    public abstract class Memory<T> : Memory where T : IEquatable<T>
    {
        private T _value;

        /// <summary>
        /// Goes through the property setters, so a reset marks the name and value as changed if
        /// they differed.
        /// </summary>
        public sealed override void Reset()
        {
            Name = string.Empty;
            Value = default;
        }

        public T Value
        {
            get => _value;
            set
            {
                // Assigning an equal value is a no-op, so no change flag is set and no
                // notification is raised. The clipped value is compared, so an over-long string
                // whose clipped form is the stored one is ignored too.
                var clipped = Clip(in value);
                if (EqualityComparer<T>.Default.Equals(_value, clipped))
                    return;

                _value = clipped;
                ValueHasChanged = true;
                NotifyPropertyChanged(nameof(Value));
            }
        }

        /// <summary>
        /// Default passes values through unchanged; types with size limits override it.
        /// </summary>
        protected virtual T Clip(in T value) => value;
    }
}
