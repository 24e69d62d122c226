/*
 * Shifts a numeric input's bits left within an 8-, 16-, 32- or 64-bit word chosen by SIZE, filling
 * with zeros. The 8-, 16- and 32-bit results are output as unsigned values of that width, and the
 * 64-bit result as a signed long. Failures zero the output and log once through ErrorState.
 */
using System.Windows.Media;
using JalriTro.Plugins;
using System;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("SHL")]
    [Documentation("SHL.html")]
    public class Shl : CustomNode
    {
        /// <summary>
        /// Allows the next failure to log; ErrorState clears it and every success, including the
        /// zero result of an oversize shift, sets it again.
        /// </summary>
        private bool logEnabled = true;
        private SocketByteInput baseId;
        private SocketDoubleInput input;
        private SocketDoubleInput shiftsLeft;

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input = CreateSocketDoubleInput("IN");
            shiftsLeft = CreateSocketDoubleInput("SHIFTS");
            baseId = CreateSocketByteInput("SIZE (32)");
            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            long inputValue, aux;
            int shifts = 0;
            var size = baseId.Value;
            // Any other SIZE falls back to 32 bits.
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
            // Negative counts are rejected before the try, so they never reach the conversion.
            if (shiftsLeft.Value < 0)
            {
                ErrorState();
                return;
            }
            try
            {
                shifts = System.Convert.ToInt32(shiftsLeft.Value);
                // The count is rounded to the nearest integer; a shift by the word size or more
                // yields 0, for example 8 shifts of an 8-bit value.
                if (shifts >= size)
                {
                    output.Value =  0 ;
                    logEnabled = true;
                    return;
                }
                switch(size)
                {
                    case 8 :
                        // Bytes above 127 pass through sbyte, so -56 and 200 give the same bit
                        // pattern, and the final mask makes the result unsigned: 200 shifted by 1
                        // gives 400 & 0xFF = 144.
                        inputValue = input.Value < 0 ? (long) System.Convert.ToSByte(input.Value) : System.Convert.ToByte(input.Value);
                        aux = ((sbyte) inputValue) << shifts;
                        output.Value = aux & 0xFF;
                        logEnabled = true;
                        break;
                    case 16 :
                        inputValue = System.Convert.ToInt16(input.Value);
                        aux = ((short) inputValue) << shifts;
                        output.Value = aux & 0xFFFF;
                        logEnabled = true;
                        break;
                    case 32 :
                        inputValue = System.Convert.ToInt32(input.Value);
                        // The shift is done on int and sign-extended into aux, so the 0xFFFFFFFF
                        // mask is needed: 1 shifted by 31 gives int.MinValue, which the mask turns
                        // into 2147483648.
                        aux = ((int) inputValue) << shifts;
                        output.Value = aux & 0xFFFFFFFF;
                        logEnabled = true;
                        break;
                    case 64 :
                        inputValue = System.Convert.ToInt64(input.Value);
                        output.Value = inputValue << shifts;
                        logEnabled = true;
                        break;
                    default :
                        ErrorState();
                        break;
                }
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
                Log("The input value can't be shifted to the left.");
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
