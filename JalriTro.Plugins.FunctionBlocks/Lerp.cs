/*
 * Interpolates linearly between MIN and MAX by the factor T on each update cycle and writes the
 * result to the output; Reset sets the output to zero.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("LERP")]
    [Documentation("LERP.html")]
    public class Lerp : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleInput input2;
        private SocketDoubleInput input3;

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input1 = CreateSocketDoubleInput("MIN");
            input2 = CreateSocketDoubleInput("MAX");
            input3 = CreateSocketDoubleInput("T");        
            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // T is not clamped: with MIN 10 and MAX 20, T 0.25 gives 12.5, T 0 gives 10, T 1 gives
            // 20 and T 2 gives 30, so T outside 0..1 extrapolates.
            output.Value = input1.Value + input3.Value * (input2.Value - input1.Value);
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
