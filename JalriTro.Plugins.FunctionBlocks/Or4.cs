/*
 * Computes the logical OR of four bit inputs on each update cycle; Reset sets the output to false.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("OR4")]
    [Documentation("OR4.html")]
    public class Or4 : CustomNode
    {
        private SocketBitInput input1;
        private SocketBitInput input2;
        private SocketBitInput input3;
        private SocketBitInput input4;

        private SocketBitOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketBitInput("IN1");
            input2 = CreateSocketBitInput("IN2");
            input3 = CreateSocketBitInput("IN3");
            input4 = CreateSocketBitInput("IN4");

            output = CreateSocketBitOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // Unlike the four-input AND, which treats unlinked inputs as true, this reads every
            // input's value whether it is linked or not; evaluation stops at the first true input.
            output.Value = input1.Value || input2.Value || input3.Value || input4.Value;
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
