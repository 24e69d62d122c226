/*
 * Float-valued input and output sockets, both starting at 0.0f and accepting any float without
 * range checks.
 */
namespace JalriTro.Plugins
{
    public class SocketFloatInput : Socket
    {
        private float _Value;
        public float Value
        {
            get { return _Value; }
            set
            {
                // Because NaN is never equal to anything, a NaN assignment always reaches the
                // store, like any other new value.
                if (_Value != value)
                {
                    _Value = value;
                }
            }
        }
    }

    public class SocketFloatOutput : Socket
    {
        private float _Value;
        public float Value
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
