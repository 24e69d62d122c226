/*
 * Picks a controller by driver name, connects it, and serves typed block reads and writes. Read
 * and Write each keep one chunk per element type in their own cache. Only read chunks are
 * registered with the controller for scanning, and the controller's Update must run before new
 * tags join the scan or queued writes are sent. Read copies the latest scanned values out of the
 * tags and converts them to the requested type. Both caches are emptied on connect and disconnect,
 * so no chunk outlives its controller.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RG.fio_allenbradley
{
    internal class ABDriver
    {
        private bool debug;
        private ABController ctrl;
        /// <summary>
        /// Keyed by element type, so at most one read block exists per type, and a read with a
        /// different range replaces it.
        /// </summary>
        private Dictionary<Type, ABChunkBase> readCache = new Dictionary<Type, ABChunkBase>();
        private Dictionary<Type, ABChunkBase> writeCache = new Dictionary<Type, ABChunkBase>();

        public ABDriver(bool debugMode)
        {
            debug = debugMode;
        }

        public bool Connect(string driver, string ip, string path, int updateRate, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (IsConnected)
            {
                errorMessage = "Already connected";
                return false;
            }

            // Chunks left from a link that dropped without Disconnect hold tags of the old
            // controller, so they are built anew.
            readCache.Clear();
            writeCache.Clear();

            // An unknown driver name fails before any controller is made, leaving ctrl as it was.
            switch (driver)
            {
                case "logix":
                    ctrl = new LogixController(Logix.Controller.CPU.ControlLogix);
                    break;

                case "micro":
                    ctrl = new LogixController(Logix.Controller.CPU.MicroLogix);
                    break;

                case "slc505":
                    ctrl = new LinkController(ABLink.Controller.CPU.SLC505, ABLink.Controller.Driver.AB_ETHIP);
                    break;

                case "mlc":
                    ctrl = new LinkController(ABLink.Controller.CPU.MLC, ABLink.Controller.Driver.AB_EIP);
                    break;

                case "mlc1100":
                    ctrl = new LinkController(ABLink.Controller.CPU.MLC1100, ABLink.Controller.Driver.AB_EIP);
                    break;

                default:
                    errorMessage = "Invalid driver";
                    return false;
            }

            // The new controller has already replaced the previous one, even if this connect
            // fails.
            return ctrl.Connect(ip, path, updateRate, out errorMessage);
        }

        public bool Disconnect(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!IsConnected)
            {
                errorMessage = "Not connected";
                return false;
            }

            readCache.Clear();
            writeCache.Clear();
            return ctrl.Disconnect(out errorMessage);
        }

        public bool Update(out string errorMessage)
        {
            errorMessage = string.Empty;

            // Only a missing controller is checked here; a dropped link is reported by the
            // controller's own Update.
            if (ctrl == null)
            {
                errorMessage = "Disconnected";
                return false;
            }

            return ctrl.Update(out errorMessage);
        }

        /// <summary>
        /// The cached chunk of element type T, built anew when there is none or when offset, count
        /// or prefix change; only a scanned chunk joins the scan group.
        /// </summary>
        private ABChunk<T> CachedChunk<T>(Dictionary<Type, ABChunkBase> cache, int offset, int count, string prefix, bool scan)
        {
            ABChunk<T> chunk = null;
            ABChunkBase baseChunk;

            if (cache.TryGetValue(typeof(T), out baseChunk))
                chunk = baseChunk as ABChunk<T>;

            // Any difference in offset, count or prefix discards the whole chunk. For example,
            // reading offset 0 with count 10 after offset 0 with count 8 rebuilds all ten tags
            // rather than adding two.
            if (chunk != null)
            {
                if (offset != chunk.Offset ||
                    count != chunk.Count ||
                    prefix != chunk.Prefix)
                {
                    if (debug)
                    {
                        var txt = new StringBuilder("Parameter change:");
                        if (prefix != chunk.Prefix)
                            txt.AppendFormat(" Prefix: {0} -> {1}", chunk.Prefix, prefix);
                        if (offset != chunk.Offset)
                            txt.AppendFormat(" Offset: {0} -> {1}", chunk.Offset, offset);
                        if (count != chunk.Count)
                            txt.AppendFormat(" Count: {0} -> {1}", chunk.Count, count);
                        Console.WriteLine(txt);
                    }
                    // This is also called for write chunks, which were never listed, so for them
                    // it only queues the removal of their tags.
                    ctrl.RemoveChunk(chunk);
                    cache[typeof(T)] = null;
                    chunk = null;
                }
            }
            if (chunk == null)
            {
                if (debug)
                    Console.WriteLine(string.Format("New chunk: {0}{1}:{2}", prefix, offset, (offset + count)));
                // Tags are named when the chunk is built, so naming errors already show in Results
                // and Infos before any value is read.
                chunk = new ABChunk<T>(offset, count, prefix, ctrl);
                if (scan)
                    ctrl.AddChunk(chunk);
                cache[typeof(T)] = chunk;
            }
            return chunk;
        }

        public void Read<T>(int offset, int count, string prefix, out T[] values, out bool[] results, out string[] infos)
        {
            var chunk = CachedChunk<T>(readCache, offset, count, prefix, true);

            Type prevType = null;
            bool isCastable = false;

            // Results and Infos are rewritten from the tag state on every call, overwriting the
            // naming results set at construction.
            for (int i = 0; i < chunk.Tags.Length; ++i)
            {
                var tag = chunk.Tags[i];
                chunk.Results[i] = ctrl.IsTagValueValid(tag);
                // MyObject holds the error text the controller left when the tag failed its
                // existence probe, or null once the tag joined the group. When it is null, the
                // tag's own error string is reported instead.
                chunk.Infos[i] = (tag.MyObject != null) ? tag.MyObject as string : tag.ErrorString;
                if (chunk.Results[i])
                {
                    var type = tag.NetType;
                    // The castability check is cached across runs of equal NetType and recomputed
                    // only when the type changes from one element to the next.
                    if (type != prevType)
                    {
                        prevType = type;
                        isCastable = IsCastable(type, typeof(T));
                    }
                    // A valid element whose type cannot be cast keeps its previous value while its
                    // Result stays true.
                    if (isCastable)
                        chunk.Values[i] = (T)Convert.ChangeType(tag.Value, typeof(T));
                }
            }
            // The chunk's own arrays are handed out, so the caller sees them change on the next
            // Read of the same type.
            values = chunk.Values;
            results = chunk.Results;
            infos = chunk.Infos;
        }

        /// <summary>
        /// Keeps at most one write block per element type, rebuilt as Read does; its tags are only
        /// queued for writing, which the next Update carries out, and never scanned.
        /// </summary>
        public void Write<T>(int offset, int count, string prefix, T[] values, out bool[] results, out string[] infos)
        {
            var chunk = CachedChunk<T>(writeCache, offset, count, prefix, false);

            for (int i = 0; i < chunk.Tags.Length; ++i)
            {
                // Only successfully named elements receive a value, and values needs at least as
                // many entries as the chunk has tags.
                if (chunk.Results[i])
                    chunk.Tags[i].Value = values[i];
            }
            ctrl.WriteTags(chunk.Tags);

            results = chunk.Results;
            infos = chunk.Infos;
        }

        /// <summary>
        /// True when the types are assignable or form one of three widening pairs: Int16 to Int32,
        /// UInt16 to UInt32, or Single to Double. For example, a Single tag read as double passes,
        /// while an Int32 tag read as short does not.
        /// </summary>
        private bool IsCastable(Type from, Type to)
        {
            if (from.IsInstanceOfType(to) || to.IsAssignableFrom(from))
                return true;
            else if ((from == typeof(Int16) && to == typeof(Int32)) ||
                     (from == typeof(UInt16) && to == typeof(UInt32)) ||
                     (from == typeof(Single) && to == typeof(Double)))
                return true;
            else
                return false;
        }

        public bool IsConnected
        {
            // False until a driver has been chosen, since ctrl is null before that.
            get { return (ctrl != null && ctrl.Connected); }
        }
    }
}
