/*
 * Reuses the two-choice dialog to pick Trigger or Reference for the external input.
 */
using System;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set External Input
    /// </summary>
    public class cDlgSetExtInput : cDlgSetPreamp
    {
        /// <summary>
        /// flag_ExtIn is taken as the item index, so 0 selects Trigger and 1 selects Reference.
        /// </summary>
        public cDlgSetExtInput(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : base(tSCPIQueue, tSpePara.flag_ExtIn, "Ext Input", new string[] { "Trigger", "Reference" }, ":INPut:EXTernal", "TRIGger", "REFerence")
        {
        }
    }
}
