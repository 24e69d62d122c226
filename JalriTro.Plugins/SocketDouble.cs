/*
 * Double-valued input and output sockets, both starting at 0 and accepting any double without
 * range checks.
 */
namespace JalriTro.Plugins
{
    public class SocketDoubleInput : Socket
    {
        private double _Value;
        public double Value
        {
            get { return _Value; }
            set
            {
                // NaN compares unequal even to itself, so assigning NaN always passes this test
                // and is stored.
                if (_Value != value)
                {
                    _Value = value;
                }
            }
        }
    }

    public class SocketDoubleOutput : Socket
    {
        private double _Value;
        public double Value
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
