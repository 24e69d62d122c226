/*
 * Math block that outputs the sine of its one numeric input, recomputed on every Update; Reset
 * sets OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("SIN")]
    [Documentation("SIN.html")]
    public class Sin : CustomNode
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
            // The input is taken as radians, so π/2 gives 1 and 0 gives 0; for finite input the
            // output stays within -1..1.
            output.Value = Math.Sin(input1.Value);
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
