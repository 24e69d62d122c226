/*
 * Keeps a latched bit in which RESET1 wins: SET turns the output on, RESET1 turns it off, and the
 * output is read back on each update to hold its state.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("RS")]
    [Documentation("RS.html")]
    public class Rs : CustomNode
    {
        private SocketBitInput set;
        private SocketBitInput reset1;

        private SocketBitOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            set = CreateSocketBitInput("SET");
            reset1 = CreateSocketBitInput("RESET1");
            
            output = CreateSocketBitOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // With both inputs true the output is false; with both false it keeps the last cycle's
            // value, which Reset clears to false.
            output.Value = (set.Value || output.Value) && !reset1.Value;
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
