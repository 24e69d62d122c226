/*
 * Computes the logical AND of two bit inputs on each update cycle; the sockets come from
 * Initialize, and Reset drives the output back to false.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("AND2")]
    [Documentation("AND2.html")]
    public class And2 : CustomNode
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
            // Both inputs are read as they are, linked or not, unlike the four-input AND, which
            // treats unlinked inputs as true.
            output.Value = input1.Value && input2.Value;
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
