/*
 * Up/down counter block that combines counting edges with RESET and LOAD overrides. Each Update
 * applies a CU rising edge, then a CD rising edge, then RESET, then LOAD, so a later step
 * overrides an earlier one. It then derives QU and QD from the resulting CV and PV. Separate
 * stored levels track CU and CD, so each input is counted once per rising edge. Reset zeroes CV
 * and clears both outputs.
 */
using JalriTro.Plugins;
using System;
using System.Linq;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("COUNTERS")]
    [Name("CTUD")]
    [Documentation("CTUD.html")]
    public class Ctud : CustomNode
    {
        private SocketBitInput cu;      //count up input
        private SocketBitInput cd;      //count down input
        private SocketBitInput reset;   //reset counter
        private SocketBitInput load;    //input which loads the preset_value in the current_value
        private SocketDoubleInput pv;   //preset value

        private SocketBitOutput qu;    //output which becomes true when (current_value >= preset_value)
        private SocketBitOutput qd;    //output which becomes true when (current_value <= 0)

        private SocketDoubleOutput cv;  //current value

        /// <summary>
        /// Previous CU and CD levels, kept for the edge checks. Both start false, so an input that
        /// is already high on the first Update counts as an edge.
        /// </summary>
        private bool previousCU = false;
        private bool previousCD = false;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            this.cu = CreateSocketBitInput("CU");
            this.cd = CreateSocketBitInput("CD");
            this.reset = CreateSocketBitInput("RESET");
            this.load = CreateSocketBitInput("LOAD");
            this.pv = CreateSocketDoubleInput("PV");
            this.qu = CreateSocketBitOutput("QU");
            this.qd = CreateSocketBitOutput("QD");
            this.cv = CreateSocketDoubleOutput("CV");
        }

        public override void Update(long cycleTime)
        {
            // Both edge checks run on every cycle, even when only one fires, which keeps both
            // stored levels current. With PV 5 and CV 5, a CU edge and a CD edge in the same cycle
            // give min(5, 6) = 5 and then 4.
            if (TrigDetectionCU(cu.Value))
            {
                cv.Value += 1;
                cv.Value = Math.Min(pv.Value, cv.Value);
            }

            if (TrigDetectionCD(cd.Value))
            {
                cv.Value -= 1;
                cv.Value = Math.Max(0, cv.Value);
            }

            if (reset.Value == true)
            {
                cv.Value = 0.0;
            }

            // LOAD comes after RESET, so when both are high CV ends at PV.
            if (load.Value == true)
            {
                cv.Value = pv.Value;
            }

            // QU means CV has reached PV and QD means CV is at or below zero; both stay false
            // while PV is zero or negative.
            if ((cv.Value >= pv.Value) && (pv.Value > 0))
            {
                qu.Value = true;
            }
            else
            {
                qu.Value = false;
            }

            if (cv.Value <= 0 && pv.Value > 0)
            {
                qd.Value = true;
            }
            else
            {
                qd.Value = false;
            }
        }

        public override void Destroy()
        {
        }

        public override void Reset()
        {
            qu.Value = false;
            qd.Value = false;
            cv.Value = 0;
        }

        private bool TrigDetectionCU(bool cu)
        {
            bool result = (!previousCU && cu);

            previousCU = cu;

            return result;
        }

        private bool TrigDetectionCD(bool cd)
        {
            bool result = (!previousCD && cd);

            previousCD = cd;

            return result;
        }

    }
}
