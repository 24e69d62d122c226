/*
 * Holds one contiguous block of controller tags of a single element type, together with
 * per-element arrays for values, success flags and error texts that callers read and refill. The
 * tags are created and named through the controller when the block is built. ABChunkBase lets
 * blocks of different element types sit in one collection and exposes their tags and element type.
 */
using System;

namespace RG.fio_allenbradley
{
    internal abstract class ABChunkBase
    {
        public ITag[] Tags
        {
            get;
            protected set;
        }

        public abstract Type Type
        {
            get;
        }
    }

    internal class ABChunk<T> : ABChunkBase
    {
        public override Type Type
        {
            get { return typeof(T); }
        }

        public int Offset
        {
            get;
            private set;
        }

        public int Count
        {
            get;
            private set;
        }

        public string Prefix
        {
            get;
            private set;
        }

        public T[] Values
        {
            get;
            private set;
        }

        public bool[] Results
        {
            get;
            private set;
        }

        public string[] Infos
        {
            get;
            private set;
        }

        /// <summary>
        /// Every array gets count entries, and Infos starts as empty strings, so an element that
        /// was named successfully reports no error text.
        /// </summary>
        public ABChunk(int offset, int count, string prefix, ABController controller)
        {
            Offset = offset;
            Count = count;
            Prefix = prefix;
            Values = new T[count];
            Results = new bool[count];
            Infos = new string[count];

            for (int i = 0; i < count; ++i)
                Infos[i] = string.Empty;

            Tags = new ITag[count];
            var type = Type;

            for (int i = 0; i < count; ++i)
            {
                var tag = controller.CreateTag(type);
                string error;
                bool success;

                // Bool elements all address the same word at offset and differ only by bit index
                // i, while other types take consecutive elements offset+i with bit 0. For example,
                // offset 5 and count 3 give bits 0, 1 and 2 of word 5, or elements 5, 6 and 7.
                if (type == typeof(bool))
                    success = controller.NameTag(out error, tag, type, offset, prefix: prefix, bit: i, table: TagDataTable.Other);
                else
                    success = controller.NameTag(out error, tag, type, offset + i, prefix: prefix, bit: 0, table: TagDataTable.Other);

                Results[i] = success;
                if (!success)
                    Infos[i] = error;

                Tags[i] = tag;
            }
        }
    }
}
