/*
 * Reuses the cDlgSetCenterFreq form with the span value, its title and the span command.
 */
using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Span
    /// </summary>
    public class cDlgSetSpan : cDlgSetCenterFreq
    {
        public cDlgSetSpan(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.Span, "Span", ":FREQuency:SPAN")
        {
        }
    }
}
