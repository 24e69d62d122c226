/*
 * Picks the Block subclass whose shared-memory encoding matches the element type T, sized for
 * count memories of the given MemoryType.
 */
using System;

namespace JalriTro.IPC
{
    internal abstract partial class Block
    {
        public static Block Create<T>(MemoryType type, int count)
        {
            var itemType = typeof(T);

            // A bool gets a whole byte per element in BlockBit, not a single packed bit.
            if (itemType == typeof(bool))
                return new BlockBit(type, count);

            if (itemType == typeof(byte))
                return new BlockByte(type, count);

            if (itemType == typeof(short))
                return new BlockShort(type, count);

            if (itemType == typeof(int))
                return new BlockInt(type, count);

            if (itemType == typeof(long))
                return new BlockLong(type, count);

            if (itemType == typeof(float))
                return new BlockFloat(type, count);

            if (itemType == typeof(double))
                return new BlockDouble(type, count);

            if (itemType == typeof(string))
                return new BlockString(type, count);

            if (itemType == typeof(DateTime))
                return new BlockDateTime(type, count);

            if (itemType == typeof(TimeSpan))
                return new BlockTimeSpan(type, count);

            // Any other T, including nullable types and other structs, gives null, so the caller
            // gets no block for it.
            return null;
        }
    }
}
