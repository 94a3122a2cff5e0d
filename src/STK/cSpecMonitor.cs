/*
 * Runs a spectrogram monitor that either polls a live instrument over VISA or shows frames parsed
 * from a binary .SPE file, and puts markers, playback, auto-save and CSV export on top of it. In
 * live mode a query thread adds four query strings to _SCPIQueue every 400 ms, and the comm thread
 * takes them one at a time under tMonitorThreadComm, sends them and parses the replies into
 * instrument settings, trace settings and trace data. Each trace-0 data reply becomes a new frame,
 * and the list keeps at most 1500 frames. An auto-save thread checks every 500 ms whether a save
 * is due; if so it suspends the comm and query threads, writes the frames to a file, empties the
 * list and resumes both. In file mode the constructor reads the file once, and a playback thread
 * can replay its frames. Marker positions are kept as a frame index plus a frequency, and
 * AdjustMarker turns them into one of the frame's 461 points before handing them to the first
 * graph and to the marker view.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using Agilent.N9340B.UserLib;
using Agilent.N9340B.VISA;
using System.Data;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Collections;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Interface of monitor joint mode, file reading mode
    /// </summary>
    public class cSpecMonitor:IDisposable
    {
        #region Agilent Code
        /// <summary>
        /// ThreadComm enforces this cap. When an appended frame pushes frameCount past 1500, the
        /// oldest frame is removed, so a live session never holds more than 1500 frames.
        /// </summary>
        private const int MAXMONITORFRAME = 1500;    //Max Frames In the Monitor Mode

        /// <summary>
        /// Four graph objects are created, laid out and sent mouse events. OnPaint draws only
        /// _Graphs[0], though, and all marker, scroll and playback state is read from or written to
        /// that first graph.
        /// </summary>
        private const int GRAPH_NUM = 4;              //Number of Graph View
        private const int _TRACEN_NUM = 4;	          //Number of Traces

        /// <summary>
        /// Every marker loop in the class runs over this count, and the marker array is sized by
        /// it.
        /// </summary>
        private const int _MARKER_NUM = 2;	          //Number of the Markers

        /// <summary>
        /// Holds the live frame list and the spectrogram header fields. ThreadComm, the playback
        /// thread, PlayBackStop, reInitMeas and ReadDataFromFile all change it. Only ThreadComm and
        /// the playback loop change it while holding tMonitorThreadComm.
        /// </summary>
        private cSPEPara _SpectrogramPara = new cSPEPara();
        /// <summary>
        /// Filled by cloning the live spectrogram when playback starts. Each playback pass refills
        /// the live list from it, and PlayBackStop restores every frame from it.
        /// </summary>
        private cSPEPara _SpectrogramParaBackup = new cSPEPara();

        private ArrayList _FrameList = new ArrayList();

        /// <summary>
        /// ThreadComm runs on this thread and is the only reader of _SCPIQueue. Pause, auto-save
        /// and StopThread take tMonitorThreadComm before they suspend or abort it, so they act only
        /// between two queue items.
        /// </summary>
        private Thread _ThreadComm;      //Monitor Session
        private Thread _ThreadSCPI;      //Query session
        private Thread _ThreadAutoSave;  //Auto-Save session
        private Thread _ThreadPlayback;  //Plaback monitor session

        /// <summary>
        /// Each item is a string whose first three characters are "Std" or "Def"; ThreadComm strips
        /// that prefix to choose how the rest is sent. Run sets the queue's Insertable flag, Pause
        /// and the auto-save methods clear it, and SpecRunFlag reports it.
        /// </summary>
        private CARRAYQUEUE _SCPIQueue = new CARRAYQUEUE();   //SCPI Queue

        /// <summary>
        /// Array handed to the first graph by AdjustTrace. ThreadComm fills the entry named by each
        /// trace-data reply with 461 x, level and pixel values.
        /// </summary>
        private cTraceDatas[] _Traces = new cTraceDatas[_TRACEN_NUM];   //trace data
        private cTracePara[] _TrcPara = new cTracePara[_TRACEN_NUM];    //trace parameter

        /// <summary>
        /// The constructor hands this same array to the caller through its ref parameter and to
        /// every graph and the marker view, so marker changes made here are visible to all of them.
        /// </summary>
        private cSPEMarker[] _Markers = new cSPEMarker[_MARKER_NUM];  //marker information

        #region properity

        /// <summary>
        /// View grid layout
        /// </summary>
        public eMonitorGrid GraphGrid
        {
            // Every assignment runs AssignRegion again, so the graph rectangles and the marker bar
            // are recomputed at once.
            set
            {
                _GraphGrid = value;
                AssignRegion();
            }
        }
        /// <summary>
        /// Playback information
        /// </summary>
        public string PlaybackInf
        {
            // Playback text is shown only by the first graph, which is also the only one painted.
            set { _Graphs[0].PlaybackInf = value; }
        }
        /// <summary>
        /// Spectrigram View Type
        /// </summary>
        public eSpecViewType ViewType
        {
            get { return _viewType; }
            set
            {
                // The type must be stored before AssignRegion runs, because the main area's height
                // depends on it: full height for a single view, half height plus 20 pixels for
                // SpecAndTrace.
                _viewType = value;
                _Graphs[0].ViewType = _viewType;
                AssignRegion();
            }
        }


        /// <summary>
        /// Playback Thread Status
        /// </summary>
        public ThreadState PlaybackState
        {
            // Reads the state of the thread made by PlayBackPlay, so it can be read only after
            // playback has been started once.
            get { return _ThreadPlayback.ThreadState; }
        }

        public bool PlaybackFlag
        {
            get { return _PlaybackFlag; }
        }


        /// <summary>
        /// Playback interval
        /// </summary>
        public int PlaybackInterval
        {
            // Milliseconds the playback thread sleeps after each frame. It is read on every frame,
            // so a new value takes effect from the next frame. The default is 500.
            set { _PlaybackInterval = value; }
        }

        /// <summary>
        /// Set the start time of the device playback module
        /// </summary>
        public DateTime StartTime
        {
            // Each live frame's measTime is the number of seconds since this value. ThreadComm
            // sets it to the current time when it starts, so assigning it later moves the origin
            // only for frames added after that.
            set { _StartTime = value; }
        }

        /// <summary>
        /// Set Spectrigram view range
        /// </summary>
        public eSpecView SpecView
        {
            set
            {
                // The graph applies the scroll first, so its MarksFrame already holds the markers'
                // new frame indexes when the loop below reads them.
                _SpecView = value;
                _Graphs[0].SpecView = _SpecView;

                // For each marker the column index is saved first. The frame is then taken from
                // the graph and loaded by AdjustMarker, and the frequency is rebuilt from the
                // saved column using the new frame's start and span. A marker therefore keeps its
                // column rather than its absolute frequency. Example: column 230 on a frame that
                // starts at 1 GHz with a 460 MHz span gives 1 GHz + 230 × 1 MHz = 1.23 GHz.
                for (int i = 0; i < _MARKER_NUM; i++)
                {
                    int txindex = _Markers[i].xindex;
                    _Markers[i].frameNum = _Graphs[0].MarksFrame[i];
                    AdjustMarker();
                    _Markers[i].freq = _Markers[i].pointFrame.measPara.startFreq + txindex * _Markers[i].pointFrame.measPara.freqSpan / 460.0;
                    // The second AdjustMarker turns the rebuilt frequency back into a point and
                    // reads that point's level from the new frame.
                    AdjustMarker();
                }
            }
        }
        /// <summary>
        /// Spectigram view type
        /// </summary>
        public ePaletteType PaletteType
        {
            set
            {
                // Only the first graph receives the palette.
                _PaletteType = value;
                _Graphs[0].PaletteType = _PaletteType;
            }
        }

        /// <summary>
        /// Spectrogram display range
        /// </summary>
        public Rectangle DisplayRect
        {
            set
            {
                // Changing the display area recomputes the graph and marker-bar rectangles at
                // once. OnPaint also fills this rectangle black before it draws.
                _DisplayRect = value;
                AssignRegion();
            }
        }

        /// <summary>
        /// Spectrogram frame Rect
        /// </summary>
        public Rectangle SpecRect
        {
            get
            {
                // The graph computes this rectangle during its own layout. OnPaint and
                // CursorMarker copy it into _SpecRect, which CapturePage uses.
                return (_Graphs[0].SpecRect);
            }
        }

        public Rectangle TraceRect
        {
            // Returns the cached _TraceRect, which only CursorMarker refreshes from the graph.
            get { return _TraceRect; }
        }


        /// <summary>
        /// Array of Trace setting
        /// </summary>
        public cTracePara[] TracePara
        {
            // Returns the same array that ThreadComm and ReadDataFromFile write to, not a
            // snapshot.
            get { return _TrcPara; }
        }

        /// <summary>
        /// Frame index of markers
        /// </summary>
        public int[] MarksFrame
        {
            get { return _Graphs[0].MarksFrame; }
        }

        /// <summary>
        /// Keep track of the display range frame index
        /// </summary>
        public int[] DispFrameRange
        {
            get { return _Graphs[0].DispFrameRange; }
        }

        /// <summary>
        /// Statys of Queue
        /// </summary>
        public bool SpecRunFlag
        {
            // True while the queue accepts inserts. Run sets it, and Pause and the auto-save
            // methods clear it, so it reads false while monitoring is paused or a save is in
            // progress.
            get { return _SCPIQueue.Insertable; }
        }

        /// <summary>
        /// Auto-save mode true, other false
        /// </summary>
        public bool AutoSaveFlag
        {
            get { return _SaveFilePara.autoSaveFlag; }
        }


        /// <summary>
        /// File save parameter
        /// </summary>
        public cSPESaveFilePara SaveFilePara
        {
            get { return _SaveFilePara; }
            set
            {
                // Assigning new save parameters restarts the tracking for the chosen mode.
                // Frame-count saves restart file numbering at 0, time-span saves measure from now,
                // and time-point saves are armed again. When autoSaveFlag is false, nothing is
                // reset.
                _SaveFilePara = value;

                if (_SaveFilePara.autoSaveFlag)
                {

                    switch (_SaveFilePara.autoSaveType)
                    {
                        case eSaveType.FrameNumSave:
                            //save periodical frames
                            _frameAutoSaveFileIndex = 0;
                            break;
                        case eSaveType.TimeSpanSave:
                            //save period times
                            _lastSaveTime = DateTime.Now;
                            break;
                        case eSaveType.TimePointSave:
                            //save point timestamp
                            _timePointSavedFlag = false;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Save regularly modid the file serial number
        /// </summary>
        public int frameAutoSaveFileIndex
        {
            // FrameAutoSave builds the file suffix from this index and adds one after each saved
            // file, so setting it lets a caller continue or restart the numbering.
            set { _frameAutoSaveFileIndex = value; }
        }


        /// <summary>
        /// Last frame index, The latest scan frame 
        /// </summary>
        public int LastDispFrameIndex
        {
            get { return _Graphs[0].LastDispFrameIndex; }
            set
            {
                // The graph scrolls so that this frame is the last one shown. The loop then
                // anchors the markers to their columns again, in the same way as the SpecView
                // setter.
                _Graphs[0].LastDispFrameIndex = value;
                for (int i = 0; i < _MARKER_NUM; i++)
                {
                    int txindex = _Markers[i].xindex;
                    _Markers[i].frameNum = _Graphs[0].MarksFrame[i];
                    AdjustMarker();
                    _Markers[i].freq = _Markers[i].pointFrame.measPara.startFreq + txindex * _Markers[i].pointFrame.measPara.freqSpan / 460.0;
                    AdjustMarker();
                }
            }
        }

        /// <summary>
        /// More than the specified range , the view appears Scroll Bar control. true on, false off
        /// </summary>
        public bool ScrollBarVisible
        {
            set
            {
                _Graphs[0].ScrollBarVisible = value;
            }
        }

        /// <summary>
        /// Last save time
        /// </summary>
        public DateTime lastSaveTime
        {
            // TimeSpanAutoSave measures its interval from this value and resets it after each
            // save.
            set { _lastSaveTime = value; }
        }

        /// <summary>
        /// Marker corresponding to two points in the view ( triangle tip position )
        /// </summary>
        public Point[] SpecMarkerPoint
        {
            get { return _Graphs[0].SpecMarkerPoint; }
        }

        public Point[] TraceMarkerPoint
        {
            get { return _Graphs[0].TraceMarkerPoint; }
        }

        public bool MonitorFlag
        {
            get
            {
                // Set once by the constructor: true when connected to an instrument, false when
                // built from a file. SetMarkFrame chooses its clamping rule from it.
                return _MonitorFlag;
            }
        }
        #endregion //properity

        #region Set marker

        /// <summary>
        /// Start stop marker
        /// </summary>
        /// <param name="tMarkerIndex">Marker Index</param>
        /// <param name="tState">1 stop, start 0</param>
        public void SetMarkState(int tMarkerIndex, byte tState)
        {
            // The state is stored before the frame is adjusted. Only markers whose state is 1 are
            // refreshed by AdjustMarker.
            _Markers[tMarkerIndex].stateFlag = tState;

            _dispFrameRange = _Graphs[0].DispFrameRange;
            // Raises the marker's frame to no lower than one frame before the first displayed
            // frame. Example: a marker at -1 with a displayed range starting at 300 moves to 299.
            // A marker already inside the view keeps its frame.
            int ttemp = Math.Max(_Markers[tMarkerIndex].frameNum, _dispFrameRange[0] - 1);
            _Markers[tMarkerIndex].frameNum = ttemp;

            AdjustMarker();
        }

        /// <summary>
        /// Set the frame index of maker
        /// </summary>
        /// <param name="tMarkerIndex">marker index</param>
        /// <param name="tFrameNumber">frame index</param>
        public void SetMarkFrame(int tMarkerIndex, int tFrameNumber)
        {

            // A marker in state 0 ignores the requested frame and is parked on the cached
            // _LastDispFrameIndex. Only CursorMarker and CapturePage refresh that cache.
            if (_Markers[tMarkerIndex].stateFlag == 0)
            {
                _Markers[tMarkerIndex].frameNum = _LastDispFrameIndex;
            }
            else
            {
                // In live mode the requested frame is raised to the first displayed frame, so a
                // marker cannot move into history that has already scrolled out of view. Example:
                // with range [200, 499], a request for 150 becomes 200.
                if (MonitorFlag == true)
                {
                    _dispFrameRange = _Graphs[0].DispFrameRange;
                    tFrameNumber = Math.Max(tFrameNumber, _dispFrameRange[0]);  //In the monitor not enable markers to the back of the history window
                }

                _Markers[tMarkerIndex].frameNum = tFrameNumber;

                // In file mode the view follows the marker instead. A frame past the last
                // displayed one becomes the new last displayed frame. A frame before the first one
                // moves the window down, so the marker sits near the top.
                if (MonitorFlag == false)
                {
                    _dispFrameRange = _Graphs[0].DispFrameRange;
                    if (_Markers[tMarkerIndex].frameNum > _dispFrameRange[1])  //Time domain more than last frame in the display
                    {
                        _Graphs[0].LastDispFrameIndex = _Markers[tMarkerIndex].frameNum;
                    }
                    else if (_Markers[tMarkerIndex].frameNum < _dispFrameRange[0])  //Time domain is less than a frame in the first display
                    {
                        // Keeps the window height and puts the marker one row inside the new
                        // window. Example: with range [100, 399], a marker at 50 gives last
                        // displayed frame 50 + 399 − 100 − 1 = 348.
                        _Graphs[0].LastDispFrameIndex = _Markers[tMarkerIndex].frameNum + _dispFrameRange[1] - _dispFrameRange[0] - 1;
                    }
                }
            }
            // Runs on every path, so the marker's frame, time and level are reloaded from the
            // frame it now points to.
            AdjustMarker();
        }

        /// <summary>
        /// Set the Marker frequency
        /// </summary>
        /// <param name="tMarkerIndex">marker index</param>
        /// <param name="tFreq">marker freq value</param>
        public void SetMarkFreq(int tMarkerIndex, double tFreq)
        {
            // The raw frequency is stored first. AdjustMarker then turns it into the point at or
            // below it on the marker's frame, limited to points 0 through 460, and snaps the
            // stored frequency to that point.
            _Markers[tMarkerIndex].freq = tFreq;
            AdjustMarker();
        }
        
        /// <summary>
        /// Set the Marker frequency
        /// </summary>
        /// <param name="tMarkerIndex">marker index</param>
        /// <param name="txIndex">marker xindex 0-460</param>
        public void SetMarkFreqXindex(int tMarkerIndex, int txIndex)
        {
            // Turns a column into a frequency on the marker's current frame: start + index × span
            // / 460. Index 0 is the start and 460 is the stop. Example: start 1 GHz, span 460 MHz,
            // index 100 gives 1.1 GHz. AdjustMarker then moves any index outside 0 to 460 back to
            // the nearest end.
            _Markers[tMarkerIndex].freq = _Markers[tMarkerIndex].pointFrame.measPara.startFreq + txIndex * _Markers[tMarkerIndex].pointFrame.measPara.freqSpan / 460.0;
            AdjustMarker();
        }


        /// <summary>
        /// Set the marker to the peak of its frame trace
        /// </summary>
        /// <param name="tMarkerIndex"></param>
        public void SetMarkTracePeak(int tMarkerIndex)
        {
            // The search starts far below any level, so the first eligible point wins. If no
            // eligible point is above −10000, max_i stays 0 and the marker goes to the start
            // frequency.
            float tMax = -10000;
            int max_i = 0;

            double tFreqSpan_i;
            double tFreqBegin;
            double tRemoveFreq;
            // With a positive span the x axis is frequency, with a step of span / 461 from the
            // current start. A band around 0 Hz, as wide as the larger of 6 × RBW and one step, is
            // skipped. With zero span the axis is time, and the band shrinks to the single value
            // 0.
            if (_SpePara.Span > 0)
            {
                tFreqSpan_i = _SpePara.Span / 461.0;
                tFreqBegin = _SpePara.StartFreq;
                tRemoveFreq = Math.Max(6 * _SpePara.RBW, tFreqSpan_i);
            }
            else
            {
                tFreqSpan_i = _SpePara.SwpTime / 461.0;
                tFreqBegin = 0;
                tRemoveFreq = 0;
            }
            // A point is eligible only if its axis value lies outside ±tRemoveFreq. Ties keep the
            // lower index because the test is strict. Example: start 0, span 100 MHz, RBW 1 MHz
            // gives a step of about 216.9 kHz and a 6 MHz band, so points 0 to 27 are skipped. In
            // zero span only point 0 fails both tests.
            for (int i = 0; i < 461; i++)
            {
                if (_Markers[tMarkerIndex].pointFrame.measValue[i] > tMax)
                {
                    if ((tFreqBegin + tFreqSpan_i * i > tRemoveFreq) || (tFreqBegin + tFreqSpan_i * i < (tRemoveFreq * -1)))
                    {
                        tMax = _Markers[tMarkerIndex].pointFrame.measValue[i];
                        max_i = i;
                    }
                }
            }
            // The exclusion uses the current instrument settings, but the winning index is turned
            // back into a frequency with the marker frame's own start and span, using a span / 460
            // step.
            _Markers[tMarkerIndex].freq = _Markers[tMarkerIndex].pointFrame.measPara.startFreq + max_i * _Markers[tMarkerIndex].pointFrame.measPara.freqSpan / 460.0;
            AdjustMarker();
        }

        /// <summary>
        /// Set the marker to the spectrogram peak
        /// </summary>
        /// <param name="tMarkerIndex"></param>
        public void SetMarkSpecPeak(int tMarkerIndex)
        {
            // The result starts at frame 0, frequency 0. If no eligible point beats −10000, the
            // marker goes to frame 0 and AdjustMarker snaps frequency 0 onto that frame.
            int max_j = 0;
            double max_x = 0;
            float tMax = -10000;

            double tFreqSpan_i;
            double tFreqBegin;
            double tRemoveFreq;
            if (_SpePara.Span > 0)
            {
                tFreqSpan_i = _SpePara.Span / 461.0;
                tFreqBegin = _SpePara.StartFreq;
                tRemoveFreq = Math.Max(6 * _SpePara.RBW, tFreqSpan_i);
            }
            else
            {
                tFreqSpan_i = _SpePara.SwpTime / 461.0;
                tFreqBegin = 0;
                tRemoveFreq = 0;
            }

            // Scans every frame from oldest to newest with the same exclusion band as the trace
            // peak. Because the comparison is strict, the earliest frame and the lowest point win
            // ties. The band comes from the current settings even for frames recorded with a
            // different start or span.
            for (int j = 0; j < _SpectrogramPara.frameCount; j++)
            {
                cSPEFramePara pFrame = (cSPEFramePara)_SpectrogramPara.frame[j];
                for (int i = 0; i < 461; i++)
                {
                    if (pFrame.measValue[i] > tMax)
                    {
                        if ((tFreqBegin + tFreqSpan_i * i > tRemoveFreq) || (tFreqBegin + tFreqSpan_i * i < (tRemoveFreq * -1)))
                        {
                            max_j = j;
                            max_x = pFrame.measPara.startFreq + i * pFrame.measPara.freqSpan / 460.0;
                            tMax = pFrame.measValue[i];
                        }
                    }
                }
            }
            // The frame is set before the frequency. SetMarkFrame loads the peak frame through
            // AdjustMarker, so SetMarkFreq snaps the frequency against that frame. In live mode
            // the frame is first raised to the first displayed frame, and a marker in state 0
            // ignores it.
            SetMarkFrame(tMarkerIndex, max_j);
            SetMarkFreq(tMarkerIndex, max_x);
        }

        /// <summary>
        /// Set Marker by coursor
        /// </summary>
        /// <param name="tMarkerIndex"></param>
        /// <param name="tCursorPosition">coursor last position</param>
        public void CursorMarker(int tMarkerIndex, Point tCursorPosition)
        {
            // The cached frame index and rectangles are refreshed from the graph, because
            // scrolling or a new layout may have changed them since the last call.
            _LastDispFrameIndex = _Graphs[0].LastDispFrameIndex;
            _SpecRect = _Graphs[0].SpecRect;
            _TraceRect = _Graphs[0].TraceRect;
            switch (_viewType)
            {
                case eSpecViewType.SpecOnly:
                    // In SpecOnly mode the bounds are inclusive, and a click outside the
                    // spectrogram leaves the marker unchanged.
                    if ((tCursorPosition.X < _SpecRect.Left) || (tCursorPosition.X > _SpecRect.Right) || (tCursorPosition.Y < _SpecRect.Top) || (tCursorPosition.Y > _SpecRect.Bottom))
                        return;
                    // Each pixel row is one frame. The bottom row shows the last displayed frame,
                    // and each row above it is one frame older. Example: Bottom 400, Y 390, last
                    // frame 500 gives frame 490. Rows above the oldest frame give a negative index
                    // and are ignored.
                    int thisFrameIndex = _LastDispFrameIndex - (_SpecRect.Bottom - tCursorPosition.Y);
                    if (thisFrameIndex < 0)
                        return;
                    _Markers[tMarkerIndex].frameNum = thisFrameIndex;
                    // The frame is loaded before X is mapped, so the frequency below uses that
                    // frame's start and span.
                    AdjustMarker();

                    // Integer division maps X onto points 0 to 460. Example: Left 50, Width 460, X
                    // 280 gives (460 × 230) / 460 = 230. The Right edge gives 460.
                    int tIndex_i = 460 * (tCursorPosition.X - _SpecRect.Left) / (_SpecRect.Width);
                    double tFreq_i = _Markers[tMarkerIndex].pointFrame.measPara.startFreq + (tIndex_i * _Markers[tMarkerIndex].pointFrame.measPara.freqSpan) / 460.0;
                    _Markers[tMarkerIndex].freq = tFreq_i;
                    AdjustMarker();
                    break;
                case eSpecViewType.TraceOnly:
                    // In TraceOnly mode only the frequency moves; the marker keeps its frame.
                    if ((tCursorPosition.X < _TraceRect.Left) || (tCursorPosition.X > _TraceRect.Right) || (tCursorPosition.Y < _TraceRect.Top) || (tCursorPosition.Y > _TraceRect.Bottom))
                        return;
                    int xm = 460 * (tCursorPosition.X - _TraceRect.Left) / (_TraceRect.Width);
                    double xFreq_m = _Markers[tMarkerIndex].pointFrame.measPara.startFreq + (xm * _Markers[tMarkerIndex].pointFrame.measPara.freqSpan) / 460.0;
                    _Markers[tMarkerIndex].freq = xFreq_m;
                    AdjustMarker();
                    break;
                case eSpecViewType.SpecAndTrace:
                    // In the combined view the bounds are strict, so pixels on an edge hit neither
                    // area. The spectrogram area is tested first, then the trace area, and a click
                    // elsewhere leaves the marker unchanged.
                    if ((tCursorPosition.X > _SpecRect.Left) && (tCursorPosition.X < _SpecRect.Right) && (tCursorPosition.Y > _SpecRect.Top) && (tCursorPosition.Y < _SpecRect.Bottom))
                    {
                        thisFrameIndex = _LastDispFrameIndex - (_SpecRect.Bottom - tCursorPosition.Y);
                        if (thisFrameIndex < 0)
                            return;
                        _Markers[tMarkerIndex].frameNum = thisFrameIndex;
                        AdjustMarker();

                        tIndex_i = 460 * (tCursorPosition.X - _SpecRect.Left) / (_SpecRect.Width);
                        tFreq_i = _Markers[tMarkerIndex].pointFrame.measPara.startFreq + (tIndex_i * _Markers[tMarkerIndex].pointFrame.measPara.freqSpan) / 460.0;
                        _Markers[tMarkerIndex].freq = tFreq_i;

                        AdjustMarker();
                    }
                    else
                    {
                        if ((tCursorPosition.X > _TraceRect.Left) && (tCursorPosition.X < _TraceRect.Right) && (tCursorPosition.Y > _TraceRect.Top) && (tCursorPosition.Y < _TraceRect.Bottom))
                        {
                            xm = 460 * (tCursorPosition.X - _TraceRect.Left) / (_TraceRect.Width);
                            xFreq_m = _Markers[tMarkerIndex].pointFrame.measPara.startFreq + (xm * _Markers[tMarkerIndex].pointFrame.measPara.freqSpan) / 460.0;
                            _Markers[tMarkerIndex].freq = xFreq_m;
                            AdjustMarker();
                        }
                        else
                        {
                            return;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Arrow keys to control the maker
        /// </summary>
        /// <param name="tDirection">key direction</param>
        public void SpecMouseWheel(eSpecView tDirection)
        {
            // Goes through the SpecView setter so that scrolling also anchors the markers again.
            SpecView = tDirection;
        }

        /// <summary>
        /// Eyes the current trace through the marker for data recording
        /// </summary>
        /// <param name="tMarkerIndex">tracking marker number</param>
        /// <param name="tfileName">record file name</param>
        /// <param name="tHeaderFlag">record file header identifies</param>
        public void CaptureMarkerTrace(int tMarkerIndex, string tfileName, bool tHeaderFlag)
        {
            // Builds an 8-column table and writes it as ASCII. Every cell is followed by a comma,
            // including the last one, and each row ends with a bare "\n".
            System.Data.DataTable tDataTable = new System.Data.DataTable();
            int colN = 8;  //Field number
            int index = -1;
            for (int i = 0; i < colN; i++)
            {
                tDataTable.Columns.Add();
            }
            // The optional header adds five rows before the data: a title row, an empty row, a row
            // with frame and time, an empty row and a "Trace Data:" label row.
            if (tHeaderFlag)
            {
                tDataTable.Rows.Add(tDataTable.NewRow());
                index++;
                tDataTable.Rows[index][0] = "Marker " + (1 + tMarkerIndex).ToString() + " Trace:";

                tDataTable.Rows.Add(tDataTable.NewRow());
                index++;
                tDataTable.Rows[index][0] = "";
                tDataTable.Rows[index][1] = "";
                tDataTable.Rows[index][2] = "";
                tDataTable.Rows[index][3] = "";
                tDataTable.Rows[index][4] = "";
                tDataTable.Rows[index][5] = "";
                tDataTable.Rows[index][6] = "";
                tDataTable.Rows[index][7] = "";
                tDataTable.Rows.Add(tDataTable.NewRow());
                index++;
                tDataTable.Rows[index][0] = "Frame Number:";
                tDataTable.Rows[index][1] = _Markers[tMarkerIndex].frameNum.ToString();
                tDataTable.Rows[index][2] = "Measured Time:";
                // The time fields are printed in hex because TransTime stores each decimal field
                // with its digits as hex digits. For example, minute 59 is held as 0x59, and "x2"
                // prints it back as "59".
                tDataTable.Rows[index][3] = _Markers[tMarkerIndex].absTime.hour.ToString("x2") + ":" + _Markers[tMarkerIndex].absTime.minute.ToString("x2") + ":" + _Markers[tMarkerIndex].absTime.second.ToString("x2") + " " + _Markers[tMarkerIndex].absTime.month.ToString("x2") + "." + _Markers[tMarkerIndex].absTime.date.ToString("x2") + "." + _Markers[tMarkerIndex].absTime.year.ToString("x4");
                tDataTable.Rows[index][4] = "Time:";
                tDataTable.Rows[index][5] = (_Markers[tMarkerIndex].time).ToString();
                tDataTable.Rows.Add(tDataTable.NewRow());
                index++;
                tDataTable.Rows.Add(tDataTable.NewRow());
                index++;
                tDataTable.Rows[index][0] = "Trace Data:";
            }

            // The step is span / 460, so row 0 holds the start and the 461st row holds the stop.
            // Frequencies are rounded to whole hertz and levels to two decimals.
            double tfreqPoint = _Markers[tMarkerIndex].pointFrame.measPara.freqSpan / 460.0;
            for (int i = 0; i < 461; i++)
            {
                tDataTable.Rows.Add(tDataTable.NewRow());
                index++;
                tDataTable.Rows[index][0] = (_Markers[tMarkerIndex].pointFrame.measPara.startFreq + i * tfreqPoint).ToString("0");
                tDataTable.Rows[index][1] = (_Markers[tMarkerIndex].pointFrame.measValue[i]).ToString("0.00");
            }
            // The last row's frequency is written again as start plus span taken straight from the
            // frame, instead of start plus 460 steps.
            tDataTable.Rows[index][0] = (_Markers[tMarkerIndex].pointFrame.measPara.startFreq + _Markers[tMarkerIndex].pointFrame.measPara.freqSpan).ToString("0");

            BinaryWriter _SW;
            try
            {
                // FileMode.Create replaces any existing file. FileShare.Read lets other readers
                // open it while it is being written. If the open fails, a message is shown and
                // nothing is written.
                _SW = new BinaryWriter(new FileStream(tfileName,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.Read));
            }
            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                tDataTable.Dispose();
                return;
            }
            try
            {
                // If a write fails, the writer and table are released and the partly written file
                // stays on disk.
                for (int i = 0; i < tDataTable.Rows.Count; i++)
                {
                    for (int j = 0; j < colN; j++)
                    {
                        _SW.Write(Encoding.ASCII.GetBytes(tDataTable.Rows[i][j].ToString()));
                        _SW.Write(Encoding.ASCII.GetBytes(","));
                    }
                    _SW.Write(Encoding.ASCII.GetBytes("\n"));
                }
            }
            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                tDataTable.Dispose();
                _SW.Close();
                return;
            }
            _SW.Close();
            tDataTable.Dispose();
        }
        #endregion


        #endregion //Agilent Code

        #region private Method
        private void AssignRegion()
        {
            Rectangle tMainRect = new Rectangle(0, 0, 0, 0);
            Rectangle tGraph1 = new Rectangle(0, 0, 0, 0);
            Rectangle tMarkerRect = new Rectangle(0, 0, 0, 0);

            // The main area has a 5-pixel margin, leaves a 190-pixel strip on the right, and
            // leaves 45 pixels at the bottom: a 10-pixel margin, the 30-pixel marker bar and a
            // 5-pixel gap.
            tMainRect.X = _DisplayRect.X + 5;
            tMainRect.Y = _DisplayRect.Y + 5;
            tMainRect.Width = _DisplayRect.Width - 10 - 190 ;

            // Example with an 800×600 display at the origin: the main area is at (5, 5) and 600
            // wide, and 555 high for a single view. For SpecAndTrace it is 555 / 2 + 20 = 297
            // high, using integer division.
            switch (_viewType)
            {
                case eSpecViewType.SpecOnly:
                    tMainRect.Height = _DisplayRect.Height - 10 - 30 - 5;
                    break;
                case eSpecViewType.TraceOnly:
                    tMainRect.Height = _DisplayRect.Height - 10 - 30 - 5;
                    break;
                case eSpecViewType.SpecAndTrace:
                    tMainRect.Height = (_DisplayRect.Height - 10 - 30 - 5) / 2 + 20;
                    break;
            }
            // The marker bar is 30 pixels high, starts 40 pixels above the display's bottom edge
            // and is as wide as the main area.
            tMarkerRect.X = _DisplayRect.X + 5;
            tMarkerRect.Y = _DisplayRect.Bottom - 10 - 30;
            tMarkerRect.Width = _DisplayRect.Width - 10- 190;
            tMarkerRect.Height = 30;


            // The grid is set to the single layout before the switch, so graph 0 gets the whole
            // main area and the other three are hidden, whatever GraphGrid was assigned.
            _GraphGrid = eMonitorGrid.FixedSingle;

            //Allocate View 1,2,3,4 picture position
            switch (_GraphGrid)
            {
                case eMonitorGrid.FixedSingle:
                    _Graphs[0].Visible = true;
                    _Graphs[1].Visible = false;
                    _Graphs[2].Visible = false;
                    _Graphs[3].Visible = false;
                    _Graphs[0].GraphRect = tMainRect;

                    break;
                // The split layouts separate graphs by an 8-pixel gap. Each part is half the size
                // minus 4, so two parts plus the gap fill the area. Example: width 600 gives 296 +
                // 8 + 296.
                case eMonitorGrid.Fixed1C2R:
                    _Graphs[0].Visible = true;
                    _Graphs[1].Visible = true;
                    _Graphs[2].Visible = false;
                    _Graphs[3].Visible = false;
                    tGraph1.Width = tMainRect.Width;
                    tGraph1.Height = tMainRect.Height / 2 - 4;
                    tGraph1.X = tMainRect.X;
                    tGraph1.Y = tMainRect.Y;
                    _Graphs[0].GraphRect = tGraph1;
                    tGraph1.Y = tGraph1.Bottom + 8;
                    _Graphs[1].GraphRect = tGraph1;
                    break;
                case eMonitorGrid.Fixed2C1R:
                    _Graphs[0].Visible = true;
                    _Graphs[1].Visible = true;
                    _Graphs[2].Visible = false;
                    _Graphs[3].Visible = false;
                    tGraph1.Width = tMainRect.Width / 2 - 4;
                    tGraph1.Height = tMainRect.Height;
                    tGraph1.X = tMainRect.X;
                    tGraph1.Y = tMainRect.Y;
                    _Graphs[0].GraphRect = tGraph1;
                    tGraph1.X = tGraph1.Right + 8;
                    _Graphs[1].GraphRect = tGraph1;
                    break;
                // In the 2×2 layout graph 0 is top-left, 1 is top-right, 3 is bottom-right and 2
                // is bottom-left.
                case eMonitorGrid.Fixed2C2R:
                    _Graphs[0].Visible = true;
                    _Graphs[1].Visible = true;
                    _Graphs[2].Visible = true;
                    _Graphs[3].Visible = true;
                    tGraph1.Width = tMainRect.Width / 2 - 4;
                    tGraph1.Height = tMainRect.Height / 2 - 4;
                    tGraph1.X = tMainRect.X;
                    tGraph1.Y = tMainRect.Y;
                    _Graphs[0].GraphRect = tGraph1;
                    tGraph1.X = tGraph1.Right + 8;
                    _Graphs[1].GraphRect = tGraph1;
                    tGraph1.Y = tGraph1.Bottom + 8;
                    _Graphs[3].GraphRect = tGraph1;
                    tGraph1.X = tMainRect.X;
                    _Graphs[2].GraphRect = tGraph1;
                    break;
            }

            _MarkerView.MarkerRect = tMarkerRect;
        }

        /// <summary>
        /// Hands the first graph the trace array and the spectrogram. ThreadComm, the playback loop
        /// and PlayBackStop call it after each frame change.
        /// </summary>
        private void AdjustTrace()
        {
            //View and trace matching
            _Graphs[0].TracesData = _Traces;
            _Graphs[0].Spectro = _SpectrogramPara;
        }

        private void AdjustPara()
        {
            // All four graphs and the marker view get the same instrument settings. ThreadComm
            // calls this after every basic-settings reply.
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].SpePara = _SpePara;
            }
            _MarkerView.SpePara = _SpePara;
        }


        /// <summary>
        /// Resets the display options of every graph: all traces and markers visible, and all 42
        /// label slots hidden and not special. Only the constructor calls it.
        /// </summary>
        private void AdjustGraphPara()
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                for (int j = 0; j < _TRACEN_NUM; j++)
                {
                    _GraphPara[i]._TraceVisible[j] = true;
                }
                for (int j = 0; j < _MARKER_NUM; j++)
                {
                    _GraphPara[i]._MarkerVisible[j] = true;
                }
                for (int j = 0; j < 42; j++)
                {
                    _GraphPara[i]._LableSpecialflag[j] = false;
                    _GraphPara[i]._LableVisible[j] = false;
                }
                _Graphs[i].GraphPara = _GraphPara[i];
            }
        }

        private void AdjustTracePara()
        {
            //View and trace parameters Adaptation
            _Graphs[0].TrcPara = _TrcPara;
        }

        /// <summary>
        /// Recomputes every active marker from the frame it points to, then publishes the marker
        /// array to the first graph and the marker view. Almost every method that moves a marker or
        /// adds a frame ends by calling it.
        /// </summary>
        private void AdjustMarker()
        {

            try
            {
                for (int i = 0; i < _MARKER_NUM; i++)
                {
                    // Only markers in state 1 with a frame index of 0 or more are recomputed, and
                    // only while at least one frame exists. A marker reset to −1 by reInitMeas or
                    // playback keeps its old values until a frame arrives.
                    if ((1 == _Markers[i].stateFlag) && (_SpectrogramPara.frameCount > 0) && _Markers[i].frameNum >= 0)
                    {
                        _Markers[i].pointFrame = (cSPEFramePara)_SpectrogramPara.frame[_Markers[i].frameNum];
                        _Markers[i].absTime = _Markers[i].pointFrame.absTime;
                        _Markers[i].time = _Markers[i].pointFrame.measTime;
                        // The frequency becomes an index by truncation, and results outside 0 to
                        // 460 are moved to the nearest end. Example: start 1 GHz, span 460 MHz,
                        // frequency 1.1005 GHz gives 460 × 100.5 MHz / 460 MHz = 100.5, which
                        // truncates to 100.
                        _Markers[i].xindex = (int)(460.0 * (_Markers[i].freq - _Markers[i].pointFrame.measPara.startFreq) / _Markers[i].pointFrame.measPara.freqSpan);
                        if (_Markers[i].xindex < 0)
                        {
                            _Markers[i].xindex = 0;
                        }
                        if (_Markers[i].xindex > 460)
                        {
                            _Markers[i].xindex = 460;
                        }

                        // The frequency is snapped back onto the chosen point, so the stored
                        // frequency, index and level always agree. The level is read from that
                        // point of the frame.
                        _Markers[i].freq = _Markers[i].pointFrame.measPara.startFreq + (_Markers[i].xindex * _Markers[i].pointFrame.measPara.freqSpan) / 460.0;
                        _Markers[i].value = _Markers[i].pointFrame.measValue[_Markers[i].xindex];
                    }
                }
                // These calls are inside the try, so an exception such as a frame index past the
                // end of the list skips publishing as well as the remaining markers.
                _Graphs[0].MarkersData = _Markers;
                _MarkerView.MarkersData = _Markers;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Read the *.SPE format file data
        /// </summary>
        /// <param name="tFilePath">files path</param>
        private void ReadDataFromFile(string tFilePath)
        {
            BinaryReader _SR = null;
            try
            {
                // FileShare.None keeps other openers out while the file is read. The layout uses
                // fixed offsets: instrument settings at 256, spectrogram settings at 512, trace
                // settings at 768 and frames at 1024.
                _SR = new BinaryReader(new FileStream(tFilePath,
                                            FileMode.Open,
                                            FileAccess.Read,
                                            FileShare.None));
                _SR.BaseStream.Position = 256;
                // The file stores one trace-half byte, and it is copied to all four traces.
                _TrcPara[0]._TraceHalf = _SR.ReadByte();
                _TrcPara[1]._TraceHalf = _TrcPara[0]._TraceHalf;
                _TrcPara[2]._TraceHalf = _TrcPara[0]._TraceHalf;
                _TrcPara[3]._TraceHalf = _TrcPara[0]._TraceHalf;
                _SR.BaseStream.Position += 3;
                _SpePara.RefLevel = _SR.ReadDouble();
                _SpePara.RefLeveldBm = _SpePara.RefLevel;
                _SpePara.RefOffset = _SR.ReadDouble();
                // RefLeveldBm keeps the stored level and RefLevel adds the offset to it. No unit
                // conversion is done here, unlike the live basic-settings reply.
                _SpePara.RefLevel += _SpePara.RefOffset;
                _SpePara.CenterFreq = _SR.ReadDouble();
                _SpePara.CenterFreqStep = _SR.ReadDouble();
                _SpePara.Span = _SR.ReadDouble();
                _SpePara.StartFreq = _SR.ReadDouble();
                _SpePara.EndFreq = _SR.ReadDouble();
                // Eight bytes between the end frequency and VBW are skipped unread.
                _SR.BaseStream.Position += 8;
                _SpePara.VBW = _SR.ReadDouble();
                _SpePara.RBW = _SR.ReadDouble();
                _SpePara.SwpTime = _SR.ReadDouble();
                _SpePara.VBWrbm = _SR.ReadDouble();
                _SR.BaseStream.Position += 8;
                _SpePara.flag_Atten = _SR.ReadByte();
                _SpePara.flag_PreAmp = _SR.ReadByte();
                _SpePara.flag_Scale = _SR.ReadByte();
                _SpePara.flag_ScaleType = _SR.ReadByte();
                _SpePara.value_Atten = _SR.ReadByte();
                _SR.BaseStream.Position += 2;
                _SpePara.flag_RBW = _SR.ReadByte();
                _SpePara.flag_VBW = _SR.ReadByte();
                _SpePara.flag_BW = _SR.ReadByte();
                _SR.BaseStream.Position += 1;
                _SpePara.flag_SwpTime = _SR.ReadByte();
                _SpePara.flag_Swp = _SR.ReadByte();
                _SpePara.flag_FastSwp = _SR.ReadByte();
                _SR.BaseStream.Position += 1;
                _SpePara.flag_Average = _SR.ReadByte();
                _SpePara.flag_AM = _SR.ReadByte();
                _SpePara.flag_FM = _SR.ReadByte();
                _SpePara.flag_ExtIn = _SR.ReadByte();
                _SR.BaseStream.Position += 3;

                // Zero-span fields: two flag bytes, a 2-byte trigger position and an 8-byte
                // trigger value.
                _SpePara.Span0_ETrg = _SR.ReadByte();
                _SpePara.Span0_Mode = _SR.ReadByte();
                _SpePara.Span0_VtrgX = _SR.ReadUInt16();
                _SpePara.Span0_VtrgValue = _SR.ReadDouble();

                // Up to three optional blocks follow, each introduced by a 2-byte tag equal to
                // 0x1476. When the tag is absent, the reader steps back 2 bytes so that the next
                // check reads the same bytes. The first block skips 8 bytes and the second skips
                // 1.
                _SR.BaseStream.Position += 36;  //The first 64bytes have unused
                UInt16 tTemp = _SR.ReadUInt16();  //Extension marker check
                if (0x1476 == tTemp)
                {
                    _SR.BaseStream.Position += 8;  //Skip onlyOL Reserved1
                }
                else
                {
                    _SR.BaseStream.Position -= 2;
                }
                tTemp = _SR.ReadUInt16();  //Extension marker check
                if (0x1476 == tTemp)
                {
                    _SR.BaseStream.Position += 1;
                }
                else
                {
                    _SR.BaseStream.Position -= 2;
                }
                tTemp = _SR.ReadUInt16();  //Extension marker check, if present the PSD status flag follows
                if (0x1476 == tTemp)
                {
                    _SpePara.flag_PSD = _SR.ReadByte();  //psd read, consistent with the saved file format
                    _SpePara.flag_PSDEnable = true;
                }
                else
                {
                    // Without the third block, PSD support is switched off, and flag_PSD keeps
                    // whatever value it already had.
                    _SR.BaseStream.Position -= 2;
                    _SpePara.flag_PSDEnable = false;
                }

                // The spectrogram header holds 19 bytes of fields, then 75 bytes are skipped, so
                // the frame count is read as an Int16 at offset 606.
                _SR.BaseStream.Position = 512;
                _SpectrogramPara.runningLFlag = _SR.ReadByte();
                _SpectrogramPara.UGIntervalFlag = _SR.ReadByte();
                _SpectrogramPara.UGInterval = _SR.ReadDouble();
                _SpectrogramPara.frameSkip = _SR.ReadUInt16();
                _SpectrogramPara.paletteType = _SR.ReadByte();
                _SpectrogramPara.detectorType = _SR.ReadByte();
                _SpectrogramPara.averageFlag = _SR.ReadByte();
                _SpectrogramPara.averageNum = _SR.ReadUInt16();
                _SpectrogramPara.averageCount = _SR.ReadUInt16();
                _SR.BaseStream.Position += 75;
                _SpectrogramPara.frameCount = _SR.ReadInt16();

                // If the 16-bit count equals the same tag value, the real count follows as an
                // Int32, so files can hold more frames than an Int16 allows.
                tTemp = (ushort)_SpectrogramPara.frameCount;
                if (0x1476 == tTemp)
                {
                    _SpectrogramPara.frameCount = _SR.ReadInt32();  //Framecount return to 32 bits type 16 bits
                }

                // Each of the four trace records is 9 bytes: mode, detector, detector flag, a
                // 2-byte video average, 2 skipped bytes, the average flag and 1 skipped byte.
                _SR.BaseStream.Position = 768;
                for (int i = 0; i < _TRACEN_NUM; i++)
                {
                    _TrcPara[i]._TraceMode = _SR.ReadByte();
                    _TrcPara[i]._TraceDte = _SR.ReadByte();
                    _TrcPara[i]._TraceDteflag = _SR.ReadByte();
                    _TrcPara[i]._TraceVideoAvgValue = _SR.ReadUInt16();
                    _SR.BaseStream.Position += 2;
                    _TrcPara[i]._TraceAvgflag = _SR.ReadByte();
                    _SR.BaseStream.Position += 1;
                }

                // The frame list is emptied first, so reading another file replaces the frames
                // instead of adding to them.
                _SR.BaseStream.Position = 1024;
                _SpectrogramPara.frame.Clear();

                //判断sp文件是否存储了每一帧的Time
                UInt16 hasTimeMask = _SR.ReadUInt16();
                // A leading 2-byte value of 0x04D2 marks files whose frame records carry one extra
                // pad byte after the time stamp. Without it, the reader steps back and the first
                // frame starts at 1024.
                if (0x04D2 != hasTimeMask)
                {
                    _SR.BaseStream.Position -= 2;
                }

                // Each frame holds three doubles (relative time, start and span), a 2-byte year,
                // five 1-byte time fields, an optional pad byte and 461 floats: 1875 bytes, or
                // 1876 with the pad. No stop frequency is stored.
                for (int i = 0; i < _SpectrogramPara.frameCount; i++)
                {
                    cSPEFramePara tFrame = new cSPEFramePara();
                    tFrame.measTime = _SR.ReadDouble();
                    tFrame.measPara.startFreq = _SR.ReadDouble();
                    tFrame.measPara.freqSpan = _SR.ReadDouble();
                    tFrame.absTime.year = _SR.ReadUInt16();
                    tFrame.absTime.month = _SR.ReadByte();
                    tFrame.absTime.date = _SR.ReadByte();
                    tFrame.absTime.hour = _SR.ReadByte();
                    tFrame.absTime.minute = _SR.ReadByte();
                    tFrame.absTime.second = _SR.ReadByte();

                    //再次读入多出来的一个空字节
                    if (0x04D2 == hasTimeMask)
                    {
                        // Skips the pad byte, so the 461 levels start at the right offset.
                        _SR.BaseStream.Position += 1;
                    }
                    for (int j = 0; j < 461; j++)
                    {
                        tFrame.measValue[j] = _SR.ReadSingle();
                    }
                    _SpectrogramPara.frame.Add(tFrame);
                }
                // The file's average count becomes trace 0's count.
                _Traces[0]._AVGConut = _SpectrogramPara.averageCount;
                _SR.Close();
            }
            catch
            {
                // A short or damaged file must not stay open and locked.
                if (_SR != null)
                {
                    _SR.Close();
                }
                // Frames read before a failure stay in the list, while frameCount keeps the value
                // from the header.
                MessageBox.Show("Open file fault,check again please.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Monitor thread
        /// </summary>
        private void ThreadComm()
        {
            /* Monitor session from the queue to get the SCPI string , get through to N9340B 
             * ,The results saved to a member object variables wait for parsing processing ,Standard string is too short ,returned immediately after the race condition in a completed state
             * The query string longer , there is insufficient defined time interval between two consecutive SCPI dead
             */
            string tSCPI = "";
            string tTargetSCPI = "";
            // One reply buffer, sized to SCPI's largest frame, is reused for every "Def" reply.
            byte[] tResult = new byte[SCPI._NUM_MAXFRAMELEN];
            int tindex = -1;
            int tLen;
            byte tCMDCode;
            // The relative time of each live frame is measured from here.
            _StartTime = DateTime.Now;
            // Holds the _readFrameCount value that last produced a frame. Trace-data replies are
            // parsed only when the device frame count from the "ALL?" query has changed, so
            // reading the same sweep again adds no duplicate frame.
            int tReadFrameCount=0;

            object obj;
            while (true)
            {
                // The lock is held for the whole handling of one item. Pause, auto-save,
                // StopThread and playback therefore get it only between items.
                Monitor.Enter(tMonitorThreadComm);
                obj = _SCPIQueue.Get();
                if (null == obj)
                {
                    // The lock is released before the sleep, so Pause and the auto-save can take it
                    // while the queue is empty.
                    Monitor.Exit(tMonitorThreadComm);
                    Thread.Sleep(100);
                    continue;  //If the SCPI empty queue , this thread to leave one next time to continue to implement
                }
                tSCPI = (string)obj;
                // The first three characters choose the path, and the rest gets a newline.
                // Example: "Def:DEBug:REMote STATE" gives target "Def" and command ":DEBug:REMote
                // STATE\n".
                tTargetSCPI = tSCPI.Substring(0, 3);   //Std or Def
                tSCPI = tSCPI.Substring(3, tSCPI.Length - 3) + "\n";  //econstitutes correct SCPI
                if (tTargetSCPI == "Std")
                {
                    // "Std" commands are sent without reading a reply. Trace settings, traces and
                    // markers are then published again.
                    SCPI.StdSCPI(tSCPI, _VIDeviceID, false);
                    AdjustTracePara();
                    AdjustTrace();
                    AdjustMarker();
                }
                if (tTargetSCPI == "Def")
                {
                    // The parameter query uses QueryMeasPara, which reads a text reply. The lock
                    // is released here because continue skips the release at the end of the loop.
                    if (tSCPI == _SCPIHeader + "ALL?\n")
                    {
                        QueryMeasPara(tSCPI, _VIDeviceID);
                        Monitor.Exit(tMonitorThreadComm);
                        continue;
                    }
                    // "Def" commands return a binary reply in tResult. The success flag goes into
                    // flag_CMM, and a failed reply is not parsed.
                    _SpePara.flag_CMM = SCPI.DefSCPI(tSCPI, _VIDeviceID, ref tResult, out tLen);

                    if (_SpePara.flag_CMM)
                    {
                        // The payload starts at byte 29 for every function code. The offset is set
                        // again for each reply because trace-data parsing moves it forward.
                        tindex = 29;
                        try
                        {
                            // The function code chooses the layout. A code that matches no case
                            // leaves all state as it was.
                            tCMDCode = tResult[SCPI._INDEX_FUNCODE];
                            switch (tCMDCode)
                            {
                                // Basic-settings layout relative to the payload start: 15 flag
                                // bytes at +0 to +14, nine doubles at +15 to +95 in 8-byte steps,
                                // four bytes at +103 to +106, zero-span fields at +107 to +118 and
                                // the overload byte at +119.
                                case (byte)DEFSCPICODE_INSTRUMENT.DEFSCPICODE_BASIC:
                                    _SpePara.flag_Atten = tResult[tindex];
                                    _SpePara.flag_PreAmp = tResult[tindex + 1];
                                    _SpePara.flag_Scale = tResult[tindex + 2];
                                    _SpePara.flag_ScaleType = tResult[tindex + 3];
                                    _SpePara.value_Atten = tResult[tindex + 4];
                                    _SpePara.flag_RBW = tResult[tindex + 5];
                                    _SpePara.flag_VBW = tResult[tindex + 6];
                                    _SpePara.flag_BW = tResult[tindex + 7];
                                    _SpePara.flag_SwpTime = tResult[tindex + 8];
                                    _SpePara.flag_Swp = tResult[tindex + 9];
                                    _SpePara.flag_FastSwp = tResult[tindex + 10];
                                    _SpePara.flag_Average = tResult[tindex + 11];
                                    _SpePara.flag_AM = tResult[tindex + 12];
                                    _SpePara.flag_FM = tResult[tindex + 13];
                                    _SpePara.flag_ExtIn = tResult[tindex + 14];
                                    _SpePara.RefLevel = BitConverter.ToDouble(tResult, tindex + 15);
                                    _SpePara.RefOffset = BitConverter.ToDouble(tResult, tindex + 23);

                                    _SpePara.CenterFreq = BitConverter.ToDouble(tResult, tindex + 31);
                                    _SpePara.CenterFreqStep = BitConverter.ToDouble(tResult, tindex + 39);
                                    _SpePara.Span = BitConverter.ToDouble(tResult, tindex + 47);
                                    _SpePara.StartFreq = BitConverter.ToDouble(tResult, tindex + 55);
                                    _SpePara.EndFreq = BitConverter.ToDouble(tResult, tindex + 63);
                                    _SpePara.VBW = BitConverter.ToDouble(tResult, tindex + 71);
                                    _SpePara.RBW = BitConverter.ToDouble(tResult, tindex + 79);
                                    _SpePara.SwpTime = BitConverter.ToDouble(tResult, tindex + 87);
                                    _SpePara.VBWrbm = BitConverter.ToDouble(tResult, tindex + 95);
                                    _SpePara.flag_UnCal = tResult[tindex + 103];
                                    _SpePara.flag_FFT = tResult[tindex + 104];
                                    _SpePara.flag_YLog = tResult[tindex + 105];
                                    _SpePara.flag_YLin = tResult[tindex + 106];
                                    // The display unit comes from the log-unit byte when the scale
                                    // type is 0, otherwise from the linear-unit byte.
                                    if (_SpePara.flag_ScaleType == 0)
                                    {
                                        _SpePara.CYUnit = (EDATAUNIT)_SpePara.flag_YLog;
                                    }
                                    else
                                    {
                                        _SpePara.CYUnit = (EDATAUNIT)_SpePara.flag_YLin;
                                    }
                                    _SpePara.Span0_ETrg = tResult[tindex + 107];
                                    _SpePara.Span0_Mode = tResult[tindex + 108];
                                    _SpePara.Span0_VtrgX = BitConverter.ToUInt16(tResult, tindex + 109);
                                    _SpePara.Span0_VtrgValue = BitConverter.ToDouble(tResult, tindex + 111);

                                    _SpePara.flag_OL = tResult[tindex + 119];
                                    // The PSD byte at +120 is read only when device info reported
                                    // PSD support. Otherwise PSD is forced off.
                                    if (_SpePara.flag_PSDEnable)
                                    {
                                        _SpePara.flag_PSD = tResult[tindex + 120];
                                    }
                                    else
                                    {
                                        _SpePara.flag_PSD = 0;
                                    }

                                    // RefLeveldBm keeps the raw dBm value. RefLevel shows the
                                    // level plus offset, converted to the current display unit.
                                    // AdjustPara then pushes the settings to every graph.
                                    _SpePara.RefLeveldBm = _SpePara.RefLevel;
                                    _SpePara.RefLevel = CDATACOVER.ConverUnitValue(_SpePara.RefLevel + _SpePara.RefOffset, EDATAUNIT.dBm, _SpePara.CYUnit);

                                    AdjustPara();
                                    break;
                                // Trace-settings layout: byte +0 is a half flag shared by all
                                // traces, then one 6-byte block per trace at +1, +7, +13 and +19
                                // holding mode, detector, detector flag, a 2-byte video average
                                // and the average flag.
                                case (byte)DEFSCPICODE_INSTRUMENT.DEFSCPICODE_TRACE:
                                    _TrcPara[0]._TraceHalf = tResult[tindex];
                                    _TrcPara[0]._TraceMode = tResult[tindex + 1];
                                    _TrcPara[0]._TraceDte = tResult[tindex + 2];
                                    _TrcPara[0]._TraceDteflag = tResult[tindex + 3];
                                    _TrcPara[0]._TraceVideoAvgValue = BitConverter.ToUInt16(tResult, tindex + 4);
                                    _TrcPara[0]._TraceAvgflag = tResult[tindex + 6];
                                    _TrcPara[1]._TraceHalf = tResult[tindex];
                                    _TrcPara[1]._TraceMode = tResult[tindex + 7];
                                    _TrcPara[1]._TraceDte = tResult[tindex + 8];
                                    _TrcPara[1]._TraceDteflag = tResult[tindex + 9];
                                    _TrcPara[1]._TraceVideoAvgValue = BitConverter.ToUInt16(tResult, tindex + 10);
                                    _TrcPara[1]._TraceAvgflag = tResult[tindex + 12];
                                    _TrcPara[2]._TraceHalf = tResult[tindex];
                                    _TrcPara[2]._TraceMode = tResult[tindex + 13];
                                    _TrcPara[2]._TraceDte = tResult[tindex + 14];
                                    _TrcPara[2]._TraceDteflag = tResult[tindex + 15];
                                    _TrcPara[2]._TraceVideoAvgValue = BitConverter.ToUInt16(tResult, tindex + 16);
                                    _TrcPara[2]._TraceAvgflag = tResult[tindex + 18];
                                    _TrcPara[3]._TraceHalf = tResult[tindex];
                                    _TrcPara[3]._TraceMode = tResult[tindex + 19];
                                    _TrcPara[3]._TraceDte = tResult[tindex + 20];
                                    _TrcPara[3]._TraceDteflag = tResult[tindex + 21];
                                    _TrcPara[3]._TraceVideoAvgValue = BitConverter.ToUInt16(tResult, tindex + 22);
                                    _TrcPara[3]._TraceAvgflag = tResult[tindex + 24];
                                    AdjustTracePara();
                                    break;
                                case (byte)DEFSCPICODE_INSTRUMENT.DEFSCPICODE_TRACEDATA:
                                    if (tReadFrameCount != _readFrameCount)
                                    {
                                        tReadFrameCount = _readFrameCount;
                                        // Byte +1 chooses one of the four traces. A 10-byte header
                                        // is followed by 461 records of 14 bytes each (double x,
                                        // float level, UInt16 pixel), 6464 bytes from the payload
                                        // start in all. A trace number above 3 throws and the
                                        // reply is dropped.
                                        byte tn = tResult[tindex + 1];

                                        _TrcPara[tn]._TraceHalf = tResult[tindex];
                                        _TrcPara[tn]._TraceMode = tResult[tindex + 2];
                                        _TrcPara[tn]._TraceDte = tResult[tindex + 3];
                                        _TrcPara[tn]._TraceDteflag = tResult[tindex + 4];
                                        _TrcPara[tn]._TraceVideoAvgValue = BitConverter.ToUInt16(tResult, tindex + 5);

                                        _Traces[tn]._AVGConut = BitConverter.ToUInt16(tResult, tindex + 7);
                                        // The spectrogram's average count always comes from trace
                                        // 0's stored count, whichever trace this reply filled.
                                        _SpectrogramPara.averageCount = (UInt16)_Traces[0]._AVGConut;
                                        _TrcPara[tn]._TraceAvgflag = tResult[tindex + 9];

                                        tindex += 10;
                                        // A frame is built from every trace-data reply, but it is
                                        // appended only when the reply is for trace 0.
                                        cSPEFramePara gFrame = new cSPEFramePara();
                                        for (int i = 0; i < 461; i++)
                                        {
                                            _Traces[tn]._TraceXData[i] = BitConverter.ToDouble(tResult, tindex);	//The horizontal axis of the data grid
                                            tindex += 8;
                                            _Traces[tn]._TraceYData[i] = BitConverter.ToSingle(tResult, tindex);	//data level the grid
                                            tindex += 4;
                                            _Traces[tn]._TraceXY[i] = BitConverter.ToUInt16(tResult, tindex);
                                            tindex += 2;
                                            gFrame.measValue[i] = _Traces[tn]._TraceYData[i];
                                        }

                                        if (tn == 0)
                                        {
                                            // The frame's relative time is counted from
                                            // _StartTime. Its absolute time is the current clock
                                            // converted by TransTime. Start and stop come from the
                                            // first and last x values, and the span is their
                                            // difference.
                                            System.DateTime endTime = DateTime.Now;
                                            TimeSpan tTimeSpan = endTime - _StartTime;
                                            gFrame.measTime = tTimeSpan.TotalSeconds;
                                            gFrame.absTime = TransTime(endTime);
                                            gFrame.measPara.startFreq = _Traces[tn]._TraceXData[0];
                                            gFrame.measPara.stopFreq = _Traces[tn]._TraceXData[460];
                                            gFrame.measPara.freqSpan = gFrame.measPara.stopFreq - gFrame.measPara.startFreq;
                                            _SpectrogramPara.frameCount++;
                                            _SpectrogramPara.frame.Add(gFrame);
                                            // Once the cap is exceeded the oldest frame is
                                            // dropped. Marker indexes are left alone, because the
                                            // removal already shifts every frame down by one.
                                            // While below the cap, active markers are moved up by
                                            // one instead. Either way, a marker keeps the same
                                            // distance from the newest frame.
                                            if (_SpectrogramPara.frameCount > MAXMONITORFRAME)
                                            {
                                                _SpectrogramPara.frameCount--;
                                                _SpectrogramPara.frame.RemoveAt(0);
                                            }
                                            else
                                            {
                                                //帧计数加1
                                                for (int i = 0; i < _MARKER_NUM; i++)
                                                {
                                                    // A marker at −1 becomes 0 with the first frame and
                                                    // from then on follows the list.
                                                    if (1 == _Markers[i].stateFlag)
                                                    {
                                                        _Markers[i].frameNum++;
                                                    }
                                                }
                                            }
                                            // The newest frame becomes the last displayed one, so
                                            // the view follows live data.
                                            _Graphs[0].LastDispFrameIndex = _SpectrogramPara.frameCount - 1;
                                            AdjustTracePara();
                                            AdjustTrace();
                                            AdjustMarker();
                                        }
                                    }
                                    break;
                            }
                        }
                        catch
                        {
                            // Any exception while parsing drops the reply, releases the lock and
                            // goes on with the next item.
                            Monitor.Exit(tMonitorThreadComm);
                            continue;
                        }
                    }
                }
                Monitor.Exit(tMonitorThreadComm);
            }
        }

        /// <summary>
        /// Query wire Thread
        /// </summary>
        private void ThreadSCPI()
        {
            while (true)
            {
                // Every 400 ms the same four queries are added. The parameter query comes first,
                // so _readFrameCount is updated before the trace data of the same round is
                // checked.
                _SCPIQueue.Insert("Def" + _SCPIHeader + "ALL?");
                _SCPIQueue.Insert("Def:DEBug:REMote TRACe1");
                _SCPIQueue.Insert("Def:DEBug:REMote STATE");
                _SCPIQueue.Insert("Def:DEBug:REMote PTRACe");
                Thread.Sleep(400);
            }
        }

        /// <summary>
        /// Auto save Thread
        /// </summary>
        private void TreadAutoSave()
        {
            while (true)
            {
                // Every 500 ms the method for the chosen mode is called; each one decides for
                // itself whether a save is due.
                if (_SaveFilePara.autoSaveFlag)
                {
                    switch (_SaveFilePara.autoSaveType)
                    {
                        case eSaveType.FrameNumSave:
                            this.FrameAutoSave();
                            break;
                        case eSaveType.TimeSpanSave:
                            this.TimeSpanAutoSave();
                            break;
                        case eSaveType.TimePointSave:
                            this.DateTimeAutoSave();
                            break;
                    }
                }
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Thread trajectory playback
        /// </summary>
        private void ThreadPalyback()
        {
            // The snapshot is taken once when the thread starts, so frames that arrive later are
            // not part of the playback.
            this._SpectrogramParaBackup = _SpectrogramPara.Clone();

            while (true)
            {
                // Each pass starts again from an empty list with markers at −1. Active markers
                // move up by one with each frame, so they sit on the newest replayed frame.
                _SpectrogramPara.frameCount = 0;
                _SpectrogramPara.frame.Clear();
                for (int i = 0; i < _MARKER_NUM; i++)
                {
                    _Markers[i].frameNum = -1;
                }

                for (int i = 0; i < _SpectrogramParaBackup.frame.Count; i++)
                {
                    // Each frame is added and published while the lock is held. The sleep comes
                    // after the lock is released, so other code can take the lock between frames.
                    Monitor.Enter(tMonitorThreadComm);

                    Console.WriteLine("Thread Playback");
                    cSPEFramePara tFrame=new cSPEFramePara();
                    tFrame=(cSPEFramePara)_SpectrogramParaBackup.frame[i];
                    _SpectrogramPara.frameCount++;
                    _SpectrogramPara.frame.Add(tFrame);

                    for (int j = 0; j < _MARKER_NUM; j++)
                    {
                        if (1 == _Markers[j].stateFlag)
                        {
                            _Markers[j].frameNum++;
                        }
                    }
                    _Graphs[0].LastDispFrameIndex = _SpectrogramPara.frameCount - 1;
                    AdjustTracePara();
                    AdjustTrace();
                    AdjustMarker();

                    Monitor.Exit(tMonitorThreadComm);

                    Thread.Sleep(_PlaybackInterval);
                }
            }
        }

        /// <summary>
        /// Playback mode play button
        /// </summary>
        public void PlayBackPlay()
        {
            // A new thread is created on each play, and it does not have IsBackground set, unlike
            // the monitor threads.
            _ThreadPlayback = new Thread(new ThreadStart(ThreadPalyback));
            _ThreadPlayback.Start();

            _Graphs[0].PlaybackInf = "Playback ...";
            _PlaybackFlag = true;
        }

        /// <summary>
        /// Trajectory playback pause button
        /// </summary>
        public void PlayBackPause()
        {
            _ThreadPlayback.Suspend();
            _Graphs[0].PlaybackInf = "Playback Paused";
        }

        /// <summary>
        /// Restore trajectory playback
        /// </summary>
        public void PlayBackContinue()
        {
            // Resumes the playback thread exactly where it was suspended.
            _ThreadPlayback.Resume();
            _Graphs[0].PlaybackInf = "Playback ...";
        }

        /// <summary>
        /// Stop playback
        /// </summary>
        public void PlayBackStop()
        {
            // Abort cannot act on a suspended thread, so a paused playback is resumed first. A
            // thread paused while sleeping also carries WaitSleepJoin, so the Suspended bits are tested.
            if (0 != (_ThreadPlayback.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)))
            {
                _ThreadPlayback.Resume();
            }

            // Abort followed by Join waits until the playback thread has really ended before the
            // frame list is rebuilt.
            if (_ThreadPlayback.ThreadState != ThreadState.Stopped)
            {
                _ThreadPlayback.Abort();
                _ThreadPlayback.Join();
            }


            // Restores every frame from the snapshot, so after a stop the whole recording is
            // shown, whichever pass or frame playback had reached.
            _SpectrogramPara.frameCount = 0;
            _SpectrogramPara.frame.Clear();

            for (int i = 0; i < _SpectrogramParaBackup.frame.Count; i++)
            {
                cSPEFramePara tFrame = new cSPEFramePara();
                tFrame = (cSPEFramePara)_SpectrogramParaBackup.frame[i];
                _SpectrogramPara.frameCount++;
                _SpectrogramPara.frame.Add(tFrame);
            }

            _Graphs[0].LastDispFrameIndex = _SpectrogramPara.frameCount - 1;

            // Active markers go to the last frame through SetMarkFrame, which in file mode also
            // scrolls the view there.
            for (int j = 0; j < _MARKER_NUM; j++)
            {
                if (1 == _Markers[j].stateFlag)
                {
                    SetMarkFrame(j, _SpectrogramPara.frameCount-1);
                }
            }

            AdjustTracePara();
            AdjustTrace();
            AdjustMarker();

            _Graphs[0].PlaybackInf = "";
            _PlaybackFlag = false;
        }



        #endregion //private Method


        public bool OnPaint(Graphics tCanvas)
        {
            try
            {
                using (SolidBrush tBrush = new SolidBrush(Color.Black))
                {
                    // The whole display area is cleared to black before any graph draws.
                    tCanvas.FillRectangle(tBrush, _DisplayRect);
                }

                // Only graph 0 is painted. A false result from it or from the marker view, or any
                // exception, makes OnPaint return false.
                for (int i = 0; i < 1; i++)
                {
                    if (!_Graphs[i].OnPaint(tCanvas))
                        return false;
                }
                if (!_MarkerView.OnPaint(tCanvas))
                {
                    return false;
                }

                // The spectrogram rectangle is cached after each paint, and CapturePage uses it to
                // decide how many older frames to keep.
                _SpecRect = _Graphs[0].SpecRect;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            // Mouse and click events go to all four graphs, including hidden ones.
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].OnMouseMove(e);
            }
        }

        /// <summary>
        /// Dual Click
        /// </summary>
        public void OnDoubleClick()
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].OnDoubleClick();
            }
        }

        /// <summary>
        /// Click
        /// </summary>
        public void OnClick()
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].OnClick();
            }
        }

        /// <summary>
        /// Continue scanning
        /// </summary>
        public void Run()
        {
            try
            {
                // The queue is opened before the threads resume, so the query thread can insert at
                // once. Resume throws for a thread that is not suspended, and the catch then skips
                // the remaining calls; the auto-save thread is resumed last so that its own call
                // from a failed save does not block the other two.
                _SCPIQueue.Insertable = true;
                _ThreadComm.Resume();
                _ThreadSCPI.Resume();
                _ThreadAutoSave.Resume();
            }
            catch { }
        }
        /// <summary>
        /// Pause scanning
        /// </summary>
        public void Pause()
        {
            // The comm thread is suspended while this thread holds the lock, so it stops either
            // waiting for the lock or sleeping on an empty queue, never in the middle of a reply.
            try
            {
                _SCPIQueue.Insertable = false;      //Stop feeding the SCPI queue
                Monitor.Enter(tMonitorThreadComm);  //Wait until the current SCPI has been handled
                _ThreadComm.Suspend();              //Pause the monitor
                Monitor.Exit(tMonitorThreadComm);
                _ThreadSCPI.Suspend();              //Pause the query thread SCPI
                _ThreadAutoSave.Suspend();
            }
            catch { }
        }

        //Insert SCPI Queue
        public void InsertSCPI(object SCPI)
        {
            // Items need a "Std" or "Def" prefix, which ThreadComm strips. Items shorter than
            // three characters cannot be split.
            _SCPIQueue.Insert(SCPI);
        }

        public bool TryMonitorComm()
        {
            // Waits up to 500 ms for the comm lock. After a true result, the same thread must call
            // ExitMonitorComm, because Monitor locks belong to the thread that took them.
            return Monitor.TryEnter(tMonitorThreadComm, 500);
        }

        public void ExitMonitorComm()
        {
            try
            {
                // Exiting a lock this thread does not hold throws, and the exception is ignored
                // here.
                Monitor.Exit(tMonitorThreadComm);
            }
            catch { }
        }

        public virtual void Dispose()
        {

            try
            {
                // Only live mode owns threads and VISA handles, so a monitor built from a file
                // does nothing here.
                if (_flag_Monitor == true)
                {
                    // Abort fails on suspended threads, so a paused monitor is resumed first.
                    if (false == _SCPIQueue.Insertable)
                    {
                        this.Run();
                    }
                    // The query thread is stopped before the comm thread, and both stop before the
                    // VISA handles are closed and the instrument entry is removed. The auto-save
                    // thread is aborted last. Any exception ends the sequence silently.
                    _ThreadSCPI.Abort();
                    _ThreadComm.Abort();
                    
                    VI.CloseResMag(_VIDeviceID);
                    VI.CloseInstrument(_VIResMag);
                    cInstrument.RemoveIST(_VIDeviceAddress);
                    _ThreadAutoSave.Abort();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Export file data to CSV format
        /// </summary>
        /// <returns></returns>
        public bool ExportDateCSV()
        {
            string tFileName = ""; 
            bool tHeaderFlag = true;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "CSV Text (*.CSV)|*.CSV";  //Save the file format
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                tFileName = saveFileDialog.FileName;
            }
            saveFileDialog.Dispose();
            // An empty name means the dialog was cancelled.
            if ("" == tFileName)
            {
                return false;
            }

            DialogResult tResult;
            tResult = MessageBox.Show("Do you need export head information into the CSV file?", "Notice", MessageBoxButtons.YesNoCancel);
            // Cancel, including closing the prompt, ends the export. Yes and No only decide
            // whether the header rows are written.
            switch (tResult)
            {
                case DialogResult.Cancel:
                    return false;
                case DialogResult.Yes:
                    tHeaderFlag = true;
                    break;
                case DialogResult.No:
                    tHeaderFlag = false;
                    break;
            }

            // File mode reads the original file again through cDATFile, so the export holds the
            // file's contents rather than the current playback state. Live mode exports the frames
            // currently held.
            if (false == _flag_Monitor)
            {
                cDATFile _Data = new cDATFile();
                _Data.ReadDataFromFile(_FileName, eFileType.SPE);
                _Data.ExportDataCSV(tFileName, eFileType.SPE, tHeaderFlag);
            }
            else
            {
                //monitor mode
                this.ExportCueerntDataCSV(tFileName, tHeaderFlag);
            }
            // True means only that a file name was chosen and the prompt was not cancelled; the
            // result of the export itself is not checked.
            return true;
        }

        /// <summary>
        /// Printing progress treatment
        /// </summary>
        /// <param name="tPrtSpectrum"></param>
        public void Print(ref cPrintMonitor tPrtSpectrum)
        {
            // The printer gets the current layout, settings, trace arrays and graph options
            // directly.
            tPrtSpectrum.GraphGrid = _GraphGrid;
            tPrtSpectrum.SpePara = _SpePara;
            tPrtSpectrum.TrcPara = _TrcPara;
            tPrtSpectrum.Traces = _Traces;
            tPrtSpectrum.GraphPara = _GraphPara;
        }

        /// <summary>
        /// Get equipment model, version number, frequency scanning ability (N9340 frequency 3.88G above 3.88G non-scan )
        /// </summary>
        public void GetDeviceInfo()
        {
            // The identity reply is split on commas: field 1 is the model and field 3 the version.
            // A reply with fewer than four fields throws out of this method.
            string tStrId = SCPI.StdSCPI("*IDN?", _VIDeviceID, true);
            string[] tRec = tStrId.Split(',');
            _DeviceInfo._ModuleStr = tRec[1];
            _DeviceInfo._VerStr = tRec[3];
            string[] tS1 = _DeviceInfo._VerStr.Split('.');
            // The second and third dot-separated parts of the version form one number. Example:
            // "A.01.16" gives 1 × 100 + 16 = 116, which turns PSD on for an "N9340B".
            _DeviceInfo._Version = Convert.ToInt32(tS1[1]) * 100 + Convert.ToInt32(tS1[2]);

            if (_DeviceInfo._ModuleStr == "N9340B" && _DeviceInfo._Version >= 116)
            {
                _DeviceInfo._PSDEnable = true;
            }
            else
            {
                _DeviceInfo._PSDEnable = false;
            }
            // ThreadComm checks this flag before it reads the PSD byte of a basic-settings reply.
            _SpePara.flag_PSDEnable = _DeviceInfo._PSDEnable;
        }

        #region Agilent Code

        /// <summary>
        /// Graphs and their option objects are created in the constructor, four of each.
        /// </summary>
        private cSpecMonitorGraph[] _Graphs = new cSpecMonitorGraph[GRAPH_NUM]; 		//Graph View Array
        private cMonitorGraphPara[] _GraphPara = new cMonitorGraphPara[GRAPH_NUM];  	//Graph View parameter array
        /// <summary>
        /// Instrument settings written by ThreadComm and ReadDataFromFile and pushed to the graphs
        /// and marker view by AdjustPara.
        /// </summary>
        private cInstrumentPara _SpePara = new cInstrumentPara();	//Instrument settings
        private cDeviceInfo _DeviceInfo = new cDeviceInfo();

        private Rectangle _DisplayRect = new Rectangle(0, 0, 0, 0);
        private Rectangle _SpecRect = new Rectangle(0, 0, 0, 0);
        private Rectangle _TraceRect = new Rectangle(0, 0, 0, 0);
        
        private eSpecView _SpecView = eSpecView.Home;         	//Spectrogram view

        private string _VIDeviceAddress = "";			     	//Plug-ins Device Address

        DateTime _lastSaveTime = new DateTime();	            //The last saved time
        /// <summary>
        /// Lock held by ThreadComm for each queue item and by the playback loop for each frame.
        /// Pause, auto-save and StopThread take it before they suspend or abort the comm thread.
        /// </summary>
        private object tMonitorThreadComm = new object();       //Lock targets
        private object tMonitorThreadSave = new object();		//Lock targets



        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="tflag_Monitor">Monitor </param>
        /// <param name="tVIDeviceAddress">plug-ins Device Address</param>
        /// <param name="tSpePara"></param>
        /// <param name="tSpectrogram"></param>
        /// <param name="tMarkers"></param>
        /// <param name="tFilePath">files path</param>
        /// <param name="tSCPIHeader">SCPI Header</param>
        public cSpecMonitor(bool tflag_Monitor, string tVIDeviceAddress, ref cInstrumentPara tSpePara, ref cSPEPara tSpectrogram, ref cSPEMarker[] tMarkers, string tFilePath, string tSCPIHeader)
        {
            // Switches the calling thread to the invariant culture, so numbers formatted or parsed
            // on it use a '.' decimal point.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            _VIDeviceAddress = tVIDeviceAddress;
            _flag_Monitor = tflag_Monitor;
            _SCPIHeader = tSCPIHeader;

            // The caller's ref parameters receive this monitor's settings, spectrogram and marker
            // array, so it can read the data the monitor keeps up to date.
            tSpePara = _SpePara;
            tMarkers = _Markers;
            tSpectrogram = _SpectrogramPara;

            // Traces start in mode 4, which the CSV header prints as "Blank". Markers start at
            // frame −1, so AdjustMarker skips them until a frame exists.
            for (int i = 0; i < _TRACEN_NUM; i++)
            {
                _TrcPara[i] = new cTracePara();
                _TrcPara[i]._TraceMode = 4;
                _Traces[i] = new cTraceDatas();
            }
            for (int i = 0; i < _MARKER_NUM; i++)
            {
                _Markers[i] = new cSPEMarker();
                _Markers[i].frameNum = -1;
            }
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                // Each graph gets the shared queue, so it can add commands itself, along with the
                // settings, trace settings, markers and command header.
                _Graphs[i] = new cSpecMonitorGraph(this, ref _SCPIQueue, ref _SpePara, ref _TrcPara, ref _Markers,_SCPIHeader);
                _GraphPara[i] = new cMonitorGraphPara();
            }

            _MarkerView = new cSpecMonitorMarkerView(ref _SpePara, ref _Markers);

            if (_flag_Monitor)
            {
                // The VISA session is opened and the device identified before any thread starts,
                // so PSD support is known when the first basic-settings reply is parsed.
                VI.OpenResMag(out _VIResMag);
                VI.OpenInstrument(_VIResMag, tVIDeviceAddress, out _VIDeviceID);

                GetDeviceInfo();

                // The three monitor threads are background threads, so they do not keep the
                // process alive.
                _ThreadComm = new Thread(new ThreadStart(ThreadComm));
                _ThreadComm.IsBackground = true;
                _ThreadSCPI = new Thread(new ThreadStart(ThreadSCPI));
                _ThreadSCPI.IsBackground = true;
                _ThreadAutoSave = new Thread(new ThreadStart(TreadAutoSave));
                _ThreadAutoSave.IsBackground = true;

                // Every publish step runs before the threads start, so the graphs already hold
                // their data when the first reply arrives.
                _MonitorFlag = true;
                AdjustGraphPara();
                AdjustPara();
                AdjustTracePara();
                AdjustTrace();
                AdjustMarker();
                _ThreadComm.Start();
                _ThreadSCPI.Start();
                _ThreadAutoSave.Start();

            }
            else
            {
                //Read the binary spectrogram file
                ReadDataFromFile(tFilePath);
                // In file mode the view ends at the last frame and both markers start there. A
                // file with no frames gives −1 for all of them.
                AdjustTrace();
                _Graphs[0].LastDispFrameIndex = _SpectrogramPara.frameCount - 1;
                for (int i = 0; i < _MARKER_NUM; i++)
                {
                    _Markers[i].frameNum = _Graphs[0].LastDispFrameIndex;
                }
                _FileName = tFilePath;

                // Set by hand because file mode never receives an instrument reply to set it.
                _SpePara.flag_CMM = true;  //Because it is the file opening method access controlled

                _MonitorFlag = false;

                AdjustGraphPara();
                AdjustPara();
                AdjustTracePara();      //Initialization of trace parameter
                AdjustMarker();         //Maker initialization parameter
            }

        }

        /// <summary>
        /// Stop monitoring thread
        /// </summary>
        public void StopThread()
        {
            //Resume the queue first if it is paused
            if (false == _SCPIQueue.Insertable)
            {
                // A suspended comm thread is resumed first so the abort can act. Holding the lock
                // makes the abort land while the comm thread is waiting for the lock or sleeping,
                // not in the middle of a reply. The loop then polls every 10 ms until the thread
                // has ended, and only then releases the lock. The query and auto-save threads keep
                // running.
                this.Run();
            }
            Monitor.Enter(tMonitorThreadComm);
            _ThreadComm.Abort();
            while (_ThreadComm.IsAlive)
            {
                Thread.Sleep(10);
            }
            Monitor.Exit(tMonitorThreadComm);
        }

        private cTime TransTime(System.DateTime tsysTime)
        {
            cTime tDevTime = new cTime();

            // Each field's decimal digits are read back as hex, so the digits survive unchanged in
            // the stored number. Example: hour 23 becomes 0x23 (35) and minute 59 becomes 0x59
            // (89). The CSV export prints them with hex formatting to recover the digits.
            tDevTime.year = Convert.ToUInt16(tsysTime.Year.ToString(), 16);
            tDevTime.month = Convert.ToByte(tsysTime.Month.ToString(), 16);
            tDevTime.date = Convert.ToByte(tsysTime.Day.ToString(), 16);
            tDevTime.hour = Convert.ToByte(tsysTime.Hour.ToString(), 16);
            tDevTime.minute = Convert.ToByte(tsysTime.Minute.ToString(), 16);
            tDevTime.second = Convert.ToByte(tsysTime.Second.ToString(), 16);

            return tDevTime;
        }

        /// <summary>
        /// The device frame counter from the last parameter query. ThreadComm compares it with its
        /// own copy to tell whether a new sweep is ready.
        /// </summary>
        private int _readFrameCount=0;

        /// <summary>
        /// Parameter query
        /// </summary>
        /// <param name="tCMD"></param>
        /// <param name="tVIDevId"></param>
        private void QueryMeasPara(string tCMD, int tVIDevId)
        {
            // An "ERROR" reply leaves all spectrogram fields unchanged.
            string tResult = SCPI.StdSCPI(tCMD, tVIDevId, true);
            if ("ERROR" == tResult)
            {
                return;
            }
            try
            {
                // The reply is split on ';': frame count, run state, interval flag, interval
                // value, detector name, average flag and average count, in that order.
                string[] tFields = tResult.Split(';');
                _readFrameCount = Convert.ToInt32(tFields[0]);
                // A run state of "PAUS" sets runningLFlag to 1; any other text sets it to 0.
                if (tFields[1] == "PAUS")
                {
                    _SpectrogramPara.runningLFlag = 1;
                }
                else
                {
                    _SpectrogramPara.runningLFlag = 0;
                }

                _SpectrogramPara.UGIntervalFlag = Convert.ToByte(tFields[2]);
                _SpectrogramPara.UGInterval = Convert.ToDouble(tFields[3], System.Globalization.CultureInfo.InvariantCulture);

                // Detector names map to 0 to 4 in the same order the CSV export uses. An unknown
                // name keeps the previous type.
                switch (tFields[4])
                {
                    case "NORM":
                        _SpectrogramPara.detectorType = 0;
                        break;
                    case "AVER":
                        _SpectrogramPara.detectorType = 1;
                        break;
                    case "POS":
                        _SpectrogramPara.detectorType = 2;
                        break;
                    case "SAMP":
                        _SpectrogramPara.detectorType = 3;
                        break;
                    case "NEG":
                        _SpectrogramPara.detectorType = 4;
                        break;
                }

                // A parse failure in any field stops here, and the fields parsed before it stay
                // updated.
                _SpectrogramPara.averageFlag = Convert.ToByte(tFields[5]);
                _SpectrogramPara.averageNum = Convert.ToUInt16(tFields[6]);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Refresh saved Spe file
        /// </summary>
        /// <param name="tFilePath"></param>
        /// <param name="tSpePara"></param>
        /// <param name="tTrcPara"></param>
        /// <param name="tSpectrogram"></param>
        private void SaveSPEFile(string tFilePath, cInstrumentPara tSpePara, cTracePara[] tTrcPara, cSPEPara tSpectrogram)
        {
            // An empty spectrogram is refused with a message, and no file is created.
            if (tSpectrogram.frameCount == 0)
            {
                MessageBox.Show("The frame number is 0, file cannot be saved!", "warnning");
                return;
            }

            // The wait panel stays on screen while the write runs on the calling thread, and is
            // removed afterwards.
            MessagePanel tPanelShow = new MessagePanel();
            tPanelShow.Text = "      File Saving, Please Wait...";
            tPanelShow.Show();

            cFileHandle.WriteSpeFile(tFilePath, tSpePara, tTrcPara, tSpectrogram);

            tPanelShow.Dispose();
            tPanelShow.Close();
        }


        /// <summary>
        /// File has been saved
        /// </summary>
        /// <param name="tFilePath"></param>
        public void SaveSPE(string tFilePath)
        {
            SaveSPEFile(tFilePath, _SpePara, _TrcPara, _SpectrogramPara);
        }


        /// <summary>
        /// Periodic save
        /// </summary>
        private void FrameAutoSave()
        {
            try
            {
                // A save happens once the frame count reaches the configured number. Because
                // checks are 500 ms apart, a few more frames may have arrived by then, and all of
                // them are written.
                if (_SpectrogramPara.frameCount >= this._SaveFilePara.frameNum)
                {
                    // The monitor and query threads are suspended so that no frame is added while
                    // the spectrogram is written and cleared. As in Pause, the lock is taken first,
                    // so the monitor thread stops between two queue items.
                    _SCPIQueue.Insertable = false;      //First SCPI queue suspended
                    Monitor.Enter(tMonitorThreadComm);  //Wait until the current SCPI has been handled
                    _ThreadComm.Suspend();				//Pause the thread comm
                    Monitor.Exit(tMonitorThreadComm);
                    _ThreadSCPI.Suspend();				//Pause the thread SCPI

                    string tFileName;
                    // The file name is "<path>\<name>_<index>.SPE". Example: name "scan" with
                    // index 3 gives "scan_3.SPE".
                    tFileName = _SaveFilePara.filePath + @"\" + _SaveFilePara.fileName + @"_" + _frameAutoSaveFileIndex.ToString() + ".SPE";
                    SaveSPEFile(tFileName, _SpePara, _TrcPara, _SpectrogramPara);		//Refresh file
                    // The frames are cleared before the threads resume, so the next file starts
                    // from the first new frame.
                    this.reInitMeas();																	//Update parameter
                    _ThreadComm.Resume();																//Start thread comm
                    _ThreadSCPI.Resume();																//Enable thread SCPI
                    _SCPIQueue.Insertable = true;														//Resume SCPI queue

                    // The index goes up only after a successful save, so a failed save reuses the
                    // same name next time.
                    this._frameAutoSaveFileIndex++;
                }
            }
            catch
            {
                // A failed save must not leave monitoring halted: Run reopens the queue and
                // resumes the suspended threads.
                this.Run();
            }
        }


        /// <summary>
        /// Periodic save way, regardless of frame or lead to the scanning time to save time
        /// </summary>
        private void TimeSpanAutoSave()
        {
            try
            {
                TimeSpan tTimeSpan = new TimeSpan();
                DateTime tCTime = new DateTime();
                tCTime = DateTime.Now;
                tTimeSpan = tCTime - _lastSaveTime;
                // A save needs more than the configured number of seconds to have passed since the
                // last save. Checks are 500 ms apart, so the actual interval can be up to half a
                // second longer.
                if (tTimeSpan.TotalSeconds > _SaveFilePara.timeSpan.totalSeconds)
                {
                    _SCPIQueue.Insertable = false;      //First SCPI queue suspended
                    Monitor.Enter(tMonitorThreadComm);  //Wait until the current SCPI has been handled
                    _ThreadComm.Suspend();				//Pause the thread comm
                    Monitor.Exit(tMonitorThreadComm);
                    _ThreadSCPI.Suspend();				//Pause the thread SCPI

                    string tFileName;
                    // The stamp in the file name is the time the check ran, formatted as
                    // year.month.day_hour-minute-second.
                    tFileName = _SaveFilePara.filePath + @"\" + _SaveFilePara.fileName + "_" + tCTime.ToString("yyyy.MM.dd_HH-mm-ss") + ".SPE";
                    SaveSPEFile(tFileName, _SpePara, _TrcPara, _SpectrogramPara);		//Refresh file
                    this.reInitMeas();																	//Update parameter
                    _ThreadComm.Resume();																//Start thread comm
                    _ThreadSCPI.Resume();																//Enable thread SCPI
                    _SCPIQueue.Insertable = true;														//Resume SCPI queue

                    // The reference time is set only after the threads resume, so the next
                    // interval is counted from the end of this save.
                    _lastSaveTime = DateTime.Now;							//Image last saved time

                }
            }
            catch
            {
                // A failed save must not leave monitoring halted: Run reopens the queue and
                // resumes the suspended threads.
                this.Run();
            }
        }


        /// <summary>
        /// Periodic save time point
        /// </summary>
        private void DateTimeAutoSave()
        {
            try
            {
                TimeSpan tTimeSpan = new TimeSpan();
                tTimeSpan = DateTime.Now - _SaveFilePara.timePoint;
                // A save happens when the clock is within 2 seconds either side of the target,
                // which gives several 500 ms checks a chance. The flag stops a second save until
                // new save parameters are assigned.
                if ((Math.Abs(tTimeSpan.TotalSeconds) < 2) && (!this._timePointSavedFlag))
                {
                    _SCPIQueue.Insertable = false;      //First SCPI queue suspended
                    Monitor.Enter(tMonitorThreadComm);  //Wait until the current SCPI has been handled
                    _ThreadComm.Suspend();				//Pause the thread comm
                    Monitor.Exit(tMonitorThreadComm);
                    _ThreadSCPI.Suspend();				//Pause the thread SCPI

                    string tFileName;
                    // The file name uses the target time, not the moment the save ran.
                    tFileName = _SaveFilePara.filePath + @"\" + _SaveFilePara.fileName + @"_" + _SaveFilePara.timePoint.ToString("yyyy.MM.dd_HH-mm-ss") + ".SPE";
                    SaveSPEFile(tFileName, _SpePara, _TrcPara, _SpectrogramPara);		//Refresh file
                    this.reInitMeas();																	//Update parameter
                    _ThreadComm.Resume();																//Start thread comm
                    _ThreadSCPI.Resume();																//Enable thread SCPI
                    _SCPIQueue.Insertable = true;														//Resume SCPI queue

                    this._timePointSavedFlag = true;
                }
            }
            catch
            {
                // A failed save must not leave monitoring halted: Run reopens the queue and
                // resumes the suspended threads.
                this.Run();
            }
        }

        /// <summary>
        /// Snapshot saved Spectrogram screen displayed in the SPE file only in the application of playback
        /// </summary>
        public void CapturePage()
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "Spectrgram File (*.SPE)|*.SPE";
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;
            string tFileName = "";
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                tFileName = saveFileDialog.FileName;
            }
            saveFileDialog.Dispose();
            if ("" == tFileName)
            {
                return;
            }



            // A clone is saved, so the live or playback frame list is not changed.
            cSPEPara tTempSpectrogram = new cSPEPara();
            tTempSpectrogram = _SpectrogramPara.Clone();

            _LastDispFrameIndex = _Graphs[0].LastDispFrameIndex;
            // Frames after the last displayed one are removed first, then the oldest ones, so
            // about the rows shown on screen remain. Example: 1200 frames, last displayed 999,
            // height 300: the first loop leaves 1000 frames, and the second removes 999 − 300 − 1
            // = 698, leaving 302.
            for (int i = _LastDispFrameIndex + 1; i < tTempSpectrogram.frameCount; i++)
            {
                tTempSpectrogram.frame.RemoveAt(_LastDispFrameIndex + 1);
            }
            // _SpecRect comes from the last paint or cursor placement.
            for (int i = 0; i < (_LastDispFrameIndex - _SpecRect.Height - 1); i++)
            {
                tTempSpectrogram.frame.RemoveAt(0);
            }
            // The count is taken from the trimmed list so that the file header matches the frames
            // written.
            tTempSpectrogram.frameCount = tTempSpectrogram.frame.Count;

            SaveSPEFile(tFileName, _SpePara, _TrcPara, tTempSpectrogram);
        }

        /// <summary>
        /// Refresh the file (the file has been saved)
        /// </summary>
        private void reInitMeas()
        {
            // After this, markers sit at −1 and AdjustMarker skips them. The next live frame moves
            // active markers to 0.
            this._SpectrogramPara.frameCount = 0;
            this._SpectrogramPara.frame.Clear();

            for (int j = 0; j < _MARKER_NUM; j++)
            {
                this._Markers[j].frameNum = -1;
            }

        }

        /// <summary>
        /// Monitoring mode, that is,saved current data of N9340 to Cvs file
        /// </summary>
        /// <param name="CVSFileName"></param>
        /// <param name="HeaderFlag"></param>
        /// <returns></returns>
        private bool ExportCueerntDataCSV(string CVSFileName, bool HeaderFlag)
        {
            System.Data.DataTable tDataTable = new System.Data.DataTable();
            // tIndex is a row cursor shared with the Store helpers, which each add rows and move
            // it forward, so it must start at −1 here.
            tIndex = -1;
            // 461 columns are needed so that one row can hold all the levels of a frame. The
            // header rows use only the first 8 or 11 of them.
            int colN = 461;  //Field number
            for (int i = 0; i < colN; i++)
            {
                tDataTable.Columns.Add();
            }

            if (HeaderFlag)
            {
                StoreBasicInf(tDataTable, CVSFileName);
                StoreSpecMeasInf(tDataTable);
            }
            // Frame data always follows the optional header rows in the same table.
            StoreSPETraceData(tDataTable, HeaderFlag);

            #region Files wrote Csv (Text)

            BinaryWriter _SW;
            try
            {
                _SW = new BinaryWriter(new FileStream(CVSFileName,
                        FileMode.Create,
                        FileAccess.Write,
                        FileShare.Read));
            }
            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            try
            {
                // Every row writes all 461 cells followed by commas, so header rows end with many
                // empty fields. A write error leaves the partly written file and returns false.
                for (int i = 0; i < tDataTable.Rows.Count; i++)
                {
                    for (int j = 0; j < colN; j++)
                    {
                        _SW.Write(Encoding.ASCII.GetBytes(tDataTable.Rows[i][j].ToString()));  //The date of the line began to write
                        _SW.Write(Encoding.ASCII.GetBytes(","));                               //Write Comma delimiter
                    }
                    _SW.Write(Encoding.ASCII.GetBytes("\n"));                                  //End of the row
                }
            }
            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                _SW.Close();
                return false;
            }
            _SW.Close();

            #endregion

            return true;
        }

        /// <summary>
        /// N9340B  file information
        /// </summary>
        /// <param name="tDT"></param>
        /// <param name="tFileName"></param>
        private void StoreBasicInf(DataTable tDT, string tFileName)
        {
            // The first row holds the file name.
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "File:";
            tDT.Rows[tIndex][1] = tFileName;

            #region blank line
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";
            #endregion
            
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "System Parameter: ";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "Ref Level";
            // The reference level is shown through ReturnPSDValue of the stored dBm level. The
            // other values are written in their raw units.
            tDT.Rows[tIndex][1] = _SpePara.ReturnPSDValue(_SpePara.RefLeveldBm).ToString("0.00");
            tDT.Rows[tIndex][2] = "Ref Offset";
            tDT.Rows[tIndex][3] = _SpePara.RefOffset.ToString();
            tDT.Rows[tIndex][4] = "Center Freq.";
            tDT.Rows[tIndex][5] = _SpePara.CenterFreq.ToString();
            tDT.Rows[tIndex][6] = "Span";
            tDT.Rows[tIndex][7] = _SpePara.Span.ToString();
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "Start Freq.";
            tDT.Rows[tIndex][1] = _SpePara.StartFreq.ToString();
            tDT.Rows[tIndex][2] = "Stop Freq.";
            tDT.Rows[tIndex][3] = _SpePara.EndFreq.ToString();

            tDT.Rows[tIndex][4] = "VBW";
            tDT.Rows[tIndex][5] = _SpePara.VBW.ToString();
            tDT.Rows[tIndex][6] = "VBW Flag";
            // For this and the other setting flags, 0 is written as "Auto" and any other value as
            // "Manual".
            if (_SpePara.flag_VBW == 0)
                tDT.Rows[tIndex][7] = "Auto";
            else
                tDT.Rows[tIndex][7] = "Manual";
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "RBW";
            tDT.Rows[tIndex][1] = _SpePara.RBW.ToString();
            tDT.Rows[tIndex][2] = "RBW Flag";
            if (_SpePara.flag_RBW == 0)
                tDT.Rows[tIndex][3] = "Auto";
            else
                tDT.Rows[tIndex][3] = "Manual";

            tDT.Rows[tIndex][4] = "VBW/RBW";
            tDT.Rows[tIndex][5] = _SpePara.VBWrbm.ToString();
            tDT.Rows[tIndex][6] = "VBW/RBW Flag";
            if (_SpePara.flag_BW == 0)
                tDT.Rows[tIndex][7] = "Auto";
            else
                tDT.Rows[tIndex][7] = "Manual";
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "Sweep Time";
            tDT.Rows[tIndex][1] = _SpePara.SwpTime.ToString();
            tDT.Rows[tIndex][2] = "Sweep Time Flag";
            if (_SpePara.flag_SwpTime == 0)
                tDT.Rows[tIndex][3] = "Auto";
            else
                tDT.Rows[tIndex][3] = "Manual";

            tDT.Rows[tIndex][4] = "Attenuation";
            tDT.Rows[tIndex][5] = _SpePara.value_Atten.ToString();
            tDT.Rows[tIndex][6] = "Attenuation Flag";
            if (_SpePara.flag_Atten == 0)
                tDT.Rows[tIndex][7] = "Auto";
            else
                tDT.Rows[tIndex][7] = "Manual";
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;

            tDT.Rows[tIndex][0] = "Scale DIV";
            // Scale codes 0 to 3 are written as 1, 2, 5 and 10 per division. Any other code leaves
            // the cell empty.
            switch (_SpePara.flag_Scale)
            {
                case 0:
                    tDT.Rows[tIndex][1] = "1";
                    break;
                case 1:
                    tDT.Rows[tIndex][1] = "2";
                    break;
                case 2:
                    tDT.Rows[tIndex][1] = "5";
                    break;
                case 3:
                    tDT.Rows[tIndex][1] = "10";
                    break;
            }

            tDT.Rows[tIndex][2] = "Scale Type";
            if (_SpePara.flag_ScaleType == 0)
                tDT.Rows[tIndex][3] = "LOG";
            else
                tDT.Rows[tIndex][3] = "LIN";

            tDT.Rows[tIndex][4] = "Sweep Mode";
            if (_SpePara.flag_FastSwp == 0)
                tDT.Rows[tIndex][5] = "Normal";
            else
                tDT.Rows[tIndex][5] = "Fast";

            tDT.Rows[tIndex][6] = "Preamp";
            if (_SpePara.flag_PreAmp == 0)
                tDT.Rows[tIndex][7] = "Off";
            else
                tDT.Rows[tIndex][7] = "On";
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;

            tDT.Rows[tIndex][0] = "PSD Mode";
            // PSD mode comes from flag_PSD, which is forced to 0 on devices without PSD support.
            if (_SpePara.flag_PSD == 0)
                tDT.Rows[tIndex][1] = "Off";
            else
                tDT.Rows[tIndex][1] = "On";

            tDT.Rows.Add(tDT.NewRow());
            tIndex++;

            tDT.Rows[tIndex][0] = "Sweep Type";
            if (_SpePara.flag_Swp == 0)
                tDT.Rows[tIndex][1] = "Single";
            else
                tDT.Rows[tIndex][1] = "Continue";

            tDT.Rows[tIndex][2] = "Average Type";
            // Average type codes 0 to 3. Any other code leaves the cell empty.
            switch (_SpePara.flag_Average)
            {
                case 0:
                    tDT.Rows[tIndex][3] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][3] = "Log Power";
                    break;
                case 2:
                    tDT.Rows[tIndex][3] = "Power";
                    break;
                case 3:
                    tDT.Rows[tIndex][3] = "Voltage";
                    break;
            }
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "Trace Parameter:";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "Trace1";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "Trace2";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "Trace3";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "Trace4";
            tDT.Rows[tIndex][7] = "";
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            // Each trace's mode code from 0 to 4 is written as a name in that trace's column pair.
            // Unknown codes leave the cell empty.
            tDT.Rows[tIndex][0] = "Mode";
            switch (_TrcPara[0]._TraceMode)
            {
                case 0:
                    tDT.Rows[tIndex][1] = "Clear Write";
                    break;
                case 1:
                    tDT.Rows[tIndex][1] = "Max Hold";
                    break;
                case 2:
                    tDT.Rows[tIndex][1] = "Min Hold";
                    break;
                case 3:
                    tDT.Rows[tIndex][1] = "View";
                    break;
                case 4:
                    tDT.Rows[tIndex][1] = "Blank";
                    break;
            }
            tDT.Rows[tIndex][2] = "Mode";
            switch (_TrcPara[1]._TraceMode)
            {
                case 0:
                    tDT.Rows[tIndex][3] = "Clear Write";
                    break;
                case 1:
                    tDT.Rows[tIndex][3] = "Max Hold";
                    break;
                case 2:
                    tDT.Rows[tIndex][3] = "Min Hold";
                    break;
                case 3:
                    tDT.Rows[tIndex][3] = "View";
                    break;
                case 4:
                    tDT.Rows[tIndex][3] = "Blank";
                    break;
            }
            tDT.Rows[tIndex][4] = "Mode";
            switch (_TrcPara[2]._TraceMode)
            {
                case 0:
                    tDT.Rows[tIndex][5] = "Clear Write";
                    break;
                case 1:
                    tDT.Rows[tIndex][5] = "Max Hold";
                    break;
                case 2:
                    tDT.Rows[tIndex][5] = "Min Hold";
                    break;
                case 3:
                    tDT.Rows[tIndex][5] = "View";
                    break;
                case 4:
                    tDT.Rows[tIndex][5] = "Blank";
                    break;
            }
            tDT.Rows[tIndex][6] = "Mode";
            switch (_TrcPara[3]._TraceMode)
            {
                case 0:
                    tDT.Rows[tIndex][7] = "Clear Write";
                    break;
                case 1:
                    tDT.Rows[tIndex][7] = "Max Hold";
                    break;
                case 2:
                    tDT.Rows[tIndex][7] = "Min Hold";
                    break;
                case 3:
                    tDT.Rows[tIndex][7] = "View";
                    break;
                case 4:
                    tDT.Rows[tIndex][7] = "Blank";
                    break;
            }

            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "Detector";
            // Trace detector codes run from 0 to 5, with 0 meaning Auto. The spectrogram detector
            // list that follows starts at Normal.
            switch (_TrcPara[0]._TraceDte)
            {
                case 0:
                    tDT.Rows[tIndex][1] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][1] = "Normal";
                    break;
                case 2:
                    tDT.Rows[tIndex][1] = "Average";
                    break;
                case 3:
                    tDT.Rows[tIndex][1] = "Pos Peak";
                    break;
                case 4:
                    tDT.Rows[tIndex][1] = "Sample";
                    break;
                case 5:
                    tDT.Rows[tIndex][1] = "Neg Peak";
                    break;
            }
            tDT.Rows[tIndex][2] = "Detector";
            switch (_TrcPara[1]._TraceDte)
            {
                case 0:
                    tDT.Rows[tIndex][3] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][3] = "Normal";
                    break;
                case 2:
                    tDT.Rows[tIndex][3] = "Average";
                    break;
                case 3:
                    tDT.Rows[tIndex][3] = "Pos Peak";
                    break;
                case 4:
                    tDT.Rows[tIndex][3] = "Sample";
                    break;
                case 5:
                    tDT.Rows[tIndex][3] = "Neg Peak";
                    break;
            }
            tDT.Rows[tIndex][4] = "Detector";
            switch (_TrcPara[2]._TraceDte)
            {
                case 0:
                    tDT.Rows[tIndex][5] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][5] = "Normal";
                    break;
                case 2:
                    tDT.Rows[tIndex][5] = "Average";
                    break;
                case 3:
                    tDT.Rows[tIndex][5] = "Pos Peak";
                    break;
                case 4:
                    tDT.Rows[tIndex][5] = "Sample";
                    break;
                case 5:
                    tDT.Rows[tIndex][5] = "Neg Peak";
                    break;
            }
            tDT.Rows[tIndex][6] = "Detector";
            switch (_TrcPara[3]._TraceDte)
            {
                case 0:
                    tDT.Rows[tIndex][7] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][7] = "Normal";
                    break;
                case 2:
                    tDT.Rows[tIndex][7] = "Average";
                    break;
                case 3:
                    tDT.Rows[tIndex][7] = "Pos Peak";
                    break;
                case 4:
                    tDT.Rows[tIndex][7] = "Sample";
                    break;
                case 5:
                    tDT.Rows[tIndex][7] = "Neg Peak";
                    break;
            }
            
        }
        


        /// <summary>
        /// Spectigram Monitoring data
        /// </summary>
        /// <param name="tDT"></param>
        private void StoreSpecMeasInf(DataTable tDT)
        {
            // Two rows of spectrogram settings, each with three label-value pairs.
            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "Frame Count";
            tDT.Rows[tIndex][1] = _SpectrogramPara.frameCount.ToString("0");
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "Update Interval State";
            if (_SpectrogramPara.UGIntervalFlag == 0)
                tDT.Rows[tIndex][4] = "OFF";
            else
                tDT.Rows[tIndex][4] = "ON";

            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "Update Interval Value";
            // The update interval is written with three decimals and an " s" suffix.
            tDT.Rows[tIndex][7] = _SpectrogramPara.UGInterval.ToString("0.000")+" s";

            tDT.Rows.Add(tDT.NewRow());
            tIndex++;
            tDT.Rows[tIndex][0] = "Detector Type";
            // Detector codes 0 to 4, the same numbering QueryMeasPara assigns.
            switch (_SpectrogramPara.detectorType)
            {
                case 0:
                    tDT.Rows[tIndex][1] = "Normal";
                    break;
                case 1:
                    tDT.Rows[tIndex][1] = "Average";
                    break;
                case 2:
                    tDT.Rows[tIndex][1] = "Pos Peak";
                    break;
                case 3:
                    tDT.Rows[tIndex][1] = "Sample";
                    break;
                case 4:
                    tDT.Rows[tIndex][1] = "Neg Peak";
                    break;
            }
            
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "Average State";
            if (_SpectrogramPara.averageFlag == 0)
                tDT.Rows[tIndex][4] = "OFF";
            else
                tDT.Rows[tIndex][4] = "ON";

            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "Average Number";
            tDT.Rows[tIndex][7] = _SpectrogramPara.averageNum.ToString("0");
        }


        /// <summary>
        /// Write Spectrogram data
        /// </summary>
        /// <param name="tDT"></param>
        /// <param name="HeaderFlag"></param>
        private void StoreSPETraceData(DataTable tDT, bool HeaderFlag)
        {
            // With headers, an empty row and a "Spectrogram Data:" label row come before the
            // frames.
            if (HeaderFlag)
            {
                tDT.Rows.Add(tDT.NewRow());
                tIndex++;
                tDT.Rows[tIndex][0] = "";
                tDT.Rows[tIndex][1] = "";
                tDT.Rows[tIndex][2] = "";
                tDT.Rows[tIndex][3] = "";
                tDT.Rows[tIndex][4] = "";
                tDT.Rows[tIndex][5] = "";
                tDT.Rows[tIndex][6] = "";
                tDT.Rows[tIndex][7] = "";
                tDT.Rows.Add(tDT.NewRow());
                tIndex++;
                tDT.Rows[tIndex][0] = "Spectrogram Data:";
                tDT.Rows[tIndex][1] = "";
                tDT.Rows[tIndex][2] = "";
                tDT.Rows[tIndex][3] = "";
                tDT.Rows[tIndex][4] = "";
                tDT.Rows[tIndex][5] = "";
                tDT.Rows[tIndex][6] = "";
                tDT.Rows[tIndex][7] = "";
            }

            // The progress window is sized to the frame count and moves forward once per frame.
            ExportProgress processBar = new ExportProgress();
            processBar.SetProgressBar(_SpectrogramPara.frameCount);
            processBar.Show();
            for (int i = 0; i < _SpectrogramPara.frameCount; i++)
            {
                // With headers, each frame gets an 11-cell info row before its levels, giving the
                // frame number counted from 1, absolute and relative time, start and stop.
                if (HeaderFlag)
                {
                    tDT.Rows.Add(tDT.NewRow());
                    tIndex++;
                    tDT.Rows[tIndex][0] = "Frame Num:";
                    tDT.Rows[tIndex][1] = "#" + (i + 1).ToString();
                    tDT.Rows[tIndex][2] = "Measured Time";
                    // Time fields are printed in hex without padding, which recovers the digits
                    // TransTime stores.
                    tDT.Rows[tIndex][3] = ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.hour.ToString("x") + ":" + ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.minute.ToString("x") + ":" + ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.second.ToString("x") + " " +
                        ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.month.ToString("x") + "." + ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.date.ToString("x") + "." + ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.year.ToString("x");
                    tDT.Rows[tIndex][4] = "Relative Meaured Time:";
                    tDT.Rows[tIndex][5] = ((cSPEFramePara)_SpectrogramPara.frame[i]).measTime.ToString("0.000");
                    tDT.Rows[tIndex][6] = "Start Frequency:";
                    tDT.Rows[tIndex][7] = ((cSPEFramePara)_SpectrogramPara.frame[i]).measPara.startFreq.ToString("0");
                    tDT.Rows[tIndex][8] = "Stop Frequency:";
                    tDT.Rows[tIndex][9] = (((cSPEFramePara)_SpectrogramPara.frame[i]).measPara.startFreq + ((cSPEFramePara)_SpectrogramPara.frame[i]).measPara.freqSpan).ToString("0");
                    tDT.Rows[tIndex][10] = "Amplitude Data:(Below)";

                }

                tDT.Rows.Add(tDT.NewRow());
                tIndex++;

                for (int j = 0; j < 461; j++)
                {
                    // Every level goes through ReturnPSDValue and is written with two decimals,
                    // one per column.
                    tDT.Rows[tIndex][j] = _SpePara.ReturnPSDValue(((cSPEFramePara)_SpectrogramPara.frame[i]).measValue[j]).ToString("0.00");
                }

                processBar.ProgressGo();
            }

            processBar.Close();
        }

        /// <summary>
        /// Row cursor shared by ExportCueerntDataCSV and its Store helpers.
        /// </summary>
        private int tIndex = -1;
        #endregion

        public static Color _BGColor = Color.Black;     //Color scheme is a dark color
        private bool _MonitorFlag = false;
        private bool _PlaybackFlag = false;

        private eMonitorGrid _GraphGrid;				//View Type array
        private cSpecMonitorMarkerView _MarkerView;
        private eSpecViewType _viewType;
        private ePaletteType _PaletteType;

        /// <summary>
        /// Cached copy of the graph's last displayed frame, refreshed only by CursorMarker and
        /// CapturePage. SetMarkFrame uses it for markers in state 0.
        /// </summary>
        private int _LastDispFrameIndex = 0;

        /// <summary>
        /// VISA handles opened in live mode and closed by Dispose.
        /// </summary>
        private int _VIDeviceID;
        private int _VIResMag;
        private string _FileName;

        /// <summary>
        /// Chosen once in the constructor. Dispose and ExportDateCSV branch on it, while
        /// MonitorFlag reports the same choice.
        /// </summary>
        private bool _flag_Monitor = false;	//true monitor mode,false read from file mode

        private cSPESaveFilePara _SaveFilePara = new cSPESaveFilePara();    //File save parameters			
        /// <summary>
        /// The suffix for the next frame-count save file.
        /// </summary>
        private int _frameAutoSaveFileIndex;//Periodical frames save the file name of the equipment SCPI command string

        /// <summary>
        /// True after a time-point save has run. It is cleared only when new save parameters are
        /// assigned.
        /// </summary>
        private bool _timePointSavedFlag;


        /// <summary>
        /// Prefixed to "ALL?" for the parameter query and passed to every graph.
        /// </summary>
        private string _SCPIHeader = ""; //Current module virtual scanning command header (e.g. GSM AMA and so on)

        /// <summary>
        /// Origin of each live frame's relative time.
        /// </summary>
        private DateTime _StartTime = new DateTime();

        private Mutex _PlaybackMutex = new Mutex();
        /// <summary>
        /// Default 500 ms pause between played-back frames.
        /// </summary>
        private int _PlaybackInterval=500;
        /// <summary>
        /// Cached copy of the graph's displayed frame range, read by SetMarkState and SetMarkFrame.
        /// </summary>
        private int[] _dispFrameRange = new int[2] { 0, 0 };
    }
}
