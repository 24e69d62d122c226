/*
 * Takes the natural logarithm of the numeric input on each update cycle and writes it to the
 * output; Reset sets the output to zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;
using System;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("LOG")]
    [Documentation("LOG.html")]
    public class Log : CustomNode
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
            // No exception is raised for out-of-domain input: 0 gives negative infinity and any
            // negative value gives NaN, and both go straight to the output.
            output.Value = Math.Log(input1.Value);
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
