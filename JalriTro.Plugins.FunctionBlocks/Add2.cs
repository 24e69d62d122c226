/*
 * Adds two numeric inputs into one numeric output on each update cycle; Initialize must run before
 * Update because it creates the sockets that Update reads and writes, and Reset puts the output
 * back to zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("ARITHMETIC")]
    [Name("ADD2")]
    [Documentation("ADD2.html")]
    public class Add2 : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleInput input2;
        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketDoubleInput("IN1");
            input2 = CreateSocketDoubleInput("+");            

            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // The sum is rebuilt from the inputs every cycle, so no earlier value is carried over.
            output.Value = input1.Value + input2.Value;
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
