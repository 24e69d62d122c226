/*
 * Down counter block. Each Update first lets LOAD copy PV into CV and clear Q, then subtracts one
 * on a rising edge of CD without going below zero, then sets Q from CV and PV. The edge detector
 * keeps the CD level between calls, so it has to see CD on every Update to stay current. Reset
 * clears Q and sets CV to 99999999.
 */
using System;
using System.Linq;
using JalriTro.Plugins;
using System.Windows.Media;

namespace JalriTro.Plugins.FunctionBlocks
{
    [Category("COUNTERS")]
    [Name("CTD")]
    [Documentation("CTD.html")]
    public class Ctd : CustomNode
    {
        private SocketBitInput cd;      //count down input
        private SocketBitInput load;    //input which loads the preset_value in the current_value
        private SocketDoubleInput pv;   //preset value
        private SocketBitOutput q;      //output which becomes true when current value reach zero
        private SocketDoubleOutput cv;  //current value

        /// <summary>
        /// CD level seen on the previous Update. It starts false, so a CD input that is already
        /// high on the first cycle counts as an edge.
        /// </summary>
        private bool previousCD = false;

        public override void Initialize()
        {
            this.NodeColor = Color.FromRgb(140, 152, 152);
            this.cd = CreateSocketBitInput("CD");
            this.load = CreateSocketBitInput("LOAD");
            this.pv = CreateSocketDoubleInput("PV");
            this.q = CreateSocketBitOutput("Q");
            this.cv = CreateSocketDoubleOutput("CV");
        }

        public override void Update(long cycleTime)
        {
            if (load.Value == true)
            {
                cv.Value = pv.Value;
                q.Value = false;
            }


            // LOAD does not block counting in the same cycle: with PV 3, LOAD and a CD edge
            // together leave CV at 2. Holding CD high counts only once.
            if (TrigDetection(cd.Value))
            {
                cv.Value -= 1;
                cv.Value = Math.Max(0, cv.Value);
            }

            // With PV 3, three edges after a load take CV 3, 2, 1, 0, and Q turns true. The PV > 0
            // test keeps Q false when PV is zero or negative, even at CV 0.
            if (cv.Value <= 0 && pv.Value > 0)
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
            cv.Value = 99999999;
        }

        private bool TrigDetection(bool cd)
        {
            bool result = (!previousCD && cd);

            previousCD = cd;

            return result;
        }
    }
}
