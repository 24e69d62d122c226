/*
 * Acts as a JK flip-flop: J and K are captured on a rising clock edge and applied on the next
 * falling edge, and PRESET and CLEAR override the output on every cycle. The captured values and
 * the previous clock level stay in fields across Update calls.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("JK")]
    [Documentation("JK.html")]
    public class Jk : CustomNode
    {
        private SocketBitInput _set;
        private SocketBitInput _clock;
        private SocketBitInput _reset;
        private SocketBitInput _preset;
        private SocketBitInput _clear;
        private SocketBitOutput _output;
        private SocketBitOutput _negatedOuput;

        private bool _storedSet = false;
        private bool _storedReset = false;
        
        private bool _previousClock = false;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            _set = CreateSocketBitInput("J (SET)");
            _clock = CreateSocketBitInput("CLK");
            _reset = CreateSocketBitInput("K (RESET)");

            _preset = CreateSocketBitInput("PRESET");
            _clear = CreateSocketBitInput("CLEAR");

            _output = CreateSocketBitOutput("OUT");
            _negatedOuput = CreateSocketBitOutput("!OUT");
        }

        public override void Update(long cycleTime)
        {
            var clockRising = _clock.Value && !_previousClock;
            var clockFalling = !_clock.Value && _previousClock;

            _previousClock = _clock.Value;

            bool mustStoreData = clockRising || !_clock.IsLinked;
            bool mustFlipFlopData = clockFalling || !_clock.IsLinked;

            if (mustStoreData)
            {
                _storedSet = _set.Value;
                _storedReset = _reset.Value;
            }

            if (mustFlipFlopData)
            {
                // On the stored J and K, both true toggles the output, J alone sets it, K alone
                // clears it and neither keeps it; for example J=1, K=1, OUT=1 gives (1 && 0) || (0
                // && 1) = false.
                _output.Value = (_storedSet && !_output.Value) || (!_storedReset && _output.Value);
            }

            if (_preset.Value)
            {
                _output.Value = true;
            }

            // CLEAR is checked after PRESET, so when both are high the output ends false.
            if (_clear.Value)
            {
                _output.Value = false;
            }

            // The negated output is derived last, so it reflects any preset or clear.
            _negatedOuput.Value = !_output.Value;
        }

    public override void Destroy()
        {
        }

        public override void Reset()
        {
            _output.Value = false;
            // A clock that was high before the reset gives no falling edge after it.
            _previousClock = false;
        }
    }
}
