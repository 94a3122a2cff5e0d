/*
 * Reuses the cDlgSetCenterFreq form with the start frequency, its title and the start command.
 */
using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Start Frequency
    /// </summary>
    public class cDlgSetStartFreq : cDlgSetCenterFreq
    {
        public cDlgSetStartFreq(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.StartFreq, "Start Freq", ":FREQuency:STARt")
        {
        }
    }
}
