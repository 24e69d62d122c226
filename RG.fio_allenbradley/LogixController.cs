/*
 * Drives a tag-name style controller through the Logix library, using the same queue-and-scan
 * scheme as LinkController. Callers queue tags, and Update sends queued writes, then applies
 * removals and probed additions while the timer-scanned group is suspended. It differs in tagging:
 * CreateTag fixes the atomic data type from the element type, and names are a plain prefix
 * followed by a number. Error codes in the network range again disconnect the controller.
 */
using System;
using System.Collections.Generic;

namespace RG.fio_allenbradley
{
    internal class LogixController : ABController
    {
        Logix.Controller controller = new Logix.Controller();
        Logix.TagGroup group = new Logix.TagGroup();
        private object groupLocker = new object();
        private List<Logix.Tag> tagsToWrite = new List<Logix.Tag>();
        private List<Logix.Tag> tagsToAdd = new List<Logix.Tag>();
        private List<Logix.Tag> tagsToRemove = new List<Logix.Tag>();
        /// <summary>
        /// Records a successful Connect; Connected also trusts the library's own flag.
        /// </summary>
        private bool connected = false;

        /// <summary>
        /// CreateTag throws KeyNotFoundException for any element type not listed here, for example
        /// UInt16 or Double.
        /// </summary>
        private static readonly Dictionary<Type, Logix.Tag.ATOMIC> specificType = new Dictionary<Type, Logix.Tag.ATOMIC>()
        {
            { typeof(bool), Logix.Tag.ATOMIC.BOOL },
            { typeof(SByte), Logix.Tag.ATOMIC.SINT },
            { typeof(Int16), Logix.Tag.ATOMIC.INT },
            { typeof(Int32), Logix.Tag.ATOMIC.DINT },
            { typeof(Single), Logix.Tag.ATOMIC.REAL },
            { typeof(string), Logix.Tag.ATOMIC.STRING },
            { typeof(long), Logix.Tag.ATOMIC.LINT }
        };

        public LogixController(Logix.Controller.CPU cpu)
        {
            ResetController(cpu);
        }

        /// <summary>
        /// Builds a fresh controller and group for the same CPU type, so a later Connect does not
        /// reuse state from a failed or dropped link.
        /// </summary>
        private void ResetController(Logix.Controller.CPU cpu)
        {
            controller = new Logix.Controller();
            group = new Logix.TagGroup();

            controller.CPUType = cpu;

            group.Controller = controller;
            group.ScanningMode = Logix.TagGroup.SCANMODE.Timer;
            connected = false;
        }

        public override bool Connect(string ipAddress, string path, int updateRate, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (Connected)
            {
                errorMessage = "Already connected";
                return false;
            }
            try
            {
                controller.IPAddress = ipAddress;
                // A null or empty path leaves Path untouched.
                if (!string.IsNullOrEmpty(path))
                    controller.Path = path;
                controller.Timeout = 500;

                if (controller.Connect() != 0)
                    throw new Exception(controller.ErrorString);

                // Scanning starts only after the connection succeeds, and connected is set last,
                // so an exception from ScanStart leaves it false.
                group.ScanStart(updateRate);
                connected = true;
            }
            catch (Exception ex)
            {
                errorMessage = "Connection failed: " + ex.Message;
                controller.Disconnect(); // protection in case connected before exception happened
                return false;
            }

            return true;
        }

        public override bool Disconnect(out string errorMessage)
        {
            errorMessage = string.Empty;

            // Calling this while not connected still rebuilds the controller and then reports
            // failure.
            if (!Connected)
            {
                errorMessage = "Not connected";
                ResetController(controller.CPUType);
                return false;
            }

            lock (groupLocker)
            {
                try
                {
                    group.Clear();
                    group.ScanStop();

                    if (controller.Disconnect() != 0)
                        throw new Exception(controller.ErrorString);

                    connected = false;
                }
                catch (Exception ex)
                {
                    errorMessage = "Disconnect failed: " + ex.Message;
                    ResetController(controller.CPUType);
                    return false;
                }
            }

            return true;
        }

        public override bool Update(out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!Connected)
            {
                errorMessage = "Disconnected";
                return false;
            }

