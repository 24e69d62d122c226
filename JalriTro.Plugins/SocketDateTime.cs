/*
 * DateTime-valued input and output sockets, each starting at DateTime.MinValue until a value is
 * assigned.
 */
using System;

namespace JalriTro.Plugins
{
    public class SocketDateTimeInput : Socket
    {
        private DateTime _Value;
        public DateTime Value
        {
            get { return _Value; }
            set
            {
                // DateTime inequality compares ticks only, so assigning the same instant with a
                // different Kind leaves the stored Kind unchanged.
                if (_Value != value)
                {
                    _Value = value;
                }
            }
        }
    }

    public class SocketDateTimeOutput : Socket
    {
        private DateTime _Value;
        public DateTime Value
        {
            get { return _Value; }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                }
            }
        }
    }
}
