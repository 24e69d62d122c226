/*
 * On-delay timer. A rising edge on IN starts counting ET in steps of cycleTime scaled by
 * ExternalTimeScale. Q turns true once ET passes PT, and ET is then held at PT. A falling edge is
 * checked only while counting and stops the count. Every Update that is not counting zeroes both
 * ET and Q.
 */
namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("TIMERS")]
    [Name("TON")]
    [Documentation("TON.html")]
    public class TimerOnBlock : CustomNode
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
            if (RTrigDetection(input1.Value))
            {
                timerIsCounting = true;
            }

            if (timerIsCounting)
            {
                et.Value += cycleTime * ExternalTimeScale;
                // The test is strictly greater. With PT 1000 and a scaled step of 100, ET reaches
                // 1000 on the tenth cycle with Q still false. On the eleventh cycle ET reaches
                // 1100, Q turns true and ET is set back to 1000, and it returns there on each
                // cycle while IN stays true.
                if (et.Value > pt.Value)
                {
                    q.Value = true;
                    et.Value = pt.Value;
                }
                else
                {
                    q.Value = false;
                }
                
                // previousInputF is updated only here, while counting. On the cycle of the rising
                // edge it stores true, which lets the later drop of IN register as a falling edge.
                if (FTrigDetection(input1.Value))
                {
                    timerIsCounting = false;
                }
            }
            else
            {
                et.Value = 0;
                q.Value = false;
            }
        }

        public override void Destroy()
        {
        }

        public override void Reset()
        {
            q.Value = false;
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
