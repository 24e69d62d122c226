/*
 * Sums three numeric inputs into one numeric output on each update cycle; the sockets are created
 * in Initialize and read in Update, and Reset sets the output to zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("ARITHMETIC")]
    [Name("ADD3")]
    [Documentation("ADD3.html")]
    public class Add3 : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleInput input2;
        private SocketDoubleInput input3;
        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketDoubleInput("IN1");
            input2 = CreateSocketDoubleInput("+");
            input3 = CreateSocketDoubleInput("+");            

            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // The addition runs left to right in double arithmetic, so 1 + 2 + 3.5 gives 6.5, and
            // a NaN on any input makes the output NaN.
            output.Value = input1.Value + input2.Value + input3.Value;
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
