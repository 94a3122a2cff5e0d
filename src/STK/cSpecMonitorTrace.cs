/*
 * Renders a spectrogram waterfall and up to two marker traces for a spectrum monitor view.
 * AdjustPointsList stores the display rectangles, spectrogram frames and markers, then
 * getDispFrame turns the frames ending at LastDispFrameIndex into per-pixel colors from a
 * 100-entry color table and computes trace points from each active marker's frame. The SpecView
 * and LastDispFrameIndex setters move the visible window and rebuild that same cache, and SpecView
 * reads _Spectrogram, so AdjustPointsList has to run first. OnPaint reads the cache under
 * _FrameLock, writing the waterfall through a locked bitmap, then drawing traces and axis labels.
 * SpePara supplies the dBm top and bottom that scale both colors and trace heights.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
    public class cSpecMonitorTrace
    {
        /// <summary>
        /// When false, OnPaint draws nothing and still reports success.
        /// </summary>
        private bool _Visible = true;
        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }
        /// <summary>
        /// Defaults to true, so OnPaint draws nothing until a caller sets Bland to false.
        /// </summary>
        private bool _Bland = true;
        public bool Bland
        {
            set { _Bland = value; }
        }
        private bool _HalfDisplay;
        public bool HalfDisplay
        {
            set { _HalfDisplay = value; }
        }
        private Point[] _Points = new Point[461];
        /// <summary>
        /// Indexed by level bucket 0 to 99, where 0 is the top of the dBm range; getDispFrame
        /// indexes it directly, so a replacement array must hold at least 100 colors.
        /// </summary>
        private Color[] _ColorTable = new Color[100];
        public Color[] ColorTable
        {
            set { _ColorTable = value; }
        }
        /// <summary>
        /// Height is also the number of frames shown, one row per frame, and Width is the number of
        /// pixel columns per row.
        /// </summary>
        private Rectangle _SpecRect = new Rectangle(0,0,0,0);
        private Rectangle _TraceRect = new Rectangle(0, 0, 0, 0);
      
        private cSPEFramePara _selectFrame = new cSPEFramePara();
        private const int MARKER_NUM = 2;
        private const int _TRACEN_NUM = 4;
        /// <summary>
        /// Index of the highest-indexed frame shown; it is drawn on the bottom row of the
        /// waterfall, with lower-indexed frames stacked above it.
        /// </summary>
        private int _LastDispFrameIndex;
        public int LastDispFrameIndex
        {
            get { return _LastDispFrameIndex; }
            // The value is not range-checked here, so callers must supply an index within the
            // spectrogram's frames; the cache is rebuilt at once.
            set 
            { 
                _LastDispFrameIndex = value;
                getDispFrame();
            }
        }
        private int _Index;
        private Color _Color;
        /// <summary>
        /// SpecOnly skips the traces, TraceOnly skips the waterfall, and SpecAndTrace draws both.
        /// </summary>
        private eSpecViewType _viewType = eSpecViewType.SpecAndTrace;
        public eSpecViewType ViewType
        {
            set { _viewType = value; }
        }
        private cInstrumentPara _SpePara;
        public cInstrumentPara SpePara
        {
            // The top comes from RefLevel in the display unit; the bottom lies ten divisions
            // lower, each division being flag_Scale squared plus one dB.
            set
            {
                _SpePara = value;
                _topValue = _SpePara.RefLevel;
                _TopdBm = CDATACOVER.ConverUnitValue(_topValue, _SpePara.CYUnit, EDATAUNIT.dBm);
                // For example, flag_Scale 3 gives 10 dB per division, so a top of -10 dBm yields a
                // bottom of -110 dBm; flag_Scale 0 gives a 10 dB range.
                _BotdBm = _TopdBm - 10 * (_SpePara.flag_Scale * _SpePara.flag_Scale + 1);
                _BottomValue = CDATACOVER.ConverUnitValue(_BotdBm, EDATAUNIT.dBm, _SpePara.CYUnit);
            }
        }
        private double _topValue;
        private double _BottomValue;
        /// <summary>
        /// _TopdBm and _BotdBm are the dBm range that both the color index and the trace Y
        /// positions are scaled against.
        /// </summary>
        private double _TopdBm;
        private double _BotdBm;
        private Font _Font = new Font("Tahoma", 8);
        private cSPEPara _Spectrogram;
        public Rectangle SpecRect
        {
            get { return _SpecRect; }
        }
      
        /// <summary>
        /// Shared with the caller, so the frameNum changes made while scrolling are seen through
        /// the same array; it must hold at least MARKER_NUM entries.
        /// </summary>
        private cSPEMarker[] _Markers;
        // Guards _FrameList: the monitor thread rebuilds it while the UI thread paints it.
        private object _FrameLock = new Object();
        public cSpecMonitorTrace(Color tColor, int tIndex)
        {
            _Color = tColor;
            _Index = tIndex;
            for (int i = 0; i < MARKER_NUM; i++)
            {
                for (int j = 0; j < 461; j++)
                {
                    _TracePoint[i, j] = new Point(0, 0);
                }
            }
        }
        private eSpecView _SpecView = eSpecView.Home;
        public eSpecView SpecView
        {
            // Each assignment performs one scroll step, so setting Down twice moves the window two
            // frames.
            set
            {
                _SpecView = value;
                AdjustDispFrameList(_SpecView);
            }
        }
        private cTracePara[] _TrcPara = new cTracePara[_TRACEN_NUM];  
        public cTracePara[] TrcPara
        {
            set { _TrcPara = value; }
        }
        /// <summary>
        /// Each marker's distance back from _LastDispFrameIndex, saved before scrolling so markers
        /// keep their place relative to the window.
        /// </summary>
        int[] _MarkersPos = new int[MARKER_NUM];
        /// <summary>
        /// Returns a new array of the markers' current frame numbers.
        /// </summary>
        public int[] MarksFrame
        {
            get
            {
                int[] tMarkStandardPos = new int[MARKER_NUM];
                for (int i = 0; i < MARKER_NUM; i++)
                {
                    tMarkStandardPos[i] = _Markers[i].frameNum;
                }
                return tMarkStandardPos;
            }
        }
        private DispPoint[] _FramePoint = new DispPoint[461];
        /// <summary>
        /// One DispPoint[] per displayed row, from the last displayed frame backward; rebuilt by
        /// getDispFrame and read by OnPaint.
        /// </summary>
        private System.Collections.ArrayList _FrameList = new System.Collections.ArrayList();
        struct DispPoint
        {
            public Point PointPos;
            public Color PointColor;
        }
        /// <summary>
        /// Screen points for each marker's 461-point trace, computed in getDispFrame and drawn in
        /// OnPaint.
        /// </summary>
        Point[,] _TracePoint = new Point[MARKER_NUM, 461];
        /// <summary>
        /// For example, Height 200 with last index 500 gives [300, 500]; with last index 150 the
        /// lower bound is held at 0.
        /// </summary>
        public int[] DispFrameRange
        {
          get
            {
                int[] tRange=new int[2];
                tRange[0] = Math.Max(0,_LastDispFrameIndex - _SpecRect.Height);
                tRange[1] = _LastDispFrameIndex;
                return tRange;
           }
      }
        /// <summary>
        /// Keeps _LastDispFrameIndex between Height-1 and frameCount-1 so a full window is shown.
        /// Example: Height 100, frameCount 350, last index 150, PageUp gives 50, which is raised to
        /// 99.
        /// </summary>
        private void AdjustDispFrameList(eSpecView tSpecView)
        {
            
            int dispFrameCount = _SpecRect.Height;//规定了频谱区域内图形的帧数
            // When all frames fit in the window there is nothing to scroll, and markers and the
            // cache stay unchanged.
            if (_Spectrogram.frameCount <= dispFrameCount)
            {
                return;
            }
            int i;
            for (i = 0; i < MARKER_NUM; i++)
            {
                _MarkersPos[i] = _LastDispFrameIndex - _Markers[i].frameNum;
            }
           
            int j;
            switch (tSpecView)
            {
                case eSpecView.Up:
                    // Moves only when not already at the first full window; the inner check stops
                    // at the lowest index that still fills it.
                    if (_LastDispFrameIndex > dispFrameCount - 1)
                    {
                        _LastDispFrameIndex--;
                        if (_LastDispFrameIndex < dispFrameCount - 1)
                        {
                            _LastDispFrameIndex = dispFrameCount - 1;
                        }
                    }
                    break;
                case eSpecView.Down:
                    _LastDispFrameIndex++;
                    if (_LastDispFrameIndex > _Spectrogram.frameCount - 1)
                    {
                        _LastDispFrameIndex = _Spectrogram.frameCount - 1;
                    }
                    break;
                case eSpecView.Home:
                    _LastDispFrameIndex = dispFrameCount - 1;
                    break;
                case eSpecView.End:
                    _LastDispFrameIndex = _Spectrogram.frameCount - 1;
                    break;
                case eSpecView.PageUp:
                    if (_LastDispFrameIndex > dispFrameCount - 1)
                    {
                        _LastDispFrameIndex -= dispFrameCount;
                        if (_LastDispFrameIndex < dispFrameCount - 1)
                        {
                            _LastDispFrameIndex = dispFrameCount - 1;
                        }
                    }
                    break;
                case eSpecView.PageDown:
                    _LastDispFrameIndex += dispFrameCount;
                    if (_LastDispFrameIndex > _Spectrogram.frameCount - 1)
                    {
                        _LastDispFrameIndex = _Spectrogram.frameCount - 1;
                    }
                    break;
            }
            // Markers move with the window and are clamped to frames 0 to frameCount-1; a marker
            // 20 frames back from 150 lands on 79 after the PageUp above.
            for (j = 0; j < MARKER_NUM; j++)
            {
                _Markers[j].frameNum = _LastDispFrameIndex - _MarkersPos[j];
                if (_Markers[j].frameNum > _Spectrogram.frameCount - 1)
                {
                    _Markers[j].frameNum = _Spectrogram.frameCount - 1;
                }
                else if (_Markers[j].frameNum < 0)
                {
                    _Markers[j].frameNum = 0;
                }
            }
            getDispFrame();
        }
        /// <summary>
        /// If the lock is not obtained within one second, a message box is shown and the old cache
        /// is kept; an exception releases the lock and leaves the list partly built.
        /// </summary>
        private void getDispFrame()
        {
            float pixelsPerPoint, pointLevel;
            int currentIndex;
            // Screen columns per measurement point; a width of 461 gives exactly 1.
            pixelsPerPoint = _SpecRect.Width / (float)(461);
            try
            {
                if (!Monitor.TryEnter(_FrameLock, 1000))
                {
                    MessageBox.Show("asdf1", "ooooooo11");
                    return;
                }
                // Cleared first so rows from an earlier window do not remain.
                _FrameList.Clear();
                int i = 0,j;
                for (j = _LastDispFrameIndex; j >= 0; j--)
                {
                    // Stops after Height frames, or earlier when frame 0 is reached.
                    if (i >= _SpecRect.Height)
                    {
                        break;
                    }
                    DispPoint[] tFrame = new DispPoint[_SpecRect.Width];
                    for (int dispX = 0; dispX < _SpecRect.Width; dispX++)
                    {
                        tFrame[dispX].PointPos.X = dispX + _SpecRect.X;
                        // i = 0 is the bottom row of the rectangle, and each older frame sits one
                        // row higher.
                        tFrame[dispX].PointPos.Y = _SpecRect.Y + _SpecRect.Height - i - 1;
                        // dispX / pixelsPerPoint turns a screen column into one of the 461 measurement
                        // points. With a width of 922, pixelsPerPoint is 2, so columns 0 and 1 both
                        // read point 0. The measValue array of each frame must hold at least 461
                        // points.
                        pointLevel = ((cSPEFramePara)_Spectrogram.frame[j]).measValue[(int)(dispX / pixelsPerPoint)];
                        // Maps the level linearly so the top is bucket 0 and the bottom 99. With a
                        // top of -10 and a bottom of -110, -60 dBm gives 99 - 50 = 49; levels
                        // outside the range are clamped below.
                        currentIndex = 99 - (int)(100 * (pointLevel - _BotdBm) / (_TopdBm - _BotdBm));
                        if (currentIndex < 0)
                        {
                            currentIndex = 0;
                        }
                        if (currentIndex > 99)
                        {
                            currentIndex = 99;
                        }
                        tFrame[dispX].PointColor = _ColorTable[currentIndex];
                    }
                    _FrameList.Add(tFrame);
                    i++;
                }
                if (eSpecViewType.SpecOnly != _viewType)
                {
                    for (int traceN = 0; traceN < MARKER_NUM; traceN++)//显示两的marker才有意义
                    {
                        // Only markers whose stateFlag is 1 get trace points.
                        if (_Markers[traceN].stateFlag == 1)
                        {
                            for (int pointN = 0; pointN < 461; pointN++)
                            {
                                // The 461 trace points are spread across the width using the same
                                // pixelsPerPoint as the waterfall, with the trace rectangle's X as the
                                // offset.
                                _TracePoint[traceN, pointN].X = (int)(pixelsPerPoint * pointN) + _TraceRect.X;
                                // The top dBm maps to the rectangle's Y and the bottom dBm to its
                                // bottom; with height 300, top -10 and bottom -110, -60 dBm lands
                                // 150 pixels down, then Y is clamped inside the rectangle.
                                _TracePoint[traceN, pointN].Y = _TraceRect.Y + (int)((_Markers[traceN].pointFrame.measValue[pointN] - _TopdBm) * _TraceRect.Height / (_BotdBm - _TopdBm));
                                if (_TracePoint[traceN, pointN].Y > _TraceRect.Bottom - 1)
                                {
                                    _TracePoint[traceN, pointN].Y = _TraceRect.Bottom - 1;
                                }
                                if (_TracePoint[traceN, pointN].Y < _TraceRect.Top)
                                {
                                    _TracePoint[traceN, pointN].Y = _TraceRect.Top;
                                }

                            }
                        }
                    }
                }

                // Normal release; the catch below releases on failure.
                Monitor.Exit(_FrameLock);
                
            }
            catch
            {
                Monitor.Exit(_FrameLock);
            }
        }
        /// <summary>
        /// 调整显示的点迹
        /// </summary>
        /// <param name="tSpecRect">频谱显示区域</param>
        /// <param name="tTraceRect">轨迹显示区域</param>
        /// <param name="tSpectro">频谱帧结构</param>
        /// <param name="tMarkers">标记帧结构</param>
        public void AdjustPointsList(Rectangle tSpecRect, Rectangle tTraceRect, ref cSPEPara tSpectro, cSPEMarker[] tMarkers)
        {
            // Negative sizes are ignored; a zero height gives an empty frame list.
            if (tSpecRect.Width < 0 || tSpecRect.Height < 0)
            {
                return;
            }
            _Spectrogram = tSpectro;
            _SpecRect = tSpecRect;
            _TraceRect = tTraceRect;
            _Spectrogram = tSpectro;
            _Markers = tMarkers;
            getDispFrame();
        }
        /// <summary>
        /// Returns false only when the lock cannot be obtained or drawing throws; hidden, blanked
        /// or empty views return true. The lock is held for the whole paint so getDispFrame cannot
        /// rebuild the list midway.
        /// </summary>
        public unsafe bool OnPaint(Graphics tCanvas)
        {
            if (!_Visible)
            {
                return true;
            }
            if (_Bland)
            {
                return true;
            }
            if (!Monitor.TryEnter(_FrameLock, 1000))
            {
                MessageBox.Show("asdf", "ooooooo");
                return false;
            }
            if (_viewType != eSpecViewType.TraceOnly)
            {
                // Rows carry absolute screen coordinates, so the bitmap is drawn at the origin and
                // the spectrogram rectangle must lie within its 3000 by 3000 pixels.
                Bitmap bm = new Bitmap(3000, 3000);
                Rectangle rect = new Rectangle(0, 0, bm.Width, bm.Height);
                System.Drawing.Imaging.BitmapData bmpData = bm.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                try
                {
                    // With no rows the method returns here, so the traces are not drawn either.
                    if (0 == _FrameList.Count)
                    {
                        bm.UnlockBits(bmpData);
                        bm.Dispose();
                        Monitor.Exit(_FrameLock);
                        return true;
                    }
                    int stride = bmpData.Stride;
                    // The pointer math assumes packed rows of 4 bytes per pixel, 12000 bytes for
                    // this width; a mismatch throws into the catch, which returns false.
                    if (stride != bm.Width * 4)
                    {
                        throw (new Exception("Positive, aligned stride assumption error"));
                    }
                    byte* pBase = (byte*)(void*)bmpData.Scan0;
                    for (int i = 0; i < _FrameList.Count; i++)
                    {
                        for (int dispX = 0; dispX < _SpecRect.Width; dispX++)
                        {
                            // Byte offset is Y times stride plus X times 4; pixel (10, 5) sits at
                            // 5 * 12000 + 40 = 60040.
                            int* pTarget = (int*)(pBase + stride * ((DispPoint[])_FrameList[i])[dispX].PointPos.Y + (_SpecRect.X + dispX) * 4);//也可以申明为DISPPOINT结构，但是这种原理好
                            *pTarget = (((DispPoint[])_FrameList[i])[dispX].PointColor.A << 24) + (((DispPoint[])_FrameList[i])[dispX].PointColor.R << 16) + (((DispPoint[])_FrameList[i])[dispX].PointColor.G << 8) + (((DispPoint[])_FrameList[i])[dispX].PointColor.B);
                        }
                    }
                    bm.UnlockBits(bmpData);
                    // Cleared so the catch does not unlock the bits a second time if DrawImage
                    // throws.
                    bmpData = null;
                    tCanvas.DrawImage(bm, 0, 0);
                    bm.Dispose();
                }
                catch 
                {
                    if (bmpData != null)
                        bm.UnlockBits(bmpData);
                    bm.Dispose();
                    Monitor.Exit(_FrameLock);
                    return false;
                }
            }

            #region 画轨迹
            try
            {
                if (eSpecViewType.SpecOnly != _viewType)
                {
                    for (int traceN = 0; traceN < MARKER_NUM; traceN++)//显示两的marker才有意义
                    {
                        if (_Markers[traceN].stateFlag == 1)
                        {
                            Pen _TempPen;
                            // Marker 0 is drawn in yellow and marker 1 in green.
                            if (traceN == 0)
                                _TempPen = new Pen(Color.Yellow);
                            else
                                _TempPen = new Pen(Color.FromArgb(0, 199, 50));
                            // 460 segments join the 461 points.
                            for (int pointN = 0; pointN < 460; pointN++)
                            {
                                tCanvas.DrawLine(_TempPen, _TracePoint[traceN, pointN], _TracePoint[traceN, pointN + 1]);
                            }
                            _TempPen.Dispose();
                            // Labels are drawn inside the per-marker loop, once for each active
                            // marker, at the same positions.
                            string tStrTemp = "";
                            if (eSpecViewType.SpecOnly != _viewType)
                            {
                                SolidBrush _Brush = new SolidBrush(Color.White);
                                // Label X is drawn 13 pixels above the X-th tenth of the trace
                                // height, so each sits just above its division line.
                                for (int X = 1; X < 11; X++)
                                {
                                    double tTemp;
                                    if (_SpePara.flag_ScaleType == 0)
                                    {
                                        // Log scale: label X lies X divisions of (flag_Scale² +
                                        // 1) dB below the top.
                                        tTemp = _TopdBm - X * (_SpePara.flag_Scale * _SpePara.flag_Scale + 1);
                                    }
                                    else
                                    {
                                        // Linear scale: the 100 dB below the top is split into
                                        // 10 equal voltage steps, and each step is converted back
                                        // to dBm.
                                        double vTop = CDATACOVER.ConverUnitValue(_TopdBm, EDATAUNIT.dBm, EDATAUNIT.V);
                                        double vBottom = CDATACOVER.ConverUnitValue(_TopdBm - 100, EDATAUNIT.dBm, EDATAUNIT.V);

                                        double vStep = (vTop - vBottom) / 10;
                                        tTemp = vTop - X * vStep;
                                        tTemp = CDATACOVER.ConverUnitValue(tTemp, EDATAUNIT.V, EDATAUNIT.dBm);
                                    } 
                                    // dB units get two decimals, while W and V go through
                                    // ShortDataLevel; any other unit reuses the previous string.
                                    tTemp = CDATACOVER.ConverUnitValue(_SpePara.ReturnPSDValue(tTemp), EDATAUNIT.dBm, _SpePara.CYUnit); 
                                    switch (_SpePara.CYUnit)
                                    {
                                        case EDATAUNIT.dBm:
                                        case EDATAUNIT.dBmV:
                                        case EDATAUNIT.dBuV:
                                            tStrTemp = tTemp.ToString("0.00");
                                            break;
                                        case EDATAUNIT.W:
                                        case EDATAUNIT.V:
                                            tStrTemp = CDATACOVER.ShortDataLevel(tTemp);
                                            break;
                                        default:
                                            break;
                                    }
                                    tCanvas.DrawString(tStrTemp, _Font, _Brush, (_TraceRect.X + 3), (_TraceRect.Y - 13 + X * _TraceRect.Height / 10));
                                }

                                double tStFrequ;
                                double tTempdiv;
                                String unit, format;
                                // A zero span labels sweep time in seconds from 0; otherwise
                                // labels give frequency in Hz from StartFreq.
                                if (_SpePara.Span == 0)
                                {
                                    tStFrequ = 0;
                                    tTempdiv = _SpePara.SwpTime / 10;
                                    unit = "s";
                                    format = ".000000";
                                }
                                else
                                {
                                    tStFrequ = _SpePara.StartFreq;
                                    tTempdiv = _SpePara.Span / 10;
                                    unit = "Hz";
                                    format = "0";
                                }
                                for (int X = 0; X < 11; X++)
                                {
                                    double tTemp = tStFrequ + X * tTempdiv;
                                    tStrTemp = tTemp.ToString(format) + unit;
                                    // Shifts each label left by about half its length at 8 pixels
                                    // per character; "1000000Hz" has 9 characters, so it moves 24
                                    // pixels.
                                    tCanvas.DrawString(tStrTemp, _Font, _Brush, (_TraceRect.X + X * (_TraceRect.Width / 10) - (tStrTemp.Length / 2 - 1) * 8), (_TraceRect.Bottom + 2));
                                }
                                _Brush.Dispose();
                            }
                        }//是否显示轨迹
                    }//各个轨迹之间
                }

            }
            catch
            {
                // Releases the lock when trace or label drawing throws.
                Monitor.Exit(_FrameLock);
                return false;
            }
            #endregion
            Monitor.Exit(_FrameLock);
            return true;
        }
    }
}
