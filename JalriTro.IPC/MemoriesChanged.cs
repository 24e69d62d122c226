using System;

namespace JalriTro.IPC
{
    /// <summary>
    /// Represents a delegate for operations on a map of memories <see cref="MemoryMap"/> of an arbitrary type.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The effect.</param>
    public delegate void MemoriesChangedEventHandler(MemoryMap sender, MemoriesChangedEventArgs args);

    /// <summary>Defines the memory types possible on the system.</summary>
    public enum MemoryType
    {
        /// <summary>A field that stores information.</summary>
        Memory,
        /// <summary>Any field that represents the current state of a Physical input.</summary>
        Input,
        /// <summary>Any field that represents the current state of a Physical output.</summary>
        Output,
    }

    /// <summary>Arguments for memories change events: the changed memories of each block type.</summary>
    public class MemoriesChangedEventArgs : EventArgs
    {
        /// <summary>Gets the memories bit.</summary>
        public MemoryBit[] MemoriesBit { get; internal set; } = Array.Empty<MemoryBit>();

        /// <summary>Gets the memories byte.</summary>
        public MemoryByte[] MemoriesByte { get; internal set; } = Array.Empty<MemoryByte>();

        /// <summary>Gets the memories short.</summary>
        public MemoryShort[] MemoriesShort { get; internal set; } = Array.Empty<MemoryShort>();

        /// <summary>Gets the memories int.</summary>
        public MemoryInt[] MemoriesInt { get; internal set; } = Array.Empty<MemoryInt>();

        /// <summary>Gets the memories long.</summary>
        public MemoryLong[] MemoriesLong { get; internal set; } = Array.Empty<MemoryLong>();

        /// <summary>Gets the memories float.</summary>
        public MemoryFloat[] MemoriesFloat { get; internal set; } = Array.Empty<MemoryFloat>();

        /// <summary>Gets the memories double.</summary>
        public MemoryDouble[] MemoriesDouble { get; internal set; } = Array.Empty<MemoryDouble>();

        /// <summary>Gets the memories string.</summary>
        public MemoryString[] MemoriesString { get; internal set; } = Array.Empty<MemoryString>();

        /// <summary>Gets the memories date time.</summary>
        public MemoryDateTime[] MemoriesDateTime { get; internal set; } = Array.Empty<MemoryDateTime>();

        /// <summary>Gets the memories time span.</summary>
        public MemoryTimeSpan[] MemoriesTimeSpan { get; internal set; } = Array.Empty<MemoryTimeSpan>();
    }
}
