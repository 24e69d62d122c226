/*
 * Subtracts the second numeric input from the first on each update cycle and writes the difference
 * to the output; Reset sets the output to zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("ARITHMETIC")]
    [Name("SUB")]
    [Documentation("SUB.html")]
    public class Sub : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleInput input2;

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketDoubleInput("IN1");
            input2 = CreateSocketDoubleInput("-");            

            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // Operand order matters: IN1 = 3 and a second input of 5 give -2, and equal infinities
            // on both inputs give NaN.
            output.Value = input1.Value - input2.Value;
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
