/*
 * Math block that rounds its one numeric input to a whole number on every Update; Reset sets OUT
 * back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("ROUND")]
    [Documentation("ROUND.html")]
    public class Round : CustomNode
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
            // Math.Round without a mode rounds halves to the nearest even number, so 2.5 gives 2,
            // 3.5 gives 4 and -2.5 gives -2.
            output.Value = Math.Round(input1.Value);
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
