/*
 * Math block that outputs the sign of its one numeric input on every Update; Reset sets OUT back
 * to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("SIGN")]
    [Documentation("SIGN.html")]
    public class Sign : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleOutput output;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            input1 = CreateSocketDoubleInput("IN", null);
            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // Math.Sign returns -1, 0 or 1 as an int, which is stored in the double output; a NaN
            // input throws ArithmeticException instead.
            output.Value = Math.Sign(input1.Value);
        }

        public override void Destroy()
        {
        }
        public override void Reset()
        {
            output.Value = 0;
        }

    }
}
