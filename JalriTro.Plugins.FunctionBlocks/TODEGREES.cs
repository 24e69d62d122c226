/*
 * Math block that converts its numeric input from radians to degrees on every Update; Reset sets
 * OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("TODEGREES")]
    [Documentation("TODEGREES.html")]
    public class ToDegrees : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleOutput output;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            input1 = CreateSocketDoubleInput("IN", null);
            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // This multiplies by 180/π, about 57.2958, so π gives 180 and 1 radian gives about
            // 57.3. Dividing by the double Math.PI keeps the factor fractional.
            output.Value = input1.Value * (180 / (Math.PI));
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
