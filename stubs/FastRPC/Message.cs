// Stands in for FastRPC's Message (the simulation host's RPC library): a named set of typed
// entries, crossing the pipe in this stand-in's own plain binary encoding.
using System;
using System.Collections.Generic;
using System.IO;

namespace FastRPC
{
    public class Message
    {
        private readonly Dictionary<string, object> _entries = new Dictionary<string, object>();

        public Message(string name) { Name = name; }

        public string Name { get; }

        /// <summary>The entries in the order they were first set (the host tool prints them).</summary>
        public IEnumerable<KeyValuePair<string, object>> Entries => _entries;

        public bool Contains(string key) => _entries.ContainsKey(key);

        public void SetString(string key, string value) => _entries[key] = value;
        public void SetBool(string key, bool value) => _entries[key] = value;
        public void SetInt(string key, int value) => _entries[key] = value;
        public void SetFloat(string key, float value) => _entries[key] = value;
        public void SetBoolArray(string key, bool[] value) => _entries[key] = value;
        public void SetIntArray(string key, int[] value) => _entries[key] = value;
        public void SetFloatArray(string key, float[] value) => _entries[key] = value;
        public void SetStringArray(string key, string[] value) => _entries[key] = value;

        // A missing key (or one set with another type) gives the type's default: null for a
        // string or an array.
        public string GetString(string key) => Get<string>(key);
        public bool GetBool(string key) => Get<bool>(key);
        public int GetInt(string key) => Get<int>(key);
        public float GetFloat(string key) => Get<float>(key);
        public bool[] GetBoolArray(string key) => Get<bool[]>(key);
        public int[] GetIntArray(string key) => Get<int[]>(key);
        public float[] GetFloatArray(string key) => Get<float[]>(key);

        private T Get<T>(string key) => _entries.TryGetValue(key, out object v) && v is T t ? t : default;

        private enum Kind : byte { Null, String, Bool, Int, Float, BoolArray, IntArray, FloatArray, StringArray }

        internal void Write(BinaryWriter w)
        {
            w.Write(Name ?? "");
            w.Write(_entries.Count);
            foreach (var e in _entries)
            {
                w.Write(e.Key);
                switch (e.Value)
                {
                    case null: w.Write((byte)Kind.Null); break;
                    case string s: w.Write((byte)Kind.String); w.Write(s); break;
                    case bool b: w.Write((byte)Kind.Bool); w.Write(b); break;
                    case int i: w.Write((byte)Kind.Int); w.Write(i); break;
                    case float f: w.Write((byte)Kind.Float); w.Write(f); break;
                    case bool[] a: w.Write((byte)Kind.BoolArray); w.Write(a.Length); foreach (var x in a) w.Write(x); break;
                    case int[] a: w.Write((byte)Kind.IntArray); w.Write(a.Length); foreach (var x in a) w.Write(x); break;
                    case float[] a: w.Write((byte)Kind.FloatArray); w.Write(a.Length); foreach (var x in a) w.Write(x); break;
                    case string[] a:
                        w.Write((byte)Kind.StringArray); w.Write(a.Length);
                        foreach (var x in a) { w.Write(x != null); if (x != null) w.Write(x); }
                        break;
                }
            }
        }

        internal static Message Read(BinaryReader r)
        {
            var m = new Message(r.ReadString());
            int count = r.ReadInt32();
            for (int n = 0; n < count; n++)
            {
                string key = r.ReadString();
                switch ((Kind)r.ReadByte())
                {
                    case Kind.Null: m._entries[key] = null; break;
                    case Kind.String: m._entries[key] = r.ReadString(); break;
                    case Kind.Bool: m._entries[key] = r.ReadBoolean(); break;
                    case Kind.Int: m._entries[key] = r.ReadInt32(); break;
                    case Kind.Float: m._entries[key] = r.ReadSingle(); break;
                    case Kind.BoolArray: m._entries[key] = ReadArray(r, r.ReadBoolean); break;
                    case Kind.IntArray: m._entries[key] = ReadArray(r, r.ReadInt32); break;
                    case Kind.FloatArray: m._entries[key] = ReadArray(r, r.ReadSingle); break;
                    case Kind.StringArray: m._entries[key] = ReadArray(r, () => r.ReadBoolean() ? r.ReadString() : null); break;
                    default: throw new InvalidDataException("Unknown entry type for key " + key);
                }
            }
            return m;
        }

        private static T[] ReadArray<T>(BinaryReader r, Func<T> item)
        {
            var a = new T[r.ReadInt32()];
            for (int i = 0; i < a.Length; i++) a[i] = item();
            return a;
        }

        // Framing on the pipe: a 4-byte length, then the encoded message. Null means the other
        // side closed the connection before a message began.
        internal static void Send(Stream pipe, Message message)
        {
            var body = new MemoryStream();
            using (var w = new BinaryWriter(body)) message.Write(w);
            byte[] bytes = body.ToArray();
            var frame = new byte[4 + bytes.Length];
            BitConverter.GetBytes(bytes.Length).CopyTo(frame, 0);
            bytes.CopyTo(frame, 4);
            pipe.Write(frame, 0, frame.Length);
            pipe.Flush();
        }

        internal static Message Receive(Stream pipe)
        {
            byte[] head = ReadFully(pipe, 4);
            if (head == null) return null;
            byte[] body = ReadFully(pipe, BitConverter.ToInt32(head, 0))
                ?? throw new EndOfStreamException("The connection closed inside a message.");
            using (var r = new BinaryReader(new MemoryStream(body))) return Read(r);
        }

        private static byte[] ReadFully(Stream pipe, int count)
        {
            var buffer = new byte[count];
            for (int done = 0; done < count;)
            {
                int n = pipe.Read(buffer, done, count - done);
                if (n == 0)
                {
                    if (done == 0) return null;
                    throw new EndOfStreamException("The connection closed inside a message.");
                }
                done += n;
            }
            return buffer;
        }
    }
}