            // After a group error, each failing member is queued for removal and every tag of
            // every scanned chunk is queued again, so the probes below decide which tags re-enter
            // the group.
            if (group.ErrorCode != 0)
            {
                lock (groupLocker)
                {
                    foreach (var tag in group.Tags)
                    {
                        if (tag.ErrorCode != 0)
                            tagsToRemove.Add(tag);
                    }
                }
                foreach (var chunk in chunks)
                    AddTags(chunk.Tags);
            }

            string writeError = string.Empty;
            // Write errors overwrite one another, so only the last failure is returned.
            if (tagsToWrite.Count > 0)
            {
                lock (groupLocker)
                {
                    // A failed write is reported by the return value, and the queue is cleared
                    // either way.
                    for (int i = 0; i < tagsToWrite.Count; ++i)
                    {
                        try
                        {
                            if (controller.WriteTag(tagsToWrite[i]) != 0)
                                writeError = GetTagErrorMessage(tagsToWrite[i]);
                        }
                        catch (Exception ex)
                        {
                            writeError = string.Format("Tag {0} error: {1}", tagsToWrite[i].Name, ex.Message);
                        }
                    }
                    tagsToWrite.Clear();
                }
            }

            if (tagsToRemove.Count > 0 || tagsToAdd.Count > 0)
            {
                lock (groupLocker)
                {
                    // Membership changes only while the scan is suspended. Removals run first, so
                    // a tag queued for both is removed and then probed back in.
                    group.ScanSuspend();

                    for (int i = 0; i < tagsToRemove.Count; ++i)
                        group.RemoveTag(tagsToRemove[i]);
                    tagsToRemove.Clear();

                    // A network error disconnects, which ends the loop.
                    for (int i = 0; i < tagsToAdd.Count && Connected; ++i)
                    {
                        // Each added tag is read and written back once before it joins. A failed
                        // probe keeps the tag out of the group and parks its error text in
                        // MyObject, where Read reports it. Because this is Update's own out
                        // parameter, the last probe failure stays in errorMessage even when Update
                        // succeeds.
                        if (TagExists(tagsToAdd[i], out errorMessage))
                        {
                            tagsToAdd[i].MyObject = null;
                            group.AddTag(tagsToAdd[i]);
                        }
                        else
                            tagsToAdd[i].MyObject = errorMessage;
                    }
                    tagsToAdd.Clear();
                    group.ScanResume();
                }
            }

            if (writeError != string.Empty)
            {
                errorMessage = writeError;
                return false;
            }
            // Success also requires that no network error disconnected the controller during this
            // call.
            return Connected;
        }

        /// <summary>
        /// Passes a tag only if it is named and readable and, when the read yields a non-null
        /// Value, that value can be written straight back.
        /// </summary>
        private bool TagExists(Logix.Tag tag, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool readSuccess, writeSuccess;

            try
            {
                if (tag.Name == null || tag.Name == string.Empty)
                    throw new Exception("Invalid name");

                readSuccess = (controller.ReadTag(tag) == 0);
                if (!readSuccess)
                    errorMessage = GetTagErrorMessage(tag);
            }
            catch (Exception ex)
            {
                readSuccess = false;
                while (ex.InnerException != null)
                    ex = ex.InnerException;
                errorMessage = string.Format("Tag {0} error: {1}", tag.Name, ex.Message);
            }

            if (!readSuccess || tag.Value == null)
                return readSuccess;

            try
            {
                writeSuccess = (controller.WriteTag(tag) == 0);
                if (!writeSuccess)
                    errorMessage = GetTagErrorMessage(tag);
            }
            catch (Exception ex)
            {
                writeSuccess = false;
                while (ex.InnerException != null)
                    ex = ex.InnerException;
                errorMessage = string.Format("Tag {0} error: {1}", tag.Name, ex.Message);
            }

            return readSuccess && writeSuccess;
        }

