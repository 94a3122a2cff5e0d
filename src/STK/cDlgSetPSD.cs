/*
 * Reuses the two-choice dialog to switch power spectral density off or on.
 */
using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Power Spectral Density
    /// </summary>
    public class cDlgSetPSD : cDlgSetPreamp
    {
        /// <summary>
        /// flag_PSD is taken as the item index, so 0 selects Off and 1 selects On.
        /// </summary>
        public cDlgSetPSD(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.flag_PSD, "PSD", new string[] { "Off", "On" }, ":CALCulate:PSD", "OFF", "ON")
        {
        }
    }
}
