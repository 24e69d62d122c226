/*
 * Math block that outputs the arc sine of its one numeric input, in radians, recomputed on every
 * Update; Reset sets OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("ASIN")]
    [Documentation("ASIN.html")]
    public class Asin : CustomNode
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
            // The result lies between -π/2 and π/2, so 1 gives about 1.5708; an input outside
            // -1..1, such as -2, gives NaN rather than an exception.
            output.Value = Math.Asin(input1.Value);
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
