/*
 * Math block that outputs the arc cosine of its one numeric input, in radians, recomputed on every
 * Update; Reset sets OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("ACOS")]
    [Documentation("ACOS.html")]
    public class Acos : CustomNode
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
            // The result lies between 0 and π, so 1 gives 0 and -1 gives π; an input outside
            // -1..1, such as 1.5, gives NaN rather than an exception.
            output.Value = Math.Acos(input1.Value);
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
