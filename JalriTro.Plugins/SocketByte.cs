/*
 * Byte-valued input and output sockets. Value starts at 0 and is stored as given, so the only
 * range limit, 0 to 255, comes from the byte type itself, with no check here.
 */
namespace JalriTro.Plugins
{
    public class SocketByteInput : Socket
    {
        private byte _Value;
        public byte Value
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

    public class SocketByteOutput : Socket
    {
        private byte _Value;
        public byte Value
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