        /// <summary>
        /// Codes from 10013 to 10065 count as network errors. For example, 10060 yields Connection
        /// timed out, while 10040, which is not listed, yields Socket error. Returning true also
        /// disconnects the controller.
        /// </summary>
        private bool CheckNetworkError(int errorCode, out string errorString)
        {
            errorString = string.Empty;

            if (errorCode < 10013 || errorCode > 10065)
                return false;

            switch (errorCode)
            {
                case 10013: errorString = "Permission denied"; break;
                case 10035: errorString = "Resource temporarily unavaiable"; break;
                case 10037: errorString = "Operation already in progress"; break;
                case 10039: errorString = "Destination address required"; break;
                case 10047: errorString = "Address family not supported"; break;
                case 10048: errorString = "Address already in use"; break;
                case 10049: errorString = "Cannot assign requested address"; break;
                case 10050: errorString = "Network is down"; break;
                case 10051: errorString = "Network is unreachable"; break;
                case 10052: errorString = "Network dropped connection on reset"; break;
                case 10053: errorString = "Software caused connection abort"; break;
                case 10054: errorString = "Connection reset by peer"; break;
                case 10056: errorString = "Socket is already connected"; break;
                case 10057: errorString = "Socket is not connected"; break;
                case 10058: errorString = "Cannot send after socket shutdown"; break;
                case 10060: errorString = "Connection timed out"; break;
                case 10061: errorString = "Connection refused"; break;
                case 10064: errorString = "Host is down"; break;
                case 10065: errorString = "No route to host"; break;
                default: errorString = "Socket error"; break;
            }

            // Clearing connected first leaves Connected to the library's flag alone, and the
            // nested Disconnect's error text is discarded.
            connected = false;
            string disconnectError = string.Empty;
            Disconnect(out disconnectError);
            return true;
        }

        private string GetTagErrorMessage(Logix.Tag tag)
        {
            string netError = string.Empty;

            if (CheckNetworkError(tag.ErrorCode, out netError))
                return string.Format("Network error: {0}", netError);

            // Only codes 4 and 5 mean a missing tag here; any other code reports the library's
            // error string.
            switch (tag.ErrorCode)
            {
                case 4:
                case 5:
                    return string.Format("Tag {0} does not exist", tag.Name);
                default:
                    return string.Format("Tag {0} error: {1}", tag.Name, tag.ErrorString);
            }
        }

        public override void WriteTags(params ITag[] tags)
        {
            // Writes issued while disconnected, or with a null array, are dropped without error.
            if (!Connected || tags == null)
                return;

            lock (groupLocker)
            {
                tagsToWrite.AddRange(Array.ConvertAll(tags, tag => tag as Logix.Tag));
            }
        }

        public override ITag CreateTag(Type type)
        {
            // The atomic data type is fixed here from the element type, so NameTag only has to set
            // the name.
            return new Logix.Tag(controller) { DataType = specificType[type] };
        }

        public override bool NameTag(
            out string errorMessage,
            ITag tag,
            Type type,
            int element,
            string prefix = null,
            int module = 0,
            int bit = 0,
            TagDataTable table = TagDataTable.Other)
        {
            errorMessage = string.Empty;

            // Element and bit are added into one index, so a bool chunk's bits become consecutive
            // tags. For example, prefix Flags with offset 5 and bit 2 gives Flags7, while an int
            // chunk at offset 5 gives Flags5, Flags6 and so on. A null prefix gives just the
            // number.
            string name = string.Format("{0}{1}", prefix, element + bit);

            try
            {
                tag.Name = name;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = string.Format("{0}: {1}", name, ex.Message);
                return false;
            }
        }

        public override bool IsTagValueValid(ITag tag)
        {
            // Valid only for quality code 192, the same test LinkController applies.
            return (tag.QualityCode == 192);
        }

        public override void AddTags(ITag[] ts)
        {
            // Additions requested while disconnected are discarded, not kept for the next
            // connection.
            if (ts == null || !Connected)
                return;

            lock (groupLocker)
            {
                tagsToAdd.AddRange(Array.ConvertAll(ts, tag => tag as Logix.Tag));
            }
        }

        public override void RemoveTags(ITag[] ts)
        {
            // Removals are queued whatever the connection state.
            if (ts == null)
                return;

            lock (groupLocker)
            {
                tagsToRemove.AddRange(Array.ConvertAll(ts, tag => tag as Logix.Tag));
            }
        }

        public override bool Connected
        {
            // True while either the library reports a link or the local flag is set.
            get { return (controller != null && (controller.IsConnected || connected)); }
        }
    }
}
