/*
 * Keeps a latched bit in which SET1 wins: SET1 turns the output on, RESET turns it off, and the
 * output is read back on each update to hold its state.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("SR")]
    [Documentation("SR.html")]
    public class Sr : CustomNode
    {
        private SocketBitInput set1;
        private SocketBitInput reset;

        private SocketBitOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            set1 = CreateSocketBitInput("SET1");
            reset = CreateSocketBitInput("RESET");
            
            output = CreateSocketBitOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // With both inputs true the output is true, the reverse of the RS block; with both
            // false it keeps the last cycle's value.
            output.Value = (!reset.Value && output.Value) || set1.Value;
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
