using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Video Bandwidth, or Auto
    /// </summary>
    public class cDlgSetVBWValue : cDlgSetRBWValue
    {
        public cDlgSetVBWValue(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.VBW, tSpePara.flag_VBW, "VBW", ":BANDwidth:VIDeo")
        {
        }
    }
}
