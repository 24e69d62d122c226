/*
 * Multiplies two numeric inputs into the output on each update cycle; Reset sets the output to
 * zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("ARITHMETIC")]
    [Name("MUL")]
    [Documentation("MUL.html")]
    public class Mul : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleInput input2;

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketDoubleInput("IN1");
            input2 = CreateSocketDoubleInput("X");            

            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // The product of doubles: 2.5 times 4 gives 10, an infinite input times zero gives
            // NaN, and a NaN on either input makes the output NaN.
            output.Value = input1.Value * input2.Value;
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
