/*
 * Computes the exclusive OR of two bit inputs on each update cycle; Reset sets the output to
 * false.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("XOR2")]
    [Documentation("XOR2.html")]
    public class Xor2 : CustomNode
    {
        private SocketBitInput input1;
        private SocketBitInput input2;

        private SocketBitOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketBitInput("IN1");
            input2 = CreateSocketBitInput("IN2");

            output = CreateSocketBitOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // On bools, ^ is logical and never short-circuits; the output is true only when
            // exactly one input is true, so both true gives false.
            output.Value = input1.Value ^ input2.Value;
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
