/*
 * Relational block that sets OUT true when IN1 and IN2 hold different numbers and false otherwise;
 * Reset clears OUT.
 */
using JalriTro.Plugins;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("RELATIONAL & EQUALITY")]
    [Name("≠")]
    [Documentation("NEQ.html")]
    public class NotEqual : CustomNode
    {
        private SocketDoubleInput input1;
        private SocketDoubleInput input2;
        private SocketBitOutput output;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            input1 = CreateSocketDoubleInput("IN1", null);
            input2 = CreateSocketDoubleInput("IN2", null);
            output = CreateSocketBitOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // IsLinked must hold for both inputs; if either input is not linked, OUT is false,
            // even though the values might differ.
            if (input1.IsLinked && input2.IsLinked)
            {
                // The comparison is exact, so values that differ only by rounding error count as
                // unequal. NaN is unequal to everything, itself included, so it gives true.
                if (input1.Value != input2.Value)
                {
                    output.Value = true;
                }
                else
                {
                    output.Value = false;
                }
            }
            else
            {
                output.Value = false;
            }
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
