/*
 * Computes the logical OR of two bit inputs on each update cycle and writes it to the output;
 * Reset sets the output to false.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("OR2")]
    [Documentation("OR2.html")]
    public class Or2 : CustomNode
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
            // The output is true when either input is true; || skips the second input once the
            // first is true.
            output.Value = input1.Value || input2.Value;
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
