/*
 * Selects between two numeric inputs using a bit. Each Update copies PT2 to OUT while IN is true
 * and PT1 while IN is false, so OUT follows whichever preset is chosen in every cycle.
 */
namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("EXTRA")]
    [Name("ASSIGN")]
    [Documentation("Assign.html")]
    public class Assign : CustomNode
    {
        SocketBitInput input1;          //Inputs
        SocketDoubleInput pt1;
        SocketDoubleInput pt2;

        SocketDoubleOutput output1;     //Outputs

        public override void Initialize()
        {
            NodeColor = System.Windows.Media.Color.FromRgb(140, 152, 152);
            input1 = CreateSocketBitInput("IN");
            pt1 = CreateSocketDoubleInput("PT1");
            pt2 = CreateSocketDoubleInput("PT2");

            output1 = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            output1.Value = input1.Value ? pt2.Value : pt1.Value;
        }

        public override void Destroy()
        {
        }

        public override void Reset()
        {
            // OUT stays at 0 after Reset until the next Update selects a preset again.
            output1.Value = 0;
        }
    }
}
