/*
 * Divides the first numeric input by the second on each update cycle and puts the quotient on the
 * output; Reset sets the output to zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("ARITHMETIC")]
    [Name("DIV")]
    [Documentation("DIV.html")]
    public class Div : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleInput input2;

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketDoubleInput("IN1");
            input2 = CreateSocketDoubleInput("/");            

            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // Double division throws nothing on a zero divisor: 5 / 0 gives positive infinity, -5
            // / 0 gives negative infinity and 0 / 0 gives NaN, and that value goes straight to the
            // output.
            output.Value = input1.Value / input2.Value;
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
