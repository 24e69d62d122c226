/*
 * Shifts a numeric input right arithmetically within an 8-, 16-, 32- or 64-bit word chosen by
 * SIZE; non-negative results are masked to the word and negative ones keep their sign. Failures
 * zero the output and log once through ErrorState.
 */
using System.Windows.Media;
using JalriTro.Plugins;
using System;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("SHR")]
    [Documentation("SHR.html")]
    public class Shr : CustomNode
    {
        private bool logEnabled = true;
        private SocketByteInput baseId;
        private SocketDoubleInput input;
        private SocketDoubleInput shiftsRight;

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input = CreateSocketDoubleInput("IN");
            shiftsRight = CreateSocketDoubleInput("SHIFTS");
            baseId = CreateSocketByteInput("SIZE (32)");
            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            int shifts = 0;
            var size = baseId.Value;
            switch (size)
            {
                case 8 : 
                case 16 : 
                case 32 : 
                case 64 : break;
                default:
                    {
                        size = 32;
                        break;
                    }
            }
            if (shiftsRight.Value < 0)
            {
                ErrorState();
                return;
            }
            try
            {
                shifts = System.Convert.ToInt32(shiftsRight.Value);
                // The count is rounded to the nearest integer, and counts of the word size or more
                // give 0.
                if (shifts >= size)
                {
                    output.Value = 0;
                    logEnabled = true;
                    return;
                }
                // The mask has all ones in the low size bits: 0xFF for 8, 0xFFFFFFFF for 32 and
                // every bit for 64.
                var mask = (long) (ulong.MaxValue >> (64 - size));
                // The cast truncates the input toward zero, so 7.9 becomes 7, and >> on a long
                // copies the sign bit in from the top.
                long aux = ((long) input.Value) >> shifts;
                // Negative results get every bit above the word set, so at size 8, -16 shifted by
                // 2 stays -4; positive values wider than the word are cut, so 1000 at size 8 with
                // 0 shifts gives 232.
                output.Value = aux >= 0 ? (aux & mask) : (aux | ~mask);
                logEnabled = true;
            }
            catch(Exception ex)
            {
                ErrorState();
            }
        }

        private void ErrorState()
        {
            output.Value = 0.0;
            if (logEnabled)
            {
                Log("The input value can't be shifted to the right.");
                logEnabled = false;
            }
        }

    public override void Destroy()
        {
        }

        public override void Reset()
        {
            output.Value = 0.0;
        }
    }
}
