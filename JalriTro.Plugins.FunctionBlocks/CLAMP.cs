/*
 * Math block that limits IN to the range from MIN to MAX on every Update and writes the result to
 * OUT; Reset sets OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("CLAMP")]
    [Documentation("CLAMP.html")]
    public class Clamp : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleInput input2;
        private SocketDoubleInput input3;
        private SocketDoubleOutput output;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            input1 = CreateSocketDoubleInput("IN", null);
            input2 = CreateSocketDoubleInput("MIN", null);
            input3 = CreateSocketDoubleInput("MAX", null);
            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // MAX is applied first and MIN second, so MIN wins when the range is inverted. IN 15,
            // MIN 0, MAX 10 gives Min(10, 15) = 10 and then 10, but IN 3, MIN 5, MAX 2 gives
            // Min(2, 3) = 2 and then Max(5, 2) = 5.
            output.Value = Math.Max(input2.Value, Math.Min(input3.Value, input1.Value));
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
