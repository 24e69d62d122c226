// Stands in for the vendor library Logix (ControlLogix, MicroLogix): the members LogixController
// uses, over the in-memory PLC in Plc.cs. A name must start with a letter or underscore; every
// such name exists.
using System;

namespace Logix
{
    public class Controller : AllenBradley.ControllerBase
    {
        public enum CPU { ControlLogix, MicroLogix }

        public CPU CPUType { get; set; }
    }

    public class Tag : AllenBradley.TagBase
    {
        public enum ATOMIC { BOOL, SINT, INT, DINT, REAL, STRING, LINT }

        private static readonly Type[] netTypes = { typeof(bool), typeof(sbyte), typeof(short), typeof(int), typeof(float), typeof(string), typeof(long) };
        private string name;

        public Tag(Controller controller)
        {
        }

        public ATOMIC DataType { get; set; }

        public override Type NetType
        {
            get { return netTypes[(int)DataType]; }
        }

        public override string Name
        {
            get { return name; }
            set
            {
                if (string.IsNullOrEmpty(value) || !(char.IsLetter(value[0]) || value[0] == '_'))
                    throw new ArgumentException("A tag name must start with a letter or an underscore");
                name = value;
            }
        }
    }

    public class TagGroup : AllenBradley.TagGroupBase<Tag>
    {
    }
}
