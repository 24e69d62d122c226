/*
 * Rotates the bits of a numeric input right within an 8-, 16-, 32- or 64-bit word chosen by the
 * SIZE input and outputs the result as a signed number of that width. Failures zero the output
 * through ErrorState, which logs once until a later rotation succeeds.
 */
using System.Windows.Media;
using JalriTro.Plugins;
using System;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("ROR")]
    [Documentation("ROR.html")]
    public class Ror : CustomNode
    {
        /// <summary>
        /// Allows the next failure to log; ErrorState clears it and each successful rotation sets
        /// it again, so a run of failures logs only once.
        /// </summary>
        private bool logEnabled = true;
        private SocketByteInput baseId;
        private SocketDoubleInput input;
        private SocketDoubleInput rotationsRight;

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input = CreateSocketDoubleInput("IN");
            rotationsRight = CreateSocketDoubleInput("ROT");
            baseId = CreateSocketByteInput("SIZE (32)");
            output = CreateSocketDoubleOutput("OUT");
        }

        public override void Update(long cycleTime)
        {
            long inputValue;
            int rotations = 0;
            var size = baseId.Value;
            // Any other SIZE, such as 0 or 12, falls back to a 32-bit rotation.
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
            try
            {
                
                // A negative ROT is rejected; otherwise it is rounded to an integer and reduced
                // modulo the word size, so 17 rotations of a 16-bit value act as 1.
                if (rotationsRight.Value >= 0)
                {
                    if (size == 8)
                    {
                        rotations = System.Convert.ToInt32(rotationsRight.Value) % 8;
                        // 8-bit inputs from -128 to 255 are accepted; negative ones go through
                        // sbyte so that their two's-complement byte is what gets rotated.
                        if (input.Value < 0)
                        {
                            inputValue = System.Convert.ToSByte(input.Value);
                        }
                        else
                        {
                            inputValue = System.Convert.ToByte(input.Value);
                        }
                        // Masking to 0xFF before the right shift keeps sign bits out: 3 (0000
                        // 0011) rotated by 1 gives 1 | 384 = 385, and the sbyte cast keeps the low
                        // byte 1000 0001, which is -127.
                        output.Value = (sbyte) (((inputValue & 0xFF) >> rotations) | (inputValue << (8 - rotations)));
                        logEnabled = true;
                    }
                    else
                    {
                        if (size == 16)
                        {
                            rotations = System.Convert.ToInt32(rotationsRight.Value) % 16;
                            inputValue = System.Convert.ToInt16(input.Value);
                            output.Value = (short) (((inputValue & 0xFFFF) >> rotations) | (inputValue << (16 - rotations)));
                            logEnabled = true;
                        }
                        else if (size == 32)
                        {
                            rotations = System.Convert.ToInt32(rotationsRight.Value) % 32;
                            inputValue = System.Convert.ToInt32(input.Value);
                            // With 0 rotations the left shift by 32 moves the copy out of the low
                            // 32 bits, and the int cast keeps only those bits, so the input comes
                            // back unchanged.
                            output.Value = (int) (((inputValue & 0xFFFFFFFF) >> rotations) | (inputValue << (32 - rotations)));
                            logEnabled = true;
                        }
                        else if (size == 64)
                        {
                            rotations = System.Convert.ToInt32(rotationsRight.Value) % 64;
                            inputValue = System.Convert.ToInt64(input.Value);
                            // The cast binds only to the ulong shift, which brings zeros in from
                            // the top; with 0 rotations the count 64 is masked to 0, so the input
                            // is ORed with itself.
                            output.Value = (long) ((ulong) inputValue >> rotations) | (inputValue << (64 - rotations));
                            logEnabled = true;
                        }
                        else
                            ErrorState();
                    }
                }
                else
                    ErrorState();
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
                Log("The input value can't be rotated to the right.");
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
