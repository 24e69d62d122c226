/*
 * Math block that outputs the arc tangent of its one numeric input, in radians, recomputed on
 * every Update; Reset sets OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("ATAN")]
    [Documentation("ATAN.html")]
    public class Atan : CustomNode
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
            // Any finite input is accepted, and the result stays strictly between -π/2 and π/2;
            // for example, 1 gives π/4, about 0.785.
            output.Value = Math.Atan(input1.Value);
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
