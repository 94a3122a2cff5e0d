using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// One text label of a monitor pane or marker strip. TextRect is the label's position and the
    /// measured size of its text, so moving the label or changing its text updates it at once.
    /// </summary>
    public class cMonitorLable
    {
        /// <summary>
        /// Text is set from the communication thread while the UI thread paints, so measuring and
        /// drawing share one lock.
        /// </summary>
        private static Graphics _MeasureGraphic = Graphics.FromImage(new Bitmap(1, 1));

        private Font _Font;
        private string _Text = "";
        private bool _Visible;
        private bool _Selecteable;
        private bool _MouseOver = false;
        private bool _Specialflag = false;
        private Color _TextColor;
        private Rectangle _TextRect = new Rectangle(0, 0, 0, 0);

        public cMonitorLable(string tText, int tIndex, bool tVisible, bool tSelecteable, Color tTextColor)
            : this(tText, tIndex, tVisible, tSelecteable, tTextColor, 8F)
        {
        }

        public cMonitorLable(string tText, int tIndex, bool tVisible, bool tSelecteable, Color tTextColor, float tFontSize)
        {
            _Font = new Font("Tahoma", tFontSize);
            _Visible = tVisible;
            _Selecteable = tSelecteable;
            _TextColor = tTextColor;
            Text = tText;
        }

        public int X
        {
            get { return _TextRect.X; }
            set { _TextRect.X = value; }
        }

        public int Y
        {
            get { return _TextRect.Y; }
            set { _TextRect.Y = value; }
        }

        /// <summary>
        /// The height is one text line even for an empty or hidden label, so it still anchors
        /// the labels placed from it.
        /// </summary>
        public Rectangle TextRect
        {
            get { return _TextRect; }
        }

        public string Text
        {
            get { return _Text; }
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

        public Color TextColor
        {
            set { _TextColor = value; }
        }

        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }

        /// <summary>
        /// True when the feature the label names is off or inactive; the label is then drawn grey.
        /// </summary>
        public bool Specialflag
        {
            get { return _Specialflag; }
            set { _Specialflag = value; }
        }

        public bool Selecteable
        {
            set { _Selecteable = value; }
        }

        /// <summary>
        /// True while the mouse is over the label and it is visible and selectable.
        /// </summary>
        public bool Selected
        {
            get { return _MouseOver && _Visible && _Selecteable; }
        }

        /// <summary>
        /// Draws the label if visible, framed while selected; false if drawing failed.
        /// </summary>
        public bool OnPaint(Graphics tCanvas)
        {
            if (!_Visible)
                return true;
            try
            {
                Color tColor = _Specialflag ? Color.DimGray : _TextColor;
                lock (_MeasureGraphic)
                {
                    SolidBrush tBrush = new SolidBrush(tColor);
                    tCanvas.DrawString(_Text, _Font, tBrush, _TextRect.X, _TextRect.Y);
                    tBrush.Dispose();
                    if (Selected)
                    {
                        Pen tPen = new Pen(tColor);
                        tCanvas.DrawRectangle(tPen, _TextRect.X - 1, _TextRect.Y - 1, _TextRect.Width + 1, _TextRect.Height + 1);
                        tPen.Dispose();
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            _MouseOver = _TextRect.Contains(e.Location);
        }
    }
}
