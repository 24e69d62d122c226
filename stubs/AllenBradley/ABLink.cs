// Stands in for the vendor library ABLink (SLC 5/05, MicroLogix data tables): the members
// LinkController uses, over the in-memory PLC in Plc.cs. Names are data-table addresses
// (B3:0/1, N7:0, L10:0, F8:2, ST9:0, A10:0, I:0.0/1, O:0.0/1); the file letter gives the type.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ABLink
{
    public class Controller : AllenBradley.ControllerBase
    {
        public enum CPU { SLC505, MLC, MLC1100 }
        public enum Driver { AB_ETHIP, AB_EIP }

        public CPU CPUType { get; set; }
        public Driver DriverType { get; set; }
    }

    public class Tag : AllenBradley.TagBase
    {
        public enum ATOMIC { BIT_STRING, INT, LONG, FLOAT, STRING, ASCII }

        private static readonly Regex address = new Regex(@"^(?<file>[A-Z]+)\d*:(?<element>\d+)(\.(?<word>\d+))?(?<bit>/\d+)?$");
        private static readonly Dictionary<string, Type> fileTypes = new Dictionary<string, Type>()
        {
            { "B", typeof(short) }, { "I", typeof(short) }, { "O", typeof(short) }, { "N", typeof(short) },
            { "L", typeof(int) }, { "F", typeof(float) }, { "ST", typeof(string) }, { "A", typeof(byte) }
        };
        private string name;
        private Type netType;
        private int addressError;

        public Tag(Controller controller)
        {
        }

        public override Type NetType
        {
            get { return netType; }
        }

        internal override int AddressError
        {
            get { return addressError; }
        }

        /// <summary>A bit address gives a bool; an element or word past 255 is answered with error 16.</summary>
        public override string Name
        {
            get { return name; }
            set
            {
                if (value == null || value.Length < 3)
                    throw new ArgumentOutOfRangeException("Name", value, "Too short for a data-table address");

                var m = address.Match(value);
                Type type;
                if (!m.Success || !fileTypes.TryGetValue(m.Groups["file"].Value, out type))
                    throw new ArgumentException(string.Format("'{0}' is not a data-table address", value));

                netType = m.Groups["bit"].Success ? typeof(bool) : type;
                addressError = (int.Parse(m.Groups["element"].Value) > 255 ||
                    (m.Groups["word"].Success && int.Parse(m.Groups["word"].Value) > 255)) ? 16 : 0;
                name = value;
            }
        }
    }

    public class TagGroup : AllenBradley.TagGroupBase<Tag>
    {
    }
}
