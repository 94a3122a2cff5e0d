using System;
using System.Drawing;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// One text label of the printed analyser screen. TextRect is the label's position and the
    /// measured size of its text, so moving the label or changing its text updates it at once.
    /// </summary>
    public class cPrintMonitorLable
    {
        /// <summary>
        /// Text is measured on a 96-dpi bitmap, as the page layout does.
        /// </summary>
        private static Graphics _MeasureGraphic = Graphics.FromImage(new Bitmap(1, 1));

        private Font _Font = new Font("Tahoma", 7f);
        private string _Text = "";
        private bool _Visible = true;
        private bool _Specialflag = false;
        private Color _TextColor;
        private Rectangle _TextRect = new Rectangle(0, 0, 0, 0);

        public cPrintMonitorLable(string tText, bool tVisible, Color tTextColor)
        {
            _Visible = tVisible;
            _TextColor = tTextColor;
            Text = tText;
        }

        public int X
        {
            set { _TextRect.X = value; }
        }

        public int Y
        {
            get { return _TextRect.Y; }
            set { _TextRect.Y = value; }
        }

        public Rectangle TextRect
        {
            get { return _TextRect; }
        }

        /// <summary>
        /// The height is one text line even for an empty text, so empty labels still anchor the
        /// labels placed below them.
        /// </summary>
        public string Text
        {
            set
            {
                _Text = value;
                lock (_MeasureGraphic)
                {
                    _TextRect.Width = (int)Math.Ceiling(_MeasureGraphic.MeasureString(_Text, _Font).Width);
                    _TextRect.Height = (int)Math.Ceiling(_Font.GetHeight(_MeasureGraphic));
                }
            }
        }

        public bool Visible
        {
            set { _Visible = value; }
        }

        /// <summary>
        /// True when the feature the label names is off or inactive; the label is then drawn grey.
        /// </summary>
        public bool Specialflag
        {
            set { _Specialflag = value; }
        }

        /// <summary>
        /// Draws the label if visible; false if drawing failed.
        /// </summary>
        public bool Print(Graphics tCanvas)
        {
            if (!_Visible)
                return true;
            try
            {
                SolidBrush tBrush = new SolidBrush(_Specialflag ? Color.DarkGray : _TextColor);
                tCanvas.DrawString(_Text, _Font, tBrush, _TextRect.X, _TextRect.Y);
                tBrush.Dispose();
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
