/*
 * Relational block that sets OUT true when IN1 and IN2 hold the same number and false otherwise;
 * Reset clears OUT.
 */
using JalriTro.Plugins;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("RELATIONAL & EQUALITY")]
    [Name("=")]
    [Documentation("EQ.html")]
    public class Equal : CustomNode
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
                // The comparison is exact double equality. 0.1 + 0.2 arriving on IN1 against 0.3
                // on IN2 compares false, and NaN equals nothing, itself included.
                if (input1.Value == input2.Value)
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
