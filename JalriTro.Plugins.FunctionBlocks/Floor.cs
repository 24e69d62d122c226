/*
 * Rounds a numeric input down to a whole number on each update cycle and writes it to the output;
 * Reset sets the output to zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;
using System;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("FLOOR")]
    [Documentation("FLOOR.html")]
    public class Floor : CustomNode
    {
        private SocketDoubleInput input1;

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketDoubleInput("IN");        
            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // Rounding goes toward negative infinity, so 2.9 gives 2 and -2.5 gives -3, which
            // differs from truncation for negative inputs.
            output.Value = Math.Floor(input1.Value);
        }

    public override void Destroy()
        {
        }

        public override void Reset()
        {
            output.Value = 0.0;
        }
    }
}
