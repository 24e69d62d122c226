/*
 * Math block that outputs the square root of its one numeric input, recomputed on every Update;
 * Reset sets OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("SQRT")]
    [Documentation("SQRT.html")]
    public class Sqrt : CustomNode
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
            // A negative input gives NaN rather than an exception: 16 gives 4, while -4 gives NaN.
            output.Value = Math.Sqrt(input1.Value);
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
