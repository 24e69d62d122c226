/*
 * Runs a PID controller on CV. The error SP − PV drives a proportional term and an integral summed
 * over the cycle time, while the derivative is taken on PV. Their sum, clamped to the CV limits,
 * is written to CV. Gains and limits come from their sockets when linked and from the constants
 * otherwise. Reset seeds the stored PV and the integral so that control continues from the present
 * CV.
 */
using System.Windows;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("EXTRA")]
    [Name("PID")]
    [Documentation("PID.html")]
    public class PID : CustomNode
    {
        #region Input/Output Sockets

        //Inputs
        SocketDoubleInput inSocket;
        SocketDoubleInput spSocket;

        //Outputs
        SocketDoubleOutput outSocket;

        #endregion

        //Properties Default Values
        SocketDoubleInput kpSocket;
        SocketDoubleInput kiSocket;
        SocketDoubleInput kdSocket;
        const double defaultKp = 1.0;
        const double defaultKi = 0.0;
        const double defaultKd = 0.0;
        SocketDoubleInput outMinSocket;
        SocketDoubleInput outMaxSocket;
        /// <summary>
        /// Unlinked limits span the whole double range, so clamping then has no effect.
        /// </summary>
        const double defaultOutMin = -double.MaxValue;
        const double defaultOutMax = double.MaxValue;

        //Internal Socket States
        double iTerm;
        double prevIn;

        public override void Initialize()
        {
            NodeColor = Color.FromRgb(140, 152, 152);

            // Inputs
            inSocket = CreateSocketDoubleInput("PV");
            spSocket = CreateSocketDoubleInput("SP");

            // Outputs
            outSocket = CreateSocketDoubleOutput("CV");

            // Properties
            kpSocket = CreateSocketDoubleInput(string.Format("KP ({0:F2})", defaultKp));
            kiSocket = CreateSocketDoubleInput(string.Format("KI ({0:F2})", defaultKi));
            kdSocket = CreateSocketDoubleInput(string.Format("KD ({0:F2})", defaultKd));
            outMaxSocket = CreateSocketDoubleInput("CV HIGH");
            outMinSocket = CreateSocketDoubleInput("CV LOW");
        }

        public override void Destroy()
        {
        }

        public override void Reset()
        {
            double minOut = outMinSocket.IsLinked ? outMinSocket.Value : defaultOutMin;
            double maxOut = outMaxSocket.IsLinked ? outMaxSocket.Value : defaultOutMax;
            prevIn = inSocket.Value;
            // Seeding the integral with the clamped current CV starts it from the present output
            // rather than from zero.
            iTerm = Clamp(outSocket.Value, minOut, maxOut);
        }

        public override void Update(long cycleTime)
        {
            double elapsedTime = cycleTime * 0.001;

            double kp = kpSocket.IsLinked ? kpSocket.Value : defaultKp;
            double ki = kiSocket.IsLinked ? kiSocket.Value : defaultKi;
            double kd = kdSocket.IsLinked ? kdSocket.Value : defaultKd;
            double minOut = outMinSocket.IsLinked ? outMinSocket.Value : defaultOutMin;
            double maxOut = outMaxSocket.IsLinked ? outMaxSocket.Value : defaultOutMax;

            // Example: SP 10, PV 8, Kp 2, Ki 1, elapsedTime 0.1 and a zero integral give iTerm 0.2
            // and CV 4.2, or CV 4 if CV HIGH is 4.
            double error = spSocket.Value - inSocket.Value;
            // The sign is reversed so the term opposes a rising PV: prevIn 5, PV 6 and elapsedTime
            // 0.1 give dIn −10. A zero cycle time yields 0 instead of dividing by zero.
            double dIn = elapsedTime == 0 ? 0 : ((prevIn - inSocket.Value) / elapsedTime);
            prevIn = inSocket.Value;

            // Integral term
            iTerm += (error * elapsedTime * ki);
            // Clamping the stored integral to the CV limits keeps it from growing past what the
            // output can reach.
            iTerm = Clamp(iTerm, minOut, maxOut);     // <- This limits the output
            // With Ki at 0 the integral is discarded, including any value that Reset seeded.
            if (ki == 0)
            {
                iTerm = 0;
            }

            // Setting output
            outSocket.Value = Clamp(kp * error + iTerm + kd * dIn, minOut, maxOut);
        }

        private double Clamp(double value, double min, double max)
        {
            if (value > max)
                return max;
            else if (value < min)
                return min;
            else
                return value;
        }
    }
}
