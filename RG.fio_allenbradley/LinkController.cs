/*
 * Drives a data-file style controller through the ABLink library. A controller object holds the
 * link, and a timer-scanned tag group keeps its member tags refreshed. Callers only queue tags to
 * write, add or remove. Update then applies the queues in order: writes first, then removals, then
 * additions, and each addition is first probed by a read and a write-back. Error codes in the
 * network range met during these calls disconnect the controller. Tag names come from a data-table
 * pattern chosen by element type, table and optional prefix.
 */
using System;
using System.Collections.Generic;

namespace RG.fio_allenbradley
{
    internal class LinkController : ABController
    {
        ABLink.Controller controller = new ABLink.Controller();
        ABLink.TagGroup group = new ABLink.TagGroup();
        /// <summary>
        /// Taken around each change of the three queues and of the group.
        /// </summary>
        private object groupLocker = new object();
        private List<ABLink.Tag> tagsToWrite = new List<ABLink.Tag>();
        private List<ABLink.Tag> tagsToAdd = new List<ABLink.Tag>();
        private List<ABLink.Tag> tagsToRemove = new List<ABLink.Tag>();
        /// <summary>
        /// Set by a successful Connect and cleared by Disconnect or by a network error. Connected
        /// also counts the library's own link flag.
        /// </summary>
        private bool connected = false;

        /// <summary>
        /// Both Int16 and Int32 map to INT and so share the N7 pattern. NameTag throws
        /// KeyNotFoundException for any type not listed here.
        /// </summary>
        private static readonly Dictionary<Type, ABLink.Tag.ATOMIC> specificType = new Dictionary<Type, ABLink.Tag.ATOMIC>()
        {
            { typeof(bool), ABLink.Tag.ATOMIC.BIT_STRING },
            { typeof(Int16), ABLink.Tag.ATOMIC.INT },
            { typeof(Int32), ABLink.Tag.ATOMIC.INT },
            { typeof(Single), ABLink.Tag.ATOMIC.FLOAT },
            { typeof(string), ABLink.Tag.ATOMIC.STRING },
            { typeof(byte), ABLink.Tag.ATOMIC.ASCII }
        };

        public LinkController(ABLink.Controller.CPU cpu, ABLink.Controller.Driver driver)
        {
            ResetController(cpu, driver);
        }

