/*
 * Reuses the reference level form with the reference offset value, a fixed "dB" label, the Ref
 * Offset title and the offset command.
 */
using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Reference Offset
    /// </summary>
    public class cDlgSetRefOffset : cDlgSetRefLevel
    {
        public cDlgSetRefOffset(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.RefOffset, "dB", "Ref Offset", ":DISPlay:WINDow:TRACe:Y:SCALe:RLEVel:OFFSet")
        {
        }
    }
}
