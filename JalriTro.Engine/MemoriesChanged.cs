using System;

namespace JalriTro.Engine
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
}
