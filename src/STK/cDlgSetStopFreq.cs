/*
 * Reuses the cDlgSetCenterFreq form, filled from EndFreq, titled Stop Freq and sending the stop
 * command.
 */
using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Stop Frequency
    /// </summary>
    public class cDlgSetStopFreq : cDlgSetCenterFreq
    {
        public cDlgSetStopFreq(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.EndFreq, "Stop Freq", ":FREQuency:STOP")
        {
        }
    }
}
