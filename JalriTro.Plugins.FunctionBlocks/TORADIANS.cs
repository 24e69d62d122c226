/*
 * Math block that converts its numeric input from degrees to radians on every Update; Reset sets
 * OUT back to 0.
 */
using JalriTro.Plugins;
using System;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("MATH")]
    [Name("TORADIANS")]
    [Documentation("TORADIANS.html")]    
    public class ToRadians : CustomNode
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
            // This multiplies by π/180, about 0.017453, so 180 gives π and 90 gives about 1.5708.
            // Because Math.PI is a double, the division by 180 is not an integer division.
            output.Value = input1.Value * ((Math.PI) / 180);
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
