/*
 * Inverts a single bit input into the output on each update cycle; Reset sets the output to false.
 */
using System.Windows.Media;
using JalriTro.Plugins;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("NOT")]
    [Documentation("NOT.html")]
    public class Not : CustomNode
    {
        private SocketBitInput input;
        private SocketBitOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input = CreateSocketBitInput("IN");

            output = CreateSocketBitOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            // The output follows the inverted input, so the false set by Reset lasts only until
            // the next Update, which returns true for a false input.
            output.Value = !input.Value;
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
