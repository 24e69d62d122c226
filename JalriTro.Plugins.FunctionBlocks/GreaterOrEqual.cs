/*
 * Relational block that sets OUT true when IN1 is greater than or equal to IN2 and false
 * otherwise; Reset clears OUT.
 */
using JalriTro.Plugins;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("RELATIONAL & EQUALITY")]
    [Name(">=")]
    [Documentation("GTE.html")]
    public class GreaterOrEqual : CustomNode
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
            // IsLinked must hold for both inputs; if either input is not linked, OUT is false
            // whatever values the inputs hold.
            if (input1.IsLinked && input2.IsLinked)
            {
                // IN1 5 against IN2 5 gives true, and 4.9 against 5 gives false; a NaN on either
                // side makes the comparison false.
                if (input1.Value >= input2.Value)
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
