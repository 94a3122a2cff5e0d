/*
 * Reuses the cDlgSetPreamp form for sweep type: flag_Swp, labels Single and Continuous, matched in
 * order to the words OFF and ON.
 */
using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Sweep Type
    /// </summary>
    public class cDlgSetSweepType : cDlgSetPreamp
    {
        public cDlgSetSweepType(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.flag_Swp, "Sweep Type", new string[] { "Single", "Continuous" }, ":INITiate:CONTinuous", "OFF", "ON")
        {
        }
    }
}
