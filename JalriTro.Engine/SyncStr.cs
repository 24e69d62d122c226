/*
 * Stores a string in a fixed 137-byte record: a length byte, a 64-bit hash of the string, then up
 * to 128 bytes of UTF-16 text. Write fills all three fields. Read uses the hash to hand back the
 * caller's current string when the buffer holds the same text, and decodes only when the text
 * differs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace JalriTro.Engine
{
    static class SyncStr
    {
        public static class Offsets
        {
            public const int Length = 0;
            public const int Hash = Length + Sizes.Length;
            public const int Value = Hash + Sizes.Hash;
        }

        public static class Sizes
        {
            public const int Length = sizeof(byte);
            public const int Hash = sizeof(ulong);
            /// <summary>
            /// The length counts bytes, not chars, so at most 64 UTF-16 chars fit and longer
            /// strings are cut.
            /// </summary>
            public const int Value = sizeof(byte) * 128;
            public const int Total = Length + Hash + Value;
        }

        public const int CharSize = sizeof(char);

        #region [————— METHODS —————]

        /// <summary>
        /// A zero length yields null, even when currentValue was empty. Example: with currentValue
        /// "AB" and a stored hash of "AB", the same instance comes back with no allocation.
        /// </summary>
        public static unsafe string Read(byte* ptr, string currentValue)
        {
            byte length = Math.Min((byte)Sizes.Value, Unsafe.Read<byte>(ptr));

            if (length == 0)
                return null;

            ulong remoteHash = Unsafe.Read<ulong>(ptr + Offsets.Hash);

            if (remoteHash == StableHash(currentValue))
                return currentValue;

            return Encoding.Unicode.GetString(ptr + Offsets.Value, length);
        }

        public static unsafe void Write(byte* ptr, string value)
        {
            // Null and empty both give length 0 and hash 0. The hash covers the whole string even
            // when the text is truncated to 128 bytes.
            byte length = value == null ? (byte)0 : (byte)Math.Min(Sizes.Value, Encoding.Unicode.GetByteCount(value));

            Unsafe.Write<byte>(ptr, length);

            Unsafe.Write<ulong>(ptr + Offsets.Hash, StableHash(value));

            // GetBytes encodes length / 2 chars, so a truncated string keeps its first 64 chars.
            if (length > 0)
                fixed (char* cPtr = value)
                    Encoding.Unicode.GetBytes(cPtr, length / CharSize, ptr + Offsets.Value, length);
        }

        /// <summary>
        /// Unlike string.GetHashCode, this gives the same value in every process; the additions and
        /// multiplications wrap modulo 2^64.
        /// </summary>
        private static ulong StableHash(string value)
        {
            if (string.IsNullOrEmpty(value)) return 0;

            ulong hash = 3074457345618258791ul;
            for (int i = 0; i < value.Length; i++)
            {
                hash += value[i];
                hash *= 3074457345618258799ul;
            }

            return hash;
        }

        #endregion
    }
}
