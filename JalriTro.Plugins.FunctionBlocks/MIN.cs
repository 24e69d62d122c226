/*
 * Math block that outputs the smaller of its two numeric inputs, recomputed on every Update; Reset
 * sets OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("MIN")]
    [Documentation("MIN.html")]
    public class Min : CustomNode
    {

        private SocketDoubleInput input1;
        private SocketDoubleInput input2;
       

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            input1 = CreateSocketDoubleInput("IN1", null);
            input2 = CreateSocketDoubleInput("IN2", null);
            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // IN1 -2 and IN2 3 give -2. If either input is NaN, Math.Min returns NaN rather than
            // the other value.
            output.Value = Math.Min(input1.Value, input2.Value);
        }

        public override void Destroy()
        {
        }
        public override void Reset()
        {
            output.Value = 0;
        }

    }
}
