/*
 * TimeSpan-valued input and output sockets, both starting at TimeSpan.Zero; negative durations are
 * accepted as they are.
 */
using System;

namespace JalriTro.Plugins
{
    public class SocketTimeSpanInput : Socket
    {
        private TimeSpan _Value;
        public TimeSpan Value
        {
            get { return _Value; }
            set
            {
                // TimeSpan comparison is by ticks, so spans built differently but of equal length
                // count as the same value.
                if (_Value != value)
                {
                    _Value = value;
                }
            }
        }
    }

    public class SocketTimeSpanOutput : Socket
    {
        private TimeSpan _Value;
        public TimeSpan Value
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