        /// <summary>
        /// Replaces the controller and the group with fresh ones wired to each other, keeping the
        /// CPU and driver types.
        /// </summary>
        private void ResetController(ABLink.Controller.CPU cpu, ABLink.Controller.Driver driver)
        {
            controller = new ABLink.Controller();
            group = new ABLink.TagGroup();

            controller.CPUType = cpu;
            controller.DriverType = driver;

            group.Controller = controller;
            // In timer mode the group refreshes itself once ScanStart is called, at the update
            // rate given to Connect.
            group.ScanningMode = ABLink.TagGroup.SCANMODE.Timer;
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

                // A nonzero result is turned into an exception so that the catch handles it
                // together with exceptions thrown by the library.
                if (controller.Connect() != 0)
                    throw new Exception(controller.ErrorString);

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

            // Even when not connected, the controller is rebuilt before failure is reported.
            if (!Connected)
            {
                errorMessage = "Not connected";
                ResetController(controller.CPUType, controller.DriverType);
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
                    // A failed disconnect still replaces the controller, so connected ends up
                    // false either way.
                    ResetController(controller.CPUType, controller.DriverType);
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
            if (tagsToWrite.Count > 0)
            {
                lock (groupLocker)
                {
                    // A failed write is reported by the return value, and the queue is cleared
                    // either way, so it is not retried.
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

            // Membership changes only while the scan is suspended. Removals run before additions,
            // so a tag queued for both is removed and then probed back in.
            if (tagsToRemove.Count > 0 || tagsToAdd.Count > 0)
            {
                lock (groupLocker)
                {
                    group.ScanSuspend();

                    for (int i = 0; i < tagsToRemove.Count; ++i)
                        group.RemoveTag(tagsToRemove[i]);
                    tagsToRemove.Clear();

                    // A network error disconnects, which ends the loop.
                    for (int i = 0; i < tagsToAdd.Count && Connected; ++i)
                    {
                        // This uses Update's own errorMessage, so the last probe failure stays in
                        // it even when Update returns true. A failing tag stays out of the group
                        // with its text in MyObject.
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

            // Write errors take precedence, and only the text of the last failing write is kept.
            if (writeError != string.Empty)
            {
                errorMessage = writeError;
                return false;
            }
            // Success also needs the link to have survived, since a network error during a write
            // or a probe disconnects it.
            return Connected;
        }

        /// <summary>
        /// A tag passes only if its read succeeds and, when that read yields a non-null Value,
        /// writing that value back succeeds too. A tag whose read gives a null Value passes on the
        /// read alone.
        /// </summary>
        private bool TagExists(ABLink.Tag tag, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool readSuccess, writeSuccess;

            try
            {
                // An unnamed tag, such as one whose NameTag failed, is rejected without calling
                // the controller.
                if (tag.Name == null || tag.Name == string.Empty)
                    throw new Exception("Name invalid");

                readSuccess = (controller.ReadTag(tag) == 0);
                if (!readSuccess)
                    errorMessage = GetTagErrorMessage(tag);
            }
            catch (Exception ex)
            {
                readSuccess = false;
                // The message of the innermost exception is the one reported.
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
        /// Codes from 10013 through 10065 count as network errors. Listed codes get a fixed text,
        /// and any other code in the range gets a generic one; for example, 10055 yields Socket
        /// error. Returning true also disconnects the controller.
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

            // connected is cleared first, so Disconnect's Connected check rests on the library
            // flag alone. When this runs inside Update, the same thread re-enters groupLocker,
            // which the lock statement allows.
            connected = false;
            string disconnectError = string.Empty;
            Disconnect(out disconnectError);
            return true;
        }

        private string GetTagErrorMessage(ABLink.Tag tag)
        {
            string netError = string.Empty;

            if (CheckNetworkError(tag.ErrorCode, out netError))
                return string.Format("Network error: {0}", netError);

            // Codes 4, 5 and 16 are reported as a missing tag; any other code reports the
            // library's error string.
            switch (tag.ErrorCode)
            {
                case 4:
                case 5:
                case 16:
                    return string.Format("Tag {0} does not exist", tag.Name);
                default:
                    return string.Format("Tag {0} error: {1}", tag.Name, tag.ErrorString);
            }
        }

        public override void WriteTags(params ITag[] tags)
        {
            // Writes issued while disconnected, or with a null array, are dropped without any
            // error.
            if (!Connected || tags == null)
                return;

            lock (groupLocker)
            {
                tagsToWrite.AddRange(Array.ConvertAll(tags, tag => tag as ABLink.Tag));
            }
        }

        public override ITag CreateTag(Type type)
        {
            // The type argument is not used; the tag is only bound to the current controller.
            return new ABLink.Tag(controller);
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

            // Bit indexes beyond one word spill into the following words. With wordSize 16,
            // element 5 and bit 20 become element 6 and bit 4, which lets a bool chunk span
            // several words.
            if (bit >= wordSize)
            {
                element += bit / wordSize;
                bit %= wordSize;
            }

            // The pattern uses {0} for the element, {1} for the bit and {2} for the module. For
            // example, a bool at element 6, bit 4 in table Other gives B3:6/4, and an Int32 at
            // element 12 gives N7:12.
            string name = string.Format(DataTableSyntax(specificType[type], table, prefix), element, bit, module);

            try
            {
                tag.Name = name;
                return true;
            }
            catch (ArgumentOutOfRangeException aoe)
            {
                if (aoe.ParamName == "Name")
                    errorMessage = string.Format("Tag name {0} is too short", name);
                else
                    errorMessage = string.Format("{0}: {1}", name, aoe.Message);
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = string.Format("{0}: {1}", name, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A prefix overrides the table and is followed only by the element, plus the bit for bit
        /// strings; for example, prefix B9: gives B9:{0}/{1}. The Input and Output tables change
        /// only bit names. Every other case uses a fixed file per type, and a type missing from the
        /// switch gives an empty pattern.
        /// </summary>
        private static string DataTableSyntax(ABLink.Tag.ATOMIC type, TagDataTable file, string prefix = null)
        {
            if (prefix != null)
            {
                if (type == ABLink.Tag.ATOMIC.BIT_STRING)
                    return prefix + "{0}/{1}";
                else
                    return prefix + "{0}";
            }
            else if (file == TagDataTable.Output && type == ABLink.Tag.ATOMIC.BIT_STRING)
                return "O:{2}.{0}/{1}";
            else if (file == TagDataTable.Input && type == ABLink.Tag.ATOMIC.BIT_STRING)
                return "I:{2}.{0}/{1}";
            else
                switch (type)
                {
                    case ABLink.Tag.ATOMIC.BIT_STRING:
                        return "B3:{0}/{1}";
                    case ABLink.Tag.ATOMIC.INT:
                        return "N7:{0}";
                    case ABLink.Tag.ATOMIC.LONG:
                        return "L10:{0}";
                    case ABLink.Tag.ATOMIC.FLOAT:
                        return "F8:{0}";
                    case ABLink.Tag.ATOMIC.STRING:
                        return "ST9:{0}";
                    case ABLink.Tag.ATOMIC.ASCII:
                        return "A10:{0}";
                    default:
                        return "";
                }
        }

        public override bool IsTagValueValid(ITag tag)
        {
            // A tag counts as valid only when its quality code is exactly 192.
            return (tag.QualityCode == 192);
        }

        public override void AddTags(ITag[] ts)
        {
            // Additions requested while disconnected are dropped, not kept for later.
            if (ts == null || !Connected)
                return;

            lock (groupLocker)
            {
                tagsToAdd.AddRange(Array.ConvertAll(ts, tag => tag as ABLink.Tag));
            }
        }

        public override void RemoveTags(ITag[] ts)
        {
            // Removals are queued even while disconnected, unlike additions and writes.
            if (ts == null)
                return;

            lock (groupLocker)
            {
                tagsToRemove.AddRange(Array.ConvertAll(ts, tag => tag as ABLink.Tag));
            }
        }

        public override bool Connected
        {
            // Either flag keeps this true, so a link the library still reports as open counts as
            // connected even after connected has been cleared.
            get { return (controller != null && (controller.IsConnected || connected)); }
        }
    }
}
