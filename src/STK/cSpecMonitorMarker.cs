using System;
using System.Drawing;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// One marker symbol of the spectrogram graph: a triangle with the marker number, drawn on the
    /// waterfall row of the marker's frame and on the trace of that frame.
    /// </summary>
    public class cSpecMonitorMarker
    {
        private int _Index;
        private Color _TextColor;
        private Color _MarkerColor;
        private cInstrumentPara _SpePara = new cInstrumentPara();
        private bool _HalfDisplay;
        private bool _MarkerOn;
        private bool _MarkerVisible;
        private bool _SpecPointVisible;
        private eSpecViewType _viewType = eSpecViewType.SpecAndTrace;
        private Point _SpecMarkerPoint = new Point(0, 0);
        private Point _TraceMarkerPoint = new Point(0, 0);
        private Font _Font = new Font("Tahoma", 8);

        public cSpecMonitorMarker(int tIndex, Color tTextColor, Color tMarkerColor)
        {
            _Index = tIndex;
            _TextColor = tTextColor;
            _MarkerColor = tMarkerColor;
        }

        /// <summary>
        /// Instrument settings; the reference level and scale map a level onto the trace area.
        /// </summary>
        public cInstrumentPara SpePara
        {
            set { _SpePara = value; }
        }

        public bool HalfDisplay
        {
            set { _HalfDisplay = value; }
        }

        public bool MarkerOn
        {
            set { _MarkerOn = value; }
        }

        public bool MarkerVisible
        {
            get { return _MarkerVisible; }
            set { _MarkerVisible = value; }
        }

        /// <summary>
        /// Tip of the triangle on the waterfall.
        /// </summary>
        public Point SpecMarkerPoint
        {
            get { return _SpecMarkerPoint; }
        }

        /// <summary>
        /// Tip of the triangle on the trace.
        /// </summary>
        public Point TraceMarkerPoint
        {
            get { return _TraceMarkerPoint; }
        }

        /// <summary>
        /// Places both points. The waterfall has one pixel row per frame with the last displayed
        /// frame on the bottom row, and 460 steps across, as cSpecMonitor.CursorMarker reads them.
        /// </summary>
        public void AdjustPoint(Rectangle tChartRect, Rectangle tTraceRect, ref cSPEMarker tMarker, int tLastDispFrameIndex, eSpecViewType tViewType)
        {
            _viewType = tViewType;

            _SpecMarkerPoint.X = tChartRect.X + tMarker.xindex * tChartRect.Width / 460;
            _SpecMarkerPoint.Y = tChartRect.Bottom - (tLastDispFrameIndex - tMarker.frameNum);
            // A frame scrolled out of the window has no row to mark.
            _SpecPointVisible = (_SpecMarkerPoint.Y >= tChartRect.Top) && (_SpecMarkerPoint.Y <= tChartRect.Bottom);

            // The trace spans 10 divisions from the reference level (in dBm) down, as in
            // cSpecMonitorTrace.
            double tTop = CDATACOVER.ConverUnitValue(_SpePara.RefLevel, _SpePara.CYUnit, EDATAUNIT.dBm);
            double tBottom = tTop - 10 * (_SpePara.flag_Scale * _SpePara.flag_Scale + 1);
            _TraceMarkerPoint.X = tTraceRect.X + tMarker.xindex * tTraceRect.Width / 461;
            _TraceMarkerPoint.Y = tTraceRect.Y + (int)((tMarker.value - tTop) * tTraceRect.Height / (tBottom - tTop));
            if (_TraceMarkerPoint.Y > tTraceRect.Bottom - 1)
            {
                _TraceMarkerPoint.Y = tTraceRect.Bottom - 1;
            }
            if (_TraceMarkerPoint.Y < tTraceRect.Top)
            {
                _TraceMarkerPoint.Y = tTraceRect.Top;
            }
        }

        /// <summary>
        /// Draws the marker where the view type shows it. Returns false only on failure.
        /// </summary>
        public bool OnPaint(Graphics tCanvas)
        {
            if (!_MarkerOn || !_MarkerVisible)
            {
                return true;
            }
            try
            {
                if (_viewType != eSpecViewType.TraceOnly && _SpecPointVisible)
                {
                    DrawSymbol(tCanvas, _SpecMarkerPoint);
                }
                if (_viewType != eSpecViewType.SpecOnly)
                {
                    DrawSymbol(tCanvas, _TraceMarkerPoint);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void DrawSymbol(Graphics tCanvas, Point tTip)
        {
            Point[] tTriangle = new Point[3];
            tTriangle[0] = tTip;
            tTriangle[1] = new Point(tTip.X - 5, tTip.Y - 9);
            tTriangle[2] = new Point(tTip.X + 5, tTip.Y - 9);
            SolidBrush tBrush = new SolidBrush(_MarkerColor);
            tCanvas.FillPolygon(tBrush, tTriangle);
            tBrush.Dispose();

            tBrush = new SolidBrush(_TextColor);
            tCanvas.DrawString((_Index + 1).ToString(), _Font, tBrush, tTip.X + 5, tTip.Y - 22);
            tBrush.Dispose();
        }
    }
}
