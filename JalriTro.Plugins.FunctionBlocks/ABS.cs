/*
 * Math block that outputs the absolute value of its one numeric input, recomputed on every Update,
 * so OUT is never negative for a number; Reset sets OUT back to 0 until the next Update.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("ABS")]
    [Documentation("ABS.html")]
    public class Abs : CustomNode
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
            // Math.Abs turns -3.5 into 3.5 and leaves 3.5 as it is; a NaN input passes through as
            // NaN.
            output.Value = Math.Abs(input1.Value);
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
