using System.Drawing;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// A text label of the spectrogram graph. It looks and acts like the monitor label.
    /// </summary>
    public class cSpecMonitorLable : cMonitorLable
    {
        public cSpecMonitorLable(string tText, int tIndex, bool tVisible, bool tSelecteable, Color tTextColor)
            : base(tText, tIndex, tVisible, tSelecteable, tTextColor)
        {
        }

        public cSpecMonitorLable(string tText, int tIndex, bool tVisible, bool tSelecteable, Color tTextColor, int tFontSize)
            : base(tText, tIndex, tVisible, tSelecteable, tTextColor, tFontSize)
        {
        }
    }
}
