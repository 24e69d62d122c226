// Stands in for what the vendor PLC libraries Logix and ABLink share, and for the PLC behind them:
// a plain in-memory PLC per IP address (tag name -> value), read and written by name. Compiled
// into RGfioallenbradley's assembly, since both Tag classes implement the driver's ITag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using RG.fio_allenbradley;

namespace AllenBradley
{
    public abstract class ControllerBase
    {
        private static readonly Dictionary<string, Dictionary<string, object>> plcs = new Dictionary<string, Dictionary<string, object>>();
        private Dictionary<string, object> memory;

        public string IPAddress { get; set; }
        public string Path { get; set; }
        public int Timeout { get; set; }
        public bool IsConnected { get; private set; }
        public string ErrorString { get; private set; } = string.Empty;

        /// <summary>Succeeds for a well-formed IPv4 address and opens the PLC kept for it.</summary>
        public int Connect()
        {
            var m = Regex.Match(IPAddress ?? string.Empty, @"^(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})$");
            if (!m.Success || m.Groups.Cast<Group>().Skip(1).Any(g => int.Parse(g.Value) > 255))
            {
                ErrorString = string.Format("Invalid IP address '{0}'", IPAddress);
                return 1;
            }

            lock (plcs)
            {
                if (!plcs.TryGetValue(IPAddress, out memory))
                    plcs[IPAddress] = memory = new Dictionary<string, object>();
            }
            IsConnected = true;
            ErrorString = string.Empty;
            return 0;
        }

        public int Disconnect()
        {
            IsConnected = false;
            return 0;
        }

        /// <summary>Fills Value with the stored value, or its type's default while none is stored.</summary>
        public int ReadTag(TagBase tag)
        {
            if (Check(tag) != 0)
                return tag.ErrorCode;

            lock (memory)
            {
                object value;
                tag.Value = memory.TryGetValue(tag.Name, out value)
                    ? Convert.ChangeType(value, tag.NetType)
                    : (tag.NetType.IsValueType ? Activator.CreateInstance(tag.NetType) : null);
            }
            tag.QualityCode = 192;
            return 0;
        }

        /// <summary>Stores Value converted to the tag's type.</summary>
        public int WriteTag(TagBase tag)
        {
            if (Check(tag) != 0)
                return tag.ErrorCode;

            var value = Convert.ChangeType(tag.Value, tag.NetType);
            lock (memory)
                memory[tag.Name] = value;
            return 0;
        }

        private int Check(TagBase tag)
        {
            tag.QualityCode = 0;
            tag.ErrorCode = !IsConnected ? 10057 : tag.Name == null ? 5 : tag.AddressError;
            tag.ErrorString = tag.ErrorCode == 10057 ? "Not connected" : tag.ErrorCode == 5 ? "Tag has no name" : tag.ErrorCode != 0 ? "Address out of range" : string.Empty;
            return tag.ErrorCode;
        }
    }

    public abstract class TagBase : ITag
    {
        public abstract string Name { get; set; }
        public object Value { get; set; }
        public abstract Type NetType { get; }
        public int QualityCode { get; internal set; }
        public int ErrorCode { get; internal set; }
        public string ErrorString { get; internal set; } = string.Empty;
        public object MyObject { get; set; }

        /// <summary>Non-zero when the name is an address the PLC does not have.</summary>
        internal virtual int AddressError
        {
            get { return 0; }
        }
    }

    /// <summary>Reads every tag of the group on a timer thread while scanning and not suspended.</summary>
    public abstract class TagGroupBase<TTag> where TTag : TagBase
    {
        public enum SCANMODE { Timer }

        private readonly List<TTag> tags = new List<TTag>();
        private ManualResetEvent stopScan;
        private volatile bool suspended;

        public ControllerBase Controller { get; set; }
        public SCANMODE ScanningMode { get; set; }
        public int ErrorCode { get; private set; }

        public TTag[] Tags
        {
            get { lock (tags) return tags.ToArray(); }
        }

        public void ScanStart(int rate)
        {
            var stop = stopScan = new ManualResetEvent(false);
            suspended = false;
            new Thread(() =>
            {
                do
                {
                    lock (tags)
                    {
                        if (!suspended)
                            ErrorCode = tags.Select(t => Controller.ReadTag(t)).LastOrDefault(c => c != 0);
                    }
                } while (!stop.WaitOne(Math.Max(rate, 1)));
            }) { IsBackground = true }.Start();
        }

        public void ScanStop()
        {
            if (stopScan != null)
                stopScan.Set();
        }

        public void ScanSuspend()
        {
            suspended = true;
        }

        public void ScanResume()
        {
            suspended = false;
        }

        public void AddTag(TTag tag)
        {
            lock (tags)
            {
                if (!tags.Contains(tag))
                    tags.Add(tag);
            }
        }

        public void RemoveTag(TTag tag)
        {
            lock (tags)
                tags.Remove(tag);
        }

        public void Clear()
        {
            lock (tags)
                tags.Clear();
        }
    }
}
