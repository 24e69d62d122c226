/*
 * Turns a falling edge on CLK into a pulse on Q that lasts one cycle. Update compares CLK with the
 * value kept from the previous cycle and sets a flag on a change from true to false. Q follows
 * that flag, and AfterUpdate clears it so Q drops on the next cycle.
 */
namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("FTRIG")]
    [Documentation("FTRIG.html")]
    public class FTrig : CustomNode
    {
        SocketBitInput clk;
        SocketBitOutput q;

        /// <summary>
        /// This starts false, so a CLK that is already false on the first Update gives no pulse.
        /// </summary>
        bool previousClockState;
        bool preserveValueCycle;

        public override void Initialize()
        {
            NodeColor = System.Windows.Media.Color.FromRgb(140, 152, 152);

            clk = CreateSocketBitInput("CLK");
            q = CreateSocketBitOutput("Q");
        }

        public override void Update(long cycleTime)
        {
            if (clk.Value == false && previousClockState == true)
                preserveValueCycle = true;
            previousClockState = clk.Value;
            q.Value = (previousClockState && !clk.Value) || preserveValueCycle;
        }
        public override void AfterUpdate(long cycleTime)
        {
            preserveValueCycle = false;
        }

        public override void Destroy()
        {
        }

        public override void Reset()
        {
            q.Value = false;
        }
    }
}
