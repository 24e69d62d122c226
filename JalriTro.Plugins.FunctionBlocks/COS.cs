/*
 * Math block that outputs the cosine of its one numeric input, recomputed on every Update; Reset
 * sets OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("COS")]
    [Documentation("COS.html")]
    public class Cos : CustomNode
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
            // The input is taken as radians, so 0 gives 1 and π gives -1; for finite input the
            // output stays within -1..1.
            output.Value = Math.Cos(input1.Value);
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
