/*
 * Turns a rising edge on CLK into a pulse on Q that lasts one cycle. Update sets a flag when CLK
 * goes from false to true and Q follows that flag. AfterUpdate clears the flag so Q drops on the
 * next cycle.
 */
namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("RTRIG")]
    [Documentation("RTRIG.html")]
    public class RTrig : CustomNode
    {
        SocketBitInput clk;
        SocketBitOutput q;

        /// <summary>
        /// This starts false, so a CLK that is already true on the first Update counts as a rising
        /// edge and pulses Q.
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
            if (clk.Value == true && previousClockState == false)
                preserveValueCycle = true;
            previousClockState = clk.Value;
            q.Value = (!previousClockState && clk.Value) || preserveValueCycle;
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
