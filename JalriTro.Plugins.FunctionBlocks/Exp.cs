/*
 * Raises e to the power of the numeric input on each update cycle and writes the result to the
 * output; Reset sets the output to zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;
using System;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("EXP")]
    [Documentation("EXP.html")]
    public class Exp : CustomNode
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
            // An input of 0 gives 1 and 1 gives about 2.71828; very negative inputs yield 0, and
            // inputs above about 709.78 yield positive infinity.
            output.Value = Math.Exp(input1.Value);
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
