/*
 * Rotates the bits of a numeric input left within an 8-, 16-, 32- or 64-bit word chosen by the
 * SIZE input and outputs the result as a signed number of that width. Failures zero the output
 * through ErrorState, which logs once until a later rotation succeeds.
 */
using System.Windows.Media;
using JalriTro.Plugins;
using System;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("LOGICAL")]
    [Name("ROL")]
    [Documentation("ROL.html")]
    public class Rol : CustomNode
    {
        /// <summary>
        /// Allows the next failure to log; ErrorState clears it and each successful rotation sets
        /// it again, so a run of failures logs only once.
        /// </summary>
        private bool logEnabled = true;
        private SocketByteInput baseId;
        private SocketDoubleInput input;
        private SocketDoubleInput rotationsLeft;

        private SocketDoubleOutput output;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            input = CreateSocketDoubleInput("IN");
            rotationsLeft = CreateSocketDoubleInput("ROT");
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
                // modulo the word size, so 9 rotations of an 8-bit value act as 1.
                if (rotationsLeft.Value >= 0)
                {
                    if (size == 8)
                    {
                        rotations = System.Convert.ToInt32(rotationsLeft.Value) % 8;
                        // Inputs from -128 to 255 are accepted for 8 bits; anything outside that
                        // range makes the conversion throw, and the catch enters the error state.
                        if (input.Value < 0)
                        {
                            inputValue = System.Convert.ToSByte(input.Value);
                        }
                        else
                        {
                            inputValue = System.Convert.ToByte(input.Value);
                        }
                        // The masked right part carries the top bits round to the bottom: 129
                        // (1000 0001) rotated by 1 gives 258 | 1 = 259, and the sbyte cast keeps
                        // the low byte, 3.
                        output.Value = (sbyte) ((inputValue << rotations) | ((inputValue & 0xFF) >> (8 - rotations)));
                        logEnabled = true;
                    }
                    else
                    {
                        if (size == 16)
                        {
                            rotations = System.Convert.ToInt32(rotationsLeft.Value) % 16;
                            inputValue = System.Convert.ToInt16(input.Value);
                            output.Value = (short) ((inputValue << rotations) | ((inputValue & 0xFFFF) >> (16 - rotations)));
                            logEnabled = true;
                        }
                        else if (size == 32)
                        {
                            rotations = System.Convert.ToInt32(rotationsLeft.Value) % 32;
                            inputValue = System.Convert.ToInt32(input.Value);
                            output.Value = (int) ((inputValue << rotations) | ((inputValue & 0xFFFFFFFF) >> (32 - rotations)));
                            logEnabled = true;
                        }
                        else if (size == 64)
                        {
                            rotations = System.Convert.ToInt32(rotationsLeft.Value) % 64;
                            inputValue = System.Convert.ToInt64(input.Value);
                            // Shifting as ulong brings zeros in from the top, not sign bits; with
                            // 0 rotations the count 64 is masked to 0, so the input passes through
                            // unchanged.
                            output.Value = (inputValue << rotations) | (long) ((ulong) inputValue >> (64 - rotations));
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
                Log("The input value can't be rotated to the left.");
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
