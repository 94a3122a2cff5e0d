/*
 * Reuses the cDlgSetPreamp form for sweep mode: flag_FastSwp, the labels Normal and Fast, and the
 * words NORMal and FAST in the same order.
 */
using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Sweep Mode
    /// </summary>
    public class cDlgSetSweepMode : cDlgSetPreamp
    {
        public cDlgSetSweepMode(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.flag_FastSwp, "Sweep Mode", new string[] { "Normal", "Fast" }, ":SWEep:MODE", "NORMal", "FAST")
        {
        }
    }
}
