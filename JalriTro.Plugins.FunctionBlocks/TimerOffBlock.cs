/*
 * Off-delay timer. A rising edge on IN sets Q and zeroes ET, and a falling edge starts ET
 * counting. Once ET passes PT, Q drops and ET holds at PT. Each edge helper keeps its own
 * previous-input field, and Update calls both of them once per cycle.
 */
namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("TIMERS")]
    [Name("TOF")]
    [Documentation("TOF.html")]
    public class TimerOffBlock : CustomNode
    {
        #region Sockets
        SocketBitInput input1;              //Inputs
        SocketDoubleInput pt;

        SocketBitOutput q;                  //Outputs
        SocketDoubleOutput et;
        #endregion

        #region Timer Variables
        bool previousInputR = false;
        bool previousInputF = false;
        bool timerIsCounting = false;
        #endregion

        public override void Initialize()
        {
            #region set node properties
            NodeColor = System.Windows.Media.Color.FromRgb(140, 152, 152);
            #endregion

            #region Create Sockets

            input1 = CreateSocketBitInput("IN");
            pt = CreateSocketDoubleInput("PT");

            q = CreateSocketBitOutput("Q");
            et = CreateSocketDoubleOutput("ET");
            #endregion
        }

        public override void Update(long cycleTime)
        {
            if(FTrigDetection(input1.Value))
            {
                timerIsCounting = true;
            }

            if(RTrigDetection(input1.Value))
            {
                q.Value = true;
                et.Value = 0;
                timerIsCounting = false;
            }

            if(timerIsCounting)
            {
                // With PT 500, a scaled step of 100 and ET at 0, ET reads 100 on the cycle of the
                // falling edge and passes PT on the sixth cycle. On that cycle Q goes false and ET
                // is set to 500.
                et.Value += cycleTime * ExternalTimeScale;
                if (et.Value > pt.Value)
                {
                    q.Value = false;
                    et.Value = pt.Value;
                    timerIsCounting = false;
                }
            }            
        }

        public override void Destroy()
        {
        }

        public override void Reset()
        {
            // Q mirrors the present input, so a block reset while IN is true reads as on.
            q.Value = input1.Value;
            et.Value = 0;
        }

        private bool FTrigDetection(bool input)
        {
            bool output = previousInputF & !input;
            previousInputF = input;
            return output;
        }

        private bool RTrigDetection(bool input)
        {
            bool output = !previousInputR & input;
            previousInputR = input;
            return output;
        }
    }
}
