/*
 * Takes the base-10 logarithm of the numeric input on each update cycle and writes it to the
 * output; Reset sets the output to zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;
using System;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("LOG10")]
    [Documentation("LOG10.html")]
    public class Log10 : CustomNode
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
            // An input of 1000 gives 3; 0 gives negative infinity and negative values give NaN,
            // with no exception raised.
            output.Value = Math.Log10(input1.Value);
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
