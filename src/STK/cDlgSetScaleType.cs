/*
 * Reuses the cDlgSetPreamp form for the scale type: flag_ScaleType, the labels Log and Lin, and
 * the spacing command with its words in the same order.
 */
using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Scale Type
    /// </summary>
    public class cDlgSetScaleType : cDlgSetPreamp
    {
        public cDlgSetScaleType(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.flag_ScaleType, "Scale Type", new string[] { "Log", "Lin" }, ":DISPlay:WINDow:TRACe:Y:SCALe:SPACing", "LOGarithmic", "LINear")
        {
        }
    }
}
