/*
 * Up counter block. Each Update first lets RESET zero CV and clear Q, then adds one on a rising
 * edge of CU, capped at PV, then sets Q from CV and PV. The edge detector must see CU on every
 * call to keep its stored level current. Reset zeroes CV and clears Q.
 */
using JalriTro.Plugins;
using System;
using System.Linq;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("COUNTERS")]
    [Name("CTU")]
    [Documentation("CTU.html")]
    public class Ctu : CustomNode
    {
        private SocketBitInput cu;      //count up input
        private SocketBitInput reset;   //reset counter
        private SocketDoubleInput pv;   //preset value

        private SocketBitOutput q;    //output which becomes true when (current_value >= preset_value)
        
        private SocketDoubleOutput cv;  //current value

        /// <summary>
        /// CU level from the previous Update, which turns an input held high into a single count.
        /// It starts false, so a CU that is high on the first cycle counts.
        /// </summary>
        private bool previousCU = false;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            this.cu = CreateSocketBitInput("CU");
            this.reset = CreateSocketBitInput("RESET");
            this.pv = CreateSocketDoubleInput("PV");
            this.q = CreateSocketBitOutput("Q");
            this.cv = CreateSocketDoubleOutput("CV");
        }

        public override void Update(long cycleTime)
        {
            if (reset.Value == true)
            {
                cv.Value = 0.0;
                q.Value = false;
            }

            // RESET does not block counting in the same cycle, so a reset together with a CU edge
            // leaves CV at 1 when PV is 1 or more.
            if (TrigDetection(cu.Value))
            {
                cv.Value += 1;
                // This caps CV at PV: with PV 2, edges take CV 0, 1, 2, and later edges leave it
                // at 2.
                cv.Value = Math.Min(pv.Value, cv.Value);
            }


            // Q stays false while PV is zero or negative, whatever CV holds.
            if ((cv.Value >= pv.Value) && (pv.Value > 0))
            {
                q.Value = true;
            }
            else
            {
                q.Value = false;
            }
            
        }


        public override void Destroy()
        {
        }

        public override void Reset()
        {
            q.Value = false;
            cv.Value = 0;
        }

        private bool TrigDetection(bool cu)
        {
            bool result = (!previousCU && cu);

            previousCU = cu;

            return result;
        }

    }
}
