/*
 * Boolean input and output sockets, which differ only in class so a node can place them in
 * separate lists. Each adds a Value to Socket's label, colour and link state, starting at false.
 */
namespace JalriTro.Plugins
{
    public class SocketBitInput : Socket
    {
        private bool _Value;
        public bool Value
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

    public class SocketBitOutput : Socket
    {
        private bool _Value;
        public bool Value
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
