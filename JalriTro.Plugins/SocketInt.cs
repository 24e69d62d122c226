/*
 * Integer input and output sockets starting at 0; any int, negatives and int.MinValue included, is
 * stored unchanged, with no clamping or conversion.
 */
namespace JalriTro.Plugins
{
    public class SocketIntInput : Socket
    {
        private int _Value;
        public int Value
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

    public class SocketIntOutput : Socket
    {
        private int _Value;
        public int Value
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
