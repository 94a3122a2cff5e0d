using System;
using System.Drawing;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// One marker symbol of a graph, on screen (cMonitorGraph) and in print (cPrintMonitorGraph):
    /// a triangle pointing at the marker's trace point with the marker number above it, and, in
    /// delta mode, an outlined triangle at the reference point.
    /// </summary>
    public class cMonitorMarker
    {
        private int _Index = 0;
        private Color _MarkerColor;
        private Color _DeltaColor;
        private Point _MarkerPoint = new Point(0, 0);
        private Point _DeltaPoint = new Point(0, 0);
        private bool _MarkerOn = false;
        private bool _DeltaOn = false;
        private bool _MarkerVisible = true;
        private bool _DeltaVisible = true;
        /// <summary>
        /// Follows trace 0's half display; stored only, like cMonitorTrace.HalfDisplay.
        /// </summary>
        private bool _HalfDisplay = false;
        private Font _Font = new Font("Tahoma", 8f);

        public cMonitorMarker(int tIndex, Color tMarkerColor, Color tDeltaColor)
        {
            _Index = tIndex;
            _MarkerColor = tMarkerColor;
            _DeltaColor = tDeltaColor;
        }

        public bool MarkerOn
        {
            set { _MarkerOn = value; }
        }

        public bool DeltaOn
        {
            set { _DeltaOn = value; }
        }

        public bool MarkerVisible
        {
            get { return _MarkerVisible; }
            set { _MarkerVisible = value; }
        }

        public bool DeltaVisible
        {
            set { _DeltaVisible = value; }
        }

        public bool HalfDisplay
        {
            set { _HalfDisplay = value; }
        }

        /// <summary>
        /// Maps the marker and delta positions (x 0..460, y 0..351) into tRect with the same scale
        /// as cMonitorTrace.AdjustPointsList, so the symbol sits on the trace point.
        /// </summary>
        public void AdjustPoint(Rectangle tRect, ref cMarkerData tMarkData)
        {
            _MarkerPoint = MapPoint(tRect, tMarkData._MakerX, tMarkData._MakerY);
            _DeltaPoint = MapPoint(tRect, tMarkData._DeltaX, tMarkData._DeltaY);
        }

        private static Point MapPoint(Rectangle tRect, int tX, int tY)
        {
            float xSc = (float)tRect.Width / 461;
            float ySc = (float)tRect.Height / 351;
            Point tPoint = new Point((int)(xSc * tX) + tRect.X, (int)(ySc * Math.Min(tY, 351)) + tRect.Y);
            // The trace forces its last point to the right edge; a marker on it follows.
            if (tX >= 460)
                tPoint.X = tRect.Right - 1;
            return tPoint;
        }

        /// <summary>
        /// Returns true when there is nothing to draw, false only if drawing failed.
        /// </summary>
        public bool OnPaint(Graphics tCanvas)
        {
            try
            {
                if (_MarkerOn && _MarkerVisible)
                    DrawSymbol(tCanvas, _MarkerPoint, (_Index + 1).ToString(), _MarkerColor, true);
                if (_DeltaOn && _DeltaVisible)
                    DrawSymbol(tCanvas, _DeltaPoint, (_Index + 1).ToString() + "R", _DeltaColor, false);
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void DrawSymbol(Graphics tCanvas, Point tPoint, string tText, Color tColor, bool tFilled)
        {
            Point[] tTriangle = new Point[3]
            {
                new Point(tPoint.X - 5, tPoint.Y - 9),
                new Point(tPoint.X + 5, tPoint.Y - 9),
                tPoint
            };
            SolidBrush tBrush = new SolidBrush(tColor);
            if (tFilled)
            {
                tCanvas.FillPolygon(tBrush, tTriangle);
            }
            else
            {
                Pen tPen = new Pen(tColor);
                tCanvas.DrawPolygon(tPen, tTriangle);
                tPen.Dispose();
            }
            SizeF tSize = tCanvas.MeasureString(tText, _Font);
            tCanvas.DrawString(tText, _Font, tBrush, tPoint.X - tSize.Width / 2, tPoint.Y - 10 - tSize.Height);
            tBrush.Dispose();
        }
    }
}
