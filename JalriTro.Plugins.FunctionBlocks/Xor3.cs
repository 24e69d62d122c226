/*
 * Computes the exclusive OR of three bit inputs on each update cycle; Reset sets the output to
 * false.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("XOR3")]
    [Documentation("XOR3.html")]
    public class Xor3 : CustomNode
    {
        private SocketBitInput input1;
        private SocketBitInput input2;
        private SocketBitInput input3;

        private SocketBitOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketBitInput("IN1");
            input2 = CreateSocketBitInput("IN2");
            input3 = CreateSocketBitInput("IN3");

            output = CreateSocketBitOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // Chained XOR is true when an odd number of inputs are true: one or all three true
            // gives true, while exactly two or none gives false.
            output.Value = input1.Value ^ input2.Value ^ input3.Value;
        }

    public override void Destroy()
        {
        }

        public override void Reset()
        {
            output.Value = false;
        }
    }
}
