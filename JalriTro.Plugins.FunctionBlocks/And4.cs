/*
 * Computes the logical AND of up to four bit inputs on each update cycle and ignores any input
 * that has no link; Reset sets the output to false until the next update.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("AND4")]
    [Documentation("AND4.html")]
    public class And4 : CustomNode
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
            // An unlinked input counts as true, so with only IN1 and IN3 linked the result is IN1
            // && IN3, and with no input linked the output is true; && stops at the first false
            // term.
            output.Value = (input1.IsLinked ? input1.Value : true) && (input2.IsLinked ? input2.Value : true) && (input3.IsLinked ? input3.Value : true) && (input4.IsLinked ? input4.Value : true);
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
