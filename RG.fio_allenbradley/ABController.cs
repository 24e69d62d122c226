/*
 * Abstract base for a controller connection. Concrete controllers create, name, queue and scan
 * tags. The base keeps the list of scanned chunks and routes chunk registration into the tag add
 * and remove queues.
 */
using System;
using System.Collections.Generic;

namespace RG.fio_allenbradley
{
    internal abstract class ABController
    {
        protected const int wordSize = 16;
        /// <summary>
        /// These are the chunks currently scanned. The concrete Update methods queue all of their
        /// tags again after a group error.
        /// </summary>
        protected List<ABChunkBase> chunks = new List<ABChunkBase>();
        protected string IpAddress { get; private set; }

        /// <summary>
        /// The tags are queued before the chunk is listed. Both concrete AddTags methods ignore the
        /// call while disconnected, so the chunk is then listed without its tags being queued.
        /// </summary>
        public void AddChunk(ABChunkBase chunk)
        {
            AddTags(chunk.Tags);
            chunks.Add(chunk);
        }

        /// <summary>
        /// The chunk's tags are queued for removal, which the next Update works off; their values
        /// are not written back, so a stale read value cannot overwrite the controller's.
        /// </summary>
        public void RemoveChunk(ABChunkBase chunk)
        {
            RemoveTags(chunk.Tags);
            chunks.Remove(chunk);
        }

        public abstract bool Connect(string ipAddress, string path, int updateRate, out string errorMessage);
        public abstract bool Disconnect(out string errorMessage);

        public abstract bool Update(out string errorMessage);
        public abstract void WriteTags(params ITag[] tags);

        public abstract ITag CreateTag(Type type);
        public abstract bool NameTag(
            out string errorMessage,
            ITag tag,
            Type type,
            int element,
            string prefix = null,
            int module = 0,
            int bit = 0,
            TagDataTable table = TagDataTable.Other);
        public abstract bool IsTagValueValid(ITag tag);

        public abstract void AddTags(ITag[] ts);
        public abstract void RemoveTags(ITag[] ts);

        public abstract bool Connected
        {
            get;
        }
    }
}
