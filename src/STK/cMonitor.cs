/*
 * Feeds up to four spectrum graphs and a marker strip with instrument settings, four 461-point
 * traces and six markers, taken either live from an instrument or once from a saved binary file.
 * In live mode a polling thread queues "Def" status requests every 100 ms. A communication thread
 * takes each queued string, sends it, decodes the binary reply by function code into the shared
 * parameter, trace and marker arrays, and pushes them into the graphs through the Adjust methods.
 * Every graph, the marker view and the constructor's caller hold the same array objects, so one
 * update is seen by all of them. The constructor must load or wire up all data before any thread
 * starts; the public marker setters, cursor helpers, CSV export and print hand-off then work on
 * that same shared state.
 */
using System;
using System.Text;
using System.Globalization;
using System.Threading;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;

using Agilent.N9340B.VISA;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// cMonitor
    /// </summary>
    public class cMonitor : IDisposable
    {
        public static Color _BGColor = Color.Black;

        /// <summary>
        /// Work queue shared by both threads, by the public InsertSCPI and by every graph, since
        /// each graph receives it by ref. Each entry is a string whose first three characters,
        /// "Std" or "Def", choose how ThreadComm sends the rest.
        /// </summary>
        private CARRAYQUEUE _SCPIQueue = new CARRAYQUEUE();


        /// <summary>
        /// Four graphs are always allocated; the chosen layout only changes which of them are
        /// visible and where they sit.
        /// </summary>
        private const int GRAPH_NUM = 4;
        private const int _TRACEN_NUM = 4;
        /// <summary>
        /// Points per trace. Indices run 0..460, which is why the cursor mapping, the noise window
        /// and the marker lookups use 460 as the last index.
        /// </summary>
        private const int _DATA_NUM = 461;
        private const int _MARKER_NUM = 6;

        /// <summary>
        /// Point count handed to the graph Y-axis helpers in ReCalcMarkY when marker pixel rows are
        /// recalculated.
        /// </summary>
        private ushort _YPoints = 350;

        private cMonitorGraph [] _Graphs = new cMonitorGraph[GRAPH_NUM];
        private cMonitorGraphPara[] _GraphPara = new cMonitorGraphPara[GRAPH_NUM];
        /// <summary>
        /// Trace data and trace settings, one entry per trace. The constructor fills every slot
        /// before any graph is built, so graphs never receive a null entry.
        /// </summary>
        private cTraceDatas[] _Traces = new cTraceDatas[_TRACEN_NUM];
        private cTracePara[] _TrcPara = new cTracePara[_TRACEN_NUM];
        /// <summary>
        /// Marker values and marker settings for six markers. These two arrays are also handed back
        /// to the constructor's caller through its ref parameters.
        /// </summary>
        private cMarkerData[] _Markers = new cMarkerData[_MARKER_NUM];
        private cMarkerPara[] _MkrPara = new cMarkerPara[_MARKER_NUM];
        private cInstrumentPara _SpePara= new cInstrumentPara();
        private cDeviceInfo _DeviceInfo=new cDeviceInfo();

        /// <summary>
        /// Layout chosen through GraphGrid; AssignRegion reads it to decide which graphs are
        /// visible and what rectangle each one gets.
        /// </summary>
        private eMonitorGrid _GraphGrid;

        /// <summary>
        /// Whole drawing area set by the caller. AssignRegion carves the graph area and the marker
        /// strip out of it, and OnPaint clears it to black before drawing.
        /// </summary>
        private Rectangle _DisplayRect = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Scratch copy of graph 0's chart rectangle, refreshed at the start of each cursor mapping
        /// call.
        /// </summary>
        private Rectangle _TraceRect = new Rectangle(0, 0, 0, 0);

        private string _VIDeviceAddress = "";

        /// <summary>
        /// Created only in monitor mode. In file mode both stay null, so Run, Pause and StopThread
        /// are usable only when the constructor was given tflag_Monitor true.
        /// </summary>
        private Thread _ThreadComm, _ThreadSCPI;


        /// <summary>
        /// Lock taken by ThreadComm around each dequeue-and-decode cycle and by StopThread before
        /// aborting it. While StopThread holds it, ThreadComm cannot be decoding a reply, so the
        /// abort lands between cycles.
        /// </summary>
        private object tMonitorThread = new object();

        /// <summary>
        /// Setter only. Passes the layout to all four graphs, then reruns AssignRegion so the graph
        /// rectangles follow at once; if DisplayRect has not been set yet, the rectangles are
        /// derived from an all-zero area.
        /// </summary>
        public eMonitorGrid GraphGrid
        {
            set
            {
                _GraphGrid = value;
                for (int i = 0; i < GRAPH_NUM; i++)
                {
                    _Graphs[i].GraphGrid = _GraphGrid;
                }
                AssignRegion();
            }
        }


        /// <summary>
        /// This setter and GraphGrid both call AssignRegion, so they may be set in either order;
        /// the layout always reflects the latest values of both.
        /// </summary>
        public Rectangle DisplayRect
        {
            set
            {
                _DisplayRect = value;
                AssignRegion();
            }
        }

        /// <summary>
        /// One-based marker number, 1..6. CursorMarker and SetMarkerFreq (through
        /// TraceViewCursorMarker) subtract one to index the marker arrays, so a value outside that
        /// range makes them throw.
        /// </summary>
        private int _currentMarker = 1;

        public int CurrentMarker
        {
            get
            {
                return _currentMarker;
            }
            set
            {
                _currentMarker = value;
            }
        }

        /// <summary>
        /// Marker strip drawn in the rectangle AssignRegion reserves below the graphs; it receives
        /// the same settings and marker arrays as the graphs.
        /// </summary>
        private cMonitorMarkerView _MarkerView;

        /// <summary>
        /// Handles filled by the VI open calls in the constructor; _VIDeviceID is the one passed to
        /// every SCPI send and to the identity query.
        /// </summary>
        private int _VIDeviceID;
        private int _VIResMag;

        /// <summary>
        /// Path of the loaded file, set only in file mode and written into the first CSV row.
        /// </summary>
        private string _FileName;

        /// <summary>
        /// tVIDeviceAddress is used only when tflag_Monitor is true and tFilePath only when it is
        /// false. The three ref parameters are overwritten with this object's own settings and
        /// marker arrays, so the caller reads the same objects the monitor keeps updating.
        /// </summary>
        public cMonitor(bool tflag_Monitor,string tVIDeviceAddress, 
            ref cInstrumentPara tSpePara,
            ref cMarkerData[] tMarkers, ref cMarkerPara[] tMkrPara,
            string tFilePath)
        {
            // Applies to the constructing thread only: number formatting and parsing done on it
            // use the invariant culture, with '.' as decimal separator.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            _VIDeviceAddress = tVIDeviceAddress;

            _flag_Monitor = tflag_Monitor;

            tSpePara = _SpePara;
            tMarkers = _Markers;
            tMkrPara = _MkrPara;

            // Every trace starts in mode 4, which ExportDateCSV labels "Blank"; blank traces are
            // skipped by the file's sample reader and left empty in the CSV until a file or reply
            // sets another mode.
            for (int i = 0; i < _TRACEN_NUM; i++)
            {
                _TrcPara[i] = new cTracePara();
                _TrcPara[i]._TraceMode = 4;
                _Traces[i] = new cTraceDatas();
            }

            for (int i = 0; i < _MARKER_NUM; i++)
            {
                _MkrPara[i] = new cMarkerPara();
                _Markers[i] = new cMarkerData();
            }

            // The graphs receive the queue and the parameter arrays by ref, so the arrays above
            // must already be filled when this loop runs.
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i] = new cMonitorGraph(ref _SCPIQueue,
                    ref _SpePara, ref _TrcPara, ref _MkrPara);
                _GraphPara[i] = new cMonitorGraphPara();
            }

            _MarkerView = new cMonitorMarkerView(
                ref _SpePara, ref _Markers, ref _MkrPara);

            // Live order: open the instrument, read its identity (which sets flag_PSDEnable),
            // create both threads, push the initial state into every graph, and only then start
            // the threads, so no reply is decoded before the graphs are wired up.
            if (_flag_Monitor)
            {
                VI.OpenResMag(out _VIResMag);
                VI.OpenInstrument(_VIResMag, tVIDeviceAddress, out _VIDeviceID);

                // Needs _VIDeviceID, so it must follow the open calls; an identity reply with too
                // few fields throws out of the constructor before any thread exists.
                GetDeviceInfo();

                _ThreadComm = new Thread(new ThreadStart(ThreadComm));
                _ThreadComm.IsBackground = true;
                _ThreadSCPI = new Thread(new ThreadStart(ThreadSCPI));
                _ThreadSCPI.IsBackground = true;

                AdjustGraphPara();
                AdjustPara();
                AdjustTracePara();
                AdjustTrace();
                AdjustMkrPara();
                AdjustMarker();

                _ThreadComm.Start();
                _ThreadSCPI.Start();
            }

            else
            {
                // File mode: the whole state is read once and no thread is started. Read errors
                // are reported inside ReadDataFromFile, and the Adjust calls below still run with
                // whatever was read.
                ReadDataFromFile(tFilePath);
                _FileName = tFilePath;

                // Forced true here; in live mode the same flag holds the success result of each
                // Def exchange in ThreadComm.
                _SpePara.flag_CMM = true;

                AdjustGraphPara();
                AdjustPara();
                // The trace Adjust methods only hand arrays to the graphs, so their order does not
                // matter; AdjustMarker must follow ReadDataFromFile because it converts the marker
                // values just read.
                AdjustTrace();
                AdjustTracePara();
                AdjustMkrPara();
                AdjustMarker();

            }
            
        }

        /// <summary>
        /// Computes graph rectangles from _DisplayRect with a 5-pixel margin and a 30-pixel marker
        /// strip at the bottom. For an 800x600 area at the origin the graph area is (5,5,790,555)
        /// and the strip runs from y 564 to 594.
        /// </summary>
        private void AssignRegion()
        {
            Rectangle TempRect = new Rectangle(0, 0, 0, 0);
            Rectangle TempRectA = new Rectangle(0, 0, 0, 0);
            Rectangle TempRect_Marker = new Rectangle(0, 0, 0, 0);

            TempRect.X = _DisplayRect.X + 5;
            TempRect.Y = _DisplayRect.Y + 5;

            TempRect.Width = _DisplayRect.Width - 10;
            TempRect.Height = _DisplayRect.Height-10 - 30-5;

            TempRect_Marker.X = _DisplayRect.X + 5;
            TempRect_Marker.Y = TempRect.Bottom + 4;
            TempRect_Marker.Width = _DisplayRect.Width - 10;
            TempRect_Marker.Height = 30;

            // Graphs hidden by a layout keep their old rectangles. An eMonitorGrid value not
            // listed here changes no visibility and no graph rectangle; only the marker strip is
            // placed.
            switch (_GraphGrid)
            {
                case eMonitorGrid.FixedSingle:
                    _Graphs[0].Visible = true;
                    _Graphs[1].Visible = false;
                    _Graphs[2].Visible = false;
                    _Graphs[3].Visible = false;

                    _Graphs[0].GraphRect = TempRect;
                    break;

                case eMonitorGrid.Fixed1C2R:
                    _Graphs[0].Visible = true;
                    _Graphs[1].Visible = true;
                    _Graphs[2].Visible = false;
                    _Graphs[3].Visible = false;

                    TempRectA.Width = TempRect.Width;
                    // Two rows with an 8-pixel gap: in a 555-high area each row is 273 high and
                    // the second starts at y 286.
                    TempRectA.Height = TempRect.Height / 2-4;
                    TempRectA.X = TempRect.X;
                    TempRectA.Y = TempRect.Y;

                    _Graphs[0].GraphRect = TempRectA;
                    TempRectA.Y = TempRectA.Bottom + 8;

                    _Graphs[1].GraphRect = TempRectA;
                    break;

                case eMonitorGrid.Fixed2C1R:
                    _Graphs[0].Visible = true;
                    _Graphs[1].Visible = true;
                    _Graphs[2].Visible = false;
                    _Graphs[3].Visible = false;

                    // Two columns with an 8-pixel gap: in a 790-wide area each is 391 wide, and
                    // the second starts at x 404 and ends at 795, the area's right edge.
                    TempRectA.Width = TempRect.Width / 2 - 4;
                    TempRectA.Height = TempRect.Height;
                    TempRectA.X = TempRect.X;
                    TempRectA.Y = TempRect.Y;

                    _Graphs[0].GraphRect = TempRectA;
                    TempRectA.X = TempRectA.Right+8;

                    _Graphs[1].GraphRect = TempRectA;
                    break;

                case eMonitorGrid.Fixed2C2R:
                    _Graphs[0].Visible = true;
                    _Graphs[1].Visible = true;
                    _Graphs[2].Visible = true;
                    _Graphs[3].Visible = true;

                    // Quadrants are filled as 0 top-left, 1 top-right, 3 bottom-right, 2
                    // bottom-left; TempRectA is moved step by step, so the order of these
                    // assignments matters.
                    TempRectA.Width = TempRect.Width / 2-4;
                    TempRectA.Height = TempRect.Height / 2 - 4;
                    TempRectA.X = TempRect.X;
                    TempRectA.Y = TempRect.Y;

                    _Graphs[0].GraphRect = TempRectA;
                    TempRectA.X = TempRectA.Right+8;
                    _Graphs[1].GraphRect = TempRectA;

                    TempRectA.Y = TempRectA.Bottom+8;
                    _Graphs[3].GraphRect = TempRectA;
                    TempRectA.X = TempRect.X;
                    _Graphs[2].GraphRect = TempRectA;
                    break;
            }

            _MarkerView.MarkerRect = TempRect_Marker;

        }

        /// <summary>
        /// Gives every graph the shared trace array; it is called again after trace data changes so
        /// each graph receives the array through its setter.
        /// </summary>
        private void AdjustTrace()
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].TracesData = _Traces;
            }
        }

        /// <summary>
        /// Pushes the shared settings object to all graphs and to the marker strip; ThreadComm
        /// calls it after each settings or overload update.
        /// </summary>
        private void AdjustPara()
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].SpePara = _SpePara;
            }

            _MarkerView.SpePara = _SpePara;
        }

        /// <summary>
        /// Resets each graph's view settings: all four traces and all six markers visible, all 42
        /// labels hidden and without the special flag, then assigns the settings object to its
        /// graph. Only the constructor calls it.
        /// </summary>
        private void AdjustGraphPara()
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    _GraphPara[i]._TraceVisible[j] = true;
                }

                for (int j = 0; j < 6; j++)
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
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].TrcPara = _TrcPara;
            }
        }

        /// <summary>
        /// Converts freshly received marker values in place for display. For a delta marker,
        /// _DeltaXValue and _DeltaYValue arrive as the reference point and leave as differences
        /// from it, so this must run exactly once per new set of values; ThreadComm and the
        /// constructor call it straight after loading them.
        /// </summary>
        private void AdjustMarker()
        {
            for (int i = 0; i < _MARKER_NUM; i++)
            {
                if (1 == _MkrPara[i]._flag_DeltaOn)      
                {
                    // Example: a marker at 1,000,000 with its reference at 990,000 leaves
                    // _DeltaXValue at 10,000.
                    _Markers[i]._DeltaXValue = _Markers[i]._MakerXValue - _Markers[i]._DeltaXValue;

                    // dB-type units give a plain difference. W turns the dB difference into a
                    // power ratio in percent and V into a voltage ratio in percent: 3 dB gives
                    // about 199.5 for W, and 6 dB gives about 199.5 for V. Any other unit leaves
                    // the received value unchanged.
                    switch(_SpePara.CYUnit)
                    {
                        case EDATAUNIT.dBm:
                        case EDATAUNIT.dBmV:
                        case EDATAUNIT.dBuV:
                            _Markers[i]._DeltaYValue = _Markers[i]._MakerYValue - _Markers[i]._DeltaYValue;
                        break;

                        case EDATAUNIT.W:
                            _Markers[i]._DeltaYValue = Math.Pow(10.0, ( _Markers[i]._MakerYValue - _Markers[i]._DeltaYValue) / 10.0) * 100.0;
                        break;

                        case EDATAUNIT.V:
                            _Markers[i]._DeltaYValue = Math.Pow(10.0, (_Markers[i]._MakerYValue - _Markers[i]._DeltaYValue) / 20.0) * 100.0;
                        break;

                    }
                }

                else       
                {
                    // Normal markers (modes 0 and 1) are converted from dBm into the current
                    // display unit; mode 2 values, which come from marker_noise, and any other
                    // mode are left as they are.
                    switch (_MkrPara[i]._flag_Mode)
                    {
                        case 0x00:
                        case 0x01:
                            _Markers[i]._MakerYValue = CDATACOVER.ConverUnitValue(_Markers[i]._MakerYValue, EDATAUNIT.dBm, _SpePara.CYUnit);
                            break;


                        case 0x02:
                            break;
                    }


                }

            }

            // Hands the updated array to all graphs and to the marker strip after the conversions.
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].MarkersData = _Markers;
            }

            _MarkerView.MarkersData = _Markers;
        }

        /// <summary>
        /// Pushes the shared marker settings to all graphs and to the marker strip.
        /// </summary>
        private void AdjustMkrPara()
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].MkrPara = _MkrPara;
            }

            _MarkerView.MkrPara = _MkrPara;
        }

        /// <summary>
        /// Reads a saved sweep from fixed byte offsets: settings from 256, trace settings from 768,
        /// markers from 1280 and trace samples from 3328. Each section starts at an absolute
        /// position, so the optional tagged fields in the settings section never shift the later
        /// sections. Multi-byte values are read little-endian, as BinaryReader does.
        /// </summary>
        private void ReadDataFromFile(string tFilePath)
        {
            BinaryReader brDataFile = null;
            try
            {
                // FileShare.None opens the file exclusively; if another process has it open, the
                // open throws and the catch below reports it.
                brDataFile = new BinaryReader(
                    new FileStream(tFilePath, FileMode.Open, FileAccess.Read, FileShare.None));


                brDataFile.BaseStream.Position = 256;

                // One trace-half byte applies to all four traces; the 4 bytes after it are
                // skipped.
                _TrcPara[0]._TraceHalf = brDataFile.ReadByte();
                _TrcPara[1]._TraceHalf = _TrcPara[0]._TraceHalf;
                _TrcPara[2]._TraceHalf = _TrcPara[0]._TraceHalf;
                _TrcPara[3]._TraceHalf = _TrcPara[0]._TraceHalf;
                brDataFile.BaseStream.Position += 4;

                // RefLeveldBm keeps the stored level and RefLevel adds the offset, so a stored -20
                // with offset 5 shows -15. Unlike the live path, no unit conversion is applied
                // here.
                _SpePara.RefLevel = brDataFile.ReadDouble();
                _SpePara.RefLeveldBm = _SpePara.RefLevel;
                _SpePara.RefOffset = brDataFile.ReadDouble();
                _SpePara.RefLevel += _SpePara.RefOffset;
                _SpePara.CenterFreq = brDataFile.ReadDouble();
                _SpePara.CenterFreqStep = brDataFile.ReadDouble();
                _SpePara.Span = brDataFile.ReadDouble();
                _SpePara.StartFreq = brDataFile.ReadDouble();
                _SpePara.EndFreq = brDataFile.ReadDouble();
                brDataFile.BaseStream.Position += 8;
                _SpePara.VBW = brDataFile.ReadDouble();
                _SpePara.RBW = brDataFile.ReadDouble();
                _SpePara.SwpTime = brDataFile.ReadDouble();
                _SpePara.VBWrbm = brDataFile.ReadDouble();
                brDataFile.BaseStream.Position += 8;

                _SpePara.flag_Atten = brDataFile.ReadByte();
                _SpePara.flag_PreAmp = brDataFile.ReadByte();
                _SpePara.flag_Scale = brDataFile.ReadByte();
                _SpePara.flag_ScaleType = brDataFile.ReadByte();
                _SpePara.value_Atten = brDataFile.ReadByte();
                brDataFile.BaseStream.Position += 2;
                _SpePara.flag_RBW = brDataFile.ReadByte();
                _SpePara.flag_VBW = brDataFile.ReadByte();
                _SpePara.flag_BW = brDataFile.ReadByte();
                brDataFile.BaseStream.Position += 1;
                _SpePara.flag_SwpTime = brDataFile.ReadByte();
                _SpePara.flag_Swp = brDataFile.ReadByte();
                _SpePara.flag_FastSwp = brDataFile.ReadByte();
                brDataFile.BaseStream.Position += 1;
                _SpePara.flag_Average = brDataFile.ReadByte();
                _SpePara.flag_AM = brDataFile.ReadByte();
                _SpePara.flag_FM = brDataFile.ReadByte();
                _SpePara.flag_ExtIn = brDataFile.ReadByte();
                brDataFile.BaseStream.Position += 3;
                _SpePara.Span0_ETrg = brDataFile.ReadByte();
                _SpePara.Span0_Mode = brDataFile.ReadByte();
                _SpePara.Span0_VtrgX = brDataFile.ReadUInt16();
                _SpePara.Span0_VtrgValue = brDataFile.ReadDouble();

                // Three optional fields follow, each present only when preceded by the two-byte
                // tag 0x1476. If the tag is absent the reader steps back two bytes, so the same
                // bytes are tried as the next tag. The first two present fields are skipped (8 and
                // 1 bytes); the third holds the PSD byte, and its presence alone sets
                // flag_PSDEnable.
                brDataFile.BaseStream.Position += 36;
                UInt16 flag = brDataFile.ReadUInt16();
                if (flag == 0x1476)
                {
                    brDataFile.BaseStream.Position += 8;
                }
                else
                {
                    brDataFile.BaseStream.Position -= 2;
                }

                flag = brDataFile.ReadUInt16();
                if (flag == 0x1476)
                {
                    brDataFile.BaseStream.Position += 1;
                }
                else
                {
                    brDataFile.BaseStream.Position -= 2;
                }

                flag = brDataFile.ReadUInt16();
                if (flag == 0x1476)
                {
                    _SpePara.flag_PSD = brDataFile.ReadByte();
                    _SpePara.flag_PSDEnable = true;
                }
                else
                {
                    brDataFile.BaseStream.Position -= 2;
                    _SpePara.flag_PSDEnable = false;
                }

                // Nine bytes per trace: mode, detector, detector flag, video average value,
                // average count, average flag and one pad byte.
                brDataFile.BaseStream.Position = 768;
                for (int i = 0; i < _TRACEN_NUM; i++)
                {
                    _TrcPara[i]._TraceMode = brDataFile.ReadByte();
                    _TrcPara[i]._TraceDte = brDataFile.ReadByte();
                    _TrcPara[i]._TraceDteflag = brDataFile.ReadByte();
                    _TrcPara[i]._TraceVideoAvgValue = brDataFile.ReadUInt16();
                    // The stored count is reduced by one; ReadUInt16 promotes to int before the
                    // subtraction, so a stored 0 becomes -1, which the cast turns into
                    // UInt32.MaxValue in the default unchecked context.
                    _Traces[i]._AVGConut = (UInt32)(brDataFile.ReadUInt16() - 1);
                    _TrcPara[i]._TraceAvgflag = brDataFile.ReadByte();
                    brDataFile.BaseStream.Position += 1;
                }

                // 55 bytes per marker: pixel X, value X, pixel Y, value Y, delta pixel X, delta
                // value X, delta pixel Y and delta value Y, each pixel field followed by two pad
                // bytes, then one pad byte, four flag bytes and two more pad bytes; the six
                // markers end at 1610.
                brDataFile.BaseStream.Position = 1280;

                for (int i = 0; i < _MARKER_NUM; i++)
                {
                    _Markers[i]._MakerX = brDataFile.ReadUInt16();
                    brDataFile.BaseStream.Position += 2;
                    _Markers[i]._MakerXValue = brDataFile.ReadDouble();
                    _Markers[i]._MakerY = brDataFile.ReadUInt16();
                    brDataFile.BaseStream.Position += 2;
                    _Markers[i]._MakerYValue = brDataFile.ReadDouble();
                    // The dBm copies and the *Set copies keep the stored values: AdjustMarker
                    // later rewrites _MakerYValue, _DeltaXValue and _DeltaYValue, while
                    // ReCalcMarkY and AdjustTraceViewMarker read these copies.
                    _Markers[i]._MakerYValuedBm = _Markers[i]._MakerYValue;
                    _Markers[i]._DeltaX = brDataFile.ReadUInt16();
                    brDataFile.BaseStream.Position += 2;
                    _Markers[i]._DeltaXValue = brDataFile.ReadDouble();
                    _Markers[i]._DeltaXValueSet = _Markers[i]._DeltaXValue;
                    _Markers[i]._DeltaY = brDataFile.ReadUInt16();
                    brDataFile.BaseStream.Position += 2;
                    _Markers[i]._DeltaYValue = brDataFile.ReadDouble();
                    _Markers[i]._DeltaYValuedBm = _Markers[i]._DeltaYValue;
                    _Markers[i]._DeltaYValueSet = _Markers[i]._DeltaYValue;
                    brDataFile.BaseStream.Position += 1;
                    _MkrPara[i]._flag_MarkerOn = brDataFile.ReadByte();
                    _MkrPara[i]._flag_DeltaOn = brDataFile.ReadByte();
                    _MkrPara[i]._flag_Mode = brDataFile.ReadByte();
                    _MkrPara[i]._flag_Trace = brDataFile.ReadByte();
                    // Modes above 2 are clamped to 0, so later switches only meet 0, 1 or 2.
                    if (_MkrPara[i]._flag_Mode > 2)
                    {
                        _MkrPara[i]._flag_Mode = 0;
                    }
                    brDataFile.BaseStream.Position += 2;
                }


                // Samples are 14 bytes each (X double, Y float, pixel UInt16), 6,454 bytes per
                // trace. Blank traces (mode 4) are not stored, so the next non-blank trace follows
                // directly: with traces 0 and 2 blank, trace 1 starts at 3328 and trace 3 at 9782.
                brDataFile.BaseStream.Position = 3328;

                for (int i = 0; i < _TRACEN_NUM; i++)
                {
                    if (4 != _TrcPara[i]._TraceMode)
                    {
                        for (int j = 0; j < _DATA_NUM; j++)
                        {
                            _Traces[i]._TraceXData[j] = brDataFile.ReadDouble();
                            _Traces[i]._TraceYData[j] = brDataFile.ReadSingle();
                            _Traces[i]._TraceXY[j] = brDataFile.ReadUInt16();
                        }
                    }
                }

                // Noise markers are recomputed only now, because marker_noise needs the Y samples
                // just read; the stored marker Y value is replaced.
                for (int i = 0; i < _MARKER_NUM; i++)
                {
                    if (2 == _MkrPara[i]._flag_Mode)
                    {
                        _Markers[i]._MakerYValue = marker_noise(_SpePara, _Markers[i]._MakerX, _Traces[_MkrPara[i]._flag_Trace]._TraceYData);
                        _Markers[i]._MakerYValuedBm = _Markers[i]._MakerYValue;
                    }
                }

                brDataFile.Close();
            }
            catch 
            {
                // Any read failure closes the file, shows this message and leaves whatever fields
                // were already read. The constructor still goes on to wire up the graphs.
                if (brDataFile != null)
                {
                    brDataFile.Close();
                }
                MessageBox.Show("Open file fault,check again please.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Estimates a noise-marker level from 23 trace points around mrkloc, normalised by RBW.
        /// Any mrkloc is clamped into the window, but the trace needs at least 461 points,
        /// flag_Average must be 0..3 for the correction lookup, and RBW must be positive for a
        /// finite result.
        /// </summary>
        private double marker_noise(cInstrumentPara tSpePara, int mrkloc, float[] trace)
        {
            double std_dev = 1.066;
            int mrpanwidth = 22;
            int halfwidth = 11;
            int j, k;
            double nsum, dpower;
            float [] meannoise = new float[4];
            meannoise[0] = 2.51F;
            meannoise[1] = 2.51F;
            meannoise[2] = 1.05F;
            meannoise[3] = 1.05F;

            // The noise window spans 23 points, halfwidth on each side of the marker. Near either edge
            // it is clamped to stay inside 0..460. For example, mrkloc 5 gives j=0, k=22, and
            // mrkloc 455 gives j=438, k=460.
            j = mrkloc - halfwidth; k = mrkloc + halfwidth;
            if (mrkloc <= halfwidth)
            {
                j = 0; k = mrpanwidth;
            }
            if (mrkloc >= 460 - halfwidth)
            {
                j = 460 - mrpanwidth; k = 460;
            }
            // Only the first point of the window is tested. Below -547.60 the level comes from the
            // settings instead, RefLevel - 100.4 - 10*log10(RBW): RefLevel 0 with RBW 1,000,000
            // gives -160.4.
            if (trace[j] < -547.60)
            {
                return tSpePara.RefLevel-100.4-10.0*Math.Log10(tSpePara.RBW);
            }
            else
            {
                // Each point is shifted by the mean-noise correction, turned into linear power and
                // summed; the sum is divided by RBW, the 23 points and 1.066, turned back into dB
                // and the correction removed. All 23 points at -80 with flag_Average 0 and RBW
                // 1,000,000 give about -140.28.
                nsum = 0.0;
                for (int i = j; i <= k; i++)
                {
                    // meannoise is indexed by flag_Average, 0 to 3; 3 is voltage averaging.
                    nsum = nsum + Math.Pow(10.0, (trace[i] + meannoise[tSpePara.flag_Average]) / 10.0F);
                }

                dpower = 10.0 * Math.Log10(nsum / (tSpePara.RBW * (mrpanwidth + 1) * std_dev));
                dpower = dpower - meannoise[tSpePara.flag_Average];
                return dpower;
            }
        }

        /// <summary>
        /// Consumer loop run by _ThreadComm until it is aborted. Each cycle holds tMonitorThread
        /// while taking one entry, sending it and decoding any reply; when the queue is empty it
        /// sleeps 100 ms while still holding the lock, then releases it.
        /// </summary>
        private void ThreadComm()
        {
            string Input, head;

            // One reply buffer reused for every Def exchange; its fields are read at fixed
            // offsets, with the payload starting at byte 29.
            byte [] buffer = new byte[SCPI._NUM_MAXFRAMELEN];

            int tOffset = -1;
            Int32 ctSendDefbuflen = 0;

            while (true)
            {
                Monitor.Enter(tMonitorThread);
                
                object iQueue = _SCPIQueue.Get();
                if (null == iQueue)
                {
                    Thread.Sleep(100);
                    Monitor.Exit(tMonitorThread);
                    continue;
                }

                // Entries must be strings of at least three characters. The prefix is cut off and
                // a newline appended, so "Std:CALCulate:MARKer1:X 1000" goes out as
                // ":CALCulate:MARKer1:X 1000\n". Entries with any other prefix are dequeued and
                // dropped.
                Input = (string)iQueue;

                head = Input.Substring(0, 3);
                Input = Input.Substring(3, Input.Length - 3)+"\n";
                
                if ("Std" == head)
                {
                    // Std commands are sent without reading a reply.
                    SCPI.StdSCPI(Input , _VIDeviceID, false);
                }

                if ("Def" == head)
                {
                    // Def exchanges fill buffer and report success, which is stored in flag_CMM;
                    // only a successful exchange is decoded.
                    _SpePara.flag_CMM = SCPI.DefSCPI(Input, _VIDeviceID, ref buffer, out ctSendDefbuflen);

                    if (true == _SpePara.flag_CMM)
                    {
                        // Default payload offset; only case 0x04 reads from it directly, and case
                        // 0x03 resets it.
                        tOffset = 29;
                        try
                        {
                            // The function code picks which shared arrays the reply overwrites.
                            // Any exception while decoding, such as a short reply or a trace index
                            // above 3, abandons the rest of that reply through the catch below;
                            // fields already written stay.
                            switch (buffer[SCPI._INDEX_FUNCODE])
                            {
                              
                                case 0x01:
                                    _SpePara.flag_Atten = buffer[29];            //0-Manual,1-Auto
                                    _SpePara.flag_PreAmp = buffer[30];           //0-Off,1-On
                                    _SpePara.flag_Scale = buffer[31];            //0-1dBdiv,1-2dBdiv,2-5dBdiv,3-10dBdiv
                                    _SpePara.flag_ScaleType = buffer[32];        //0-LOG,1-LIN
                                    _SpePara.value_Atten = buffer[33];           //Atten Value in (2dB)
                                    _SpePara.flag_RBW = buffer[34];              //RBW flag
                                    _SpePara.flag_VBW = buffer[35];              //VBW flag
                                    _SpePara.flag_BW = buffer[36];              //BW flag
                                    _SpePara.flag_SwpTime = buffer[37];
                                    _SpePara.flag_Swp = buffer[38];              //0-Single,1-Continue
                                    _SpePara.flag_FastSwp = buffer[39];          //0-Normal,1-Fast
                                    _SpePara.flag_Average = buffer[40];          //0-Auto.1-Log,2-Power,3-Voltage
                                    _SpePara.flag_AM = buffer[41];               //0-Off,1-On
                                    _SpePara.flag_FM = buffer[42];               //0-Off,1-On
                                    _SpePara.flag_ExtIn = buffer[43];            //0-Off,1-On
                                    _SpePara.RefLevel = BitConverter.ToDouble(buffer, 44); //Ref Level
                                    _SpePara.RefOffset = BitConverter.ToDouble(buffer, 52);//Ref Offset
                                    _SpePara.CenterFreq = BitConverter.ToDouble(buffer, 60); //Center Freq
                                    _SpePara.CenterFreqStep = BitConverter.ToDouble(buffer, 68);//Center Freq Step
                                    _SpePara.Span = BitConverter.ToDouble(buffer, 76);      //Span
                                    _SpePara.StartFreq = BitConverter.ToDouble(buffer, 84); //Start Freq
                                    _SpePara.EndFreq = BitConverter.ToDouble(buffer, 92);   //Stop Freq
                                    _SpePara.VBW = BitConverter.ToDouble(buffer, 100);      //VBW
                                    _SpePara.RBW = BitConverter.ToDouble(buffer, 108);      //RBW
                                    _SpePara.SwpTime = BitConverter.ToDouble(buffer, 116); //Sweep Time
                                    _SpePara.VBWrbm = BitConverter.ToDouble(buffer, 124);   //VBW/RBW
                                    _SpePara.flag_UnCal = buffer[132];        //0-On,1-Off
                                    _SpePara.flag_FFT = buffer[133];         //0-FFT Off,1-FFT On
                                    _SpePara.flag_YLog = buffer[134];        //0-dBm,1-dBmV,2-dBuV
                                    _SpePara.flag_YLin = buffer[135];        //0-W,1-V
                                    // The display unit comes from the log unit byte when the scale
                                    // type is 0 and from the linear unit byte otherwise.
                                    if (0 == _SpePara.flag_ScaleType)
                                    {
                                        _SpePara.CYUnit = (EDATAUNIT)_SpePara.flag_YLog;
                                    }
                                    else
                                    {
                                        _SpePara.CYUnit = (EDATAUNIT)_SpePara.flag_YLin;
                                    }

                                    _SpePara.Span0_ETrg = buffer[136];       //0-disable,1-enable
                                    _SpePara.Span0_Mode = buffer[137];       //0-video,1-ext
                                    _SpePara.Span0_VtrgX = BitConverter.ToUInt16(buffer, 138);
                                    _SpePara.Span0_VtrgValue = BitConverter.ToDouble(buffer, 140);

                                    _SpePara.flag_OL = buffer[148];      //0-Off,1-On
                                    // The PSD byte is kept only when GetDeviceInfo found PSD
                                    // support; otherwise PSD is forced off.
                                    if (_SpePara.flag_PSDEnable)
                                    {
                                        _SpePara.flag_PSD = buffer[149];
                                    }
                                    else
                                    {
                                        _SpePara.flag_PSD = 0;
                                    }

                                    // RefLeveldBm keeps the raw dBm level; RefLevel becomes level
                                    // plus offset converted into the display unit, so -20 dBm with
                                    // offset 5 shown in dBm gives -15.
                                    _SpePara.RefLeveldBm = _SpePara.RefLevel;
                                    _SpePara.RefLevel = CDATACOVER.ConverUnitValue(_SpePara.RefLevel+_SpePara.RefOffset, EDATAUNIT.dBm, _SpePara.CYUnit);


                                    AdjustPara();
                                    break;

                                // All four trace settings: byte 29 is the shared trace-half value,
                                // then six bytes per trace from 30 (mode, detector, detector flag,
                                // two-byte video average value, average flag).
                                case 0x02:
                                    _TrcPara[0]._TraceHalf = buffer[29];
                                    _TrcPara[0]._TraceMode = buffer[30];
                                    _TrcPara[0]._TraceDte = buffer[31];
                                    _TrcPara[0]._TraceDteflag = buffer[32];
                                    _TrcPara[0]._TraceVideoAvgValue = BitConverter.ToUInt16(buffer, 33);
                                    _TrcPara[0]._TraceAvgflag = buffer[35];

                                    _TrcPara[1]._TraceHalf = buffer[29];
                                    _TrcPara[1]._TraceMode = buffer[36];
                                    _TrcPara[1]._TraceDte = buffer[37];
                                    _TrcPara[1]._TraceDteflag = buffer[38];
                                    _TrcPara[1]._TraceVideoAvgValue = BitConverter.ToUInt16(buffer, 39);
                                    _TrcPara[1]._TraceAvgflag = buffer[41];

                                    _TrcPara[2]._TraceHalf = buffer[29];
                                    _TrcPara[2]._TraceMode = buffer[42];
                                    _TrcPara[2]._TraceDte = buffer[43];
                                    _TrcPara[2]._TraceDteflag = buffer[44];
                                    _TrcPara[2]._TraceVideoAvgValue = BitConverter.ToUInt16(buffer, 45);
                                    _TrcPara[2]._TraceAvgflag = buffer[47];

                                    _TrcPara[3]._TraceHalf = buffer[29];
                                    _TrcPara[3]._TraceMode = buffer[48];
                                    _TrcPara[3]._TraceDte = buffer[49];
                                    _TrcPara[3]._TraceDteflag = buffer[50];
                                    _TrcPara[3]._TraceVideoAvgValue = BitConverter.ToUInt16(buffer, 51);
                                    _TrcPara[3]._TraceAvgflag = buffer[53];

                                    AdjustTracePara();
                                    break;

                                // One full trace: byte 30 is the trace index, its settings follow,
                                // and 461 samples start at 39 at 14 bytes each, so the reply needs
                                // 6,493 bytes. Unlike the file reader, the average count is stored
                                // as received.
                                case 0x03:
                                    byte TrcIndex = buffer[30];
                                    _TrcPara[TrcIndex]._TraceHalf = buffer[29];
                                    _TrcPara[TrcIndex]._TraceMode = buffer[31];
                                    _TrcPara[TrcIndex]._TraceDte = buffer[32];
                                    _TrcPara[TrcIndex]._TraceDteflag = buffer[33];
                                    _TrcPara[TrcIndex]._TraceVideoAvgValue = BitConverter.ToUInt16(buffer, 34);
                                    _Traces[TrcIndex]._AVGConut = BitConverter.ToUInt16(buffer, 36);
                                    _TrcPara[TrcIndex]._TraceAvgflag = buffer[38];

                                    tOffset = 39;
                                    
                                    for (int i = 0; i < _DATA_NUM; i++)
                                    {
                                        _Traces[TrcIndex]._TraceXData[i] = BitConverter.ToDouble(buffer, tOffset);
                                        tOffset += 8;
                                        _Traces[TrcIndex]._TraceYData[i] = BitConverter.ToSingle(buffer, tOffset);
                                        tOffset += 4;
                                        _Traces[TrcIndex]._TraceXY[i] = BitConverter.ToUInt16(buffer, tOffset);
                                        tOffset += 2;
                                    }
                                    // Trace settings and data are pushed to the graphs only after
                                    // the trace at index 3 is decoded; earlier traces wait in the
                                    // shared arrays until then.
                                    if (3 == TrcIndex)
                                    {
                                        AdjustTracePara();
                                        AdjustTrace();
                                    }
                                    break;

                                // Pixel positions only: per trace a two-byte average count and 461
                                // two-byte pixel values, 924 bytes each from offset 29, then the
                                // overload byte at 3725. X and Y values are left as they were.
                                case 0x04:
                                    for (int j = 0; j < _TRACEN_NUM; j++)
                                    {
                                        _Traces[j]._AVGConut = BitConverter.ToUInt16(buffer, tOffset);
                                        tOffset += 2;
                                        for (int i = 0; i < _DATA_NUM; i++)
                                        {
                                            _Traces[j]._TraceXY[i] = BitConverter.ToUInt16(buffer, tOffset);
                                            tOffset +=2;
                                        }
                                    }
                                    _SpePara.flag_OL = buffer[tOffset];
                                    AdjustPara();
                                    AdjustTrace();
                                    break;

                                // Four bytes per marker from 29: on flag, delta flag, mode and
                                // trace; modes above 2 are clamped to 0 as in the file reader.
                                case 0x05:
                                    _MkrPara[0]._flag_MarkerOn = buffer[29];
                                    _MkrPara[0]._flag_DeltaOn = buffer[30];
                                    _MkrPara[0]._flag_Mode = buffer[31];
                                    _MkrPara[0]._flag_Trace = buffer[32];
                                    _MkrPara[1]._flag_MarkerOn = buffer[33];
                                    _MkrPara[1]._flag_DeltaOn = buffer[34];
                                    _MkrPara[1]._flag_Mode = buffer[35];
                                    _MkrPara[1]._flag_Trace = buffer[36];
                                    _MkrPara[2]._flag_MarkerOn = buffer[37];
                                    _MkrPara[2]._flag_DeltaOn = buffer[38];
                                    _MkrPara[2]._flag_Mode = buffer[39];
                                    _MkrPara[2]._flag_Trace = buffer[40];
                                    _MkrPara[3]._flag_MarkerOn = buffer[41];
                                    _MkrPara[3]._flag_DeltaOn = buffer[42];
                                    _MkrPara[3]._flag_Mode = buffer[43];
                                    _MkrPara[3]._flag_Trace = buffer[44];
                                    _MkrPara[4]._flag_MarkerOn = buffer[45];
                                    _MkrPara[4]._flag_DeltaOn = buffer[46];
                                    _MkrPara[4]._flag_Mode = buffer[47];
                                    _MkrPara[4]._flag_Trace = buffer[48];
                                    _MkrPara[5]._flag_MarkerOn = buffer[49];
                                    _MkrPara[5]._flag_DeltaOn = buffer[50];
                                    _MkrPara[5]._flag_Mode = buffer[51];
                                    _MkrPara[5]._flag_Trace = buffer[52];
                                    
                                    for (int i = 0; i < _MARKER_NUM; i++)
                                    {
                                        if (_MkrPara[i]._flag_Mode > 2)
                                        {
                                            _MkrPara[i]._flag_Mode = 0;
                                        }
                                    }
                                    AdjustMkrPara();
                                    break;

                                // Pixel X and Y for the six markers (29..52), delta pixels
                                // (53..76), then X and Y values (77..172) and delta values
                                // (173..268) as doubles.
                                case 0x06:
                                    _Markers[0]._MakerX = BitConverter.ToUInt16(buffer, 29);
                                    _Markers[0]._MakerY = BitConverter.ToUInt16(buffer, 31);
                                    _Markers[1]._MakerX = BitConverter.ToUInt16(buffer, 33);
                                    _Markers[1]._MakerY = BitConverter.ToUInt16(buffer, 35);
                                    _Markers[2]._MakerX = BitConverter.ToUInt16(buffer, 37);
                                    _Markers[2]._MakerY = BitConverter.ToUInt16(buffer, 39);
                                    _Markers[3]._MakerX = BitConverter.ToUInt16(buffer, 41);
                                    _Markers[3]._MakerY = BitConverter.ToUInt16(buffer, 43);
                                    _Markers[4]._MakerX = BitConverter.ToUInt16(buffer, 45);
                                    _Markers[4]._MakerY = BitConverter.ToUInt16(buffer, 47);
                                    _Markers[5]._MakerX = BitConverter.ToUInt16(buffer, 49);
                                    _Markers[5]._MakerY = BitConverter.ToUInt16(buffer, 51);
                                    _Markers[0]._DeltaX = BitConverter.ToUInt16(buffer, 53);
                                    _Markers[0]._DeltaY = BitConverter.ToUInt16(buffer, 55);
                                    _Markers[1]._DeltaX = BitConverter.ToUInt16(buffer, 57);
                                    _Markers[1]._DeltaY = BitConverter.ToUInt16(buffer, 59);
                                    _Markers[2]._DeltaX = BitConverter.ToUInt16(buffer, 61);
                                    _Markers[2]._DeltaY = BitConverter.ToUInt16(buffer, 63);
                                    _Markers[3]._DeltaX = BitConverter.ToUInt16(buffer, 65);
                                    _Markers[3]._DeltaY = BitConverter.ToUInt16(buffer, 67);
                                    _Markers[4]._DeltaX = BitConverter.ToUInt16(buffer, 69);
                                    _Markers[4]._DeltaY = BitConverter.ToUInt16(buffer, 71);
                                    _Markers[5]._DeltaX = BitConverter.ToUInt16(buffer, 73);
                                    _Markers[5]._DeltaY = BitConverter.ToUInt16(buffer, 75);

                                    _Markers[0]._MakerXValue = BitConverter.ToDouble(buffer, 77);
                                    _Markers[0]._MakerYValue = BitConverter.ToDouble(buffer, 85);
                                    _Markers[1]._MakerXValue = BitConverter.ToDouble(buffer, 93);
                                    _Markers[1]._MakerYValue = BitConverter.ToDouble(buffer, 101);
                                    _Markers[2]._MakerXValue = BitConverter.ToDouble(buffer, 109);
                                    _Markers[2]._MakerYValue = BitConverter.ToDouble(buffer, 117);
                                    _Markers[3]._MakerXValue = BitConverter.ToDouble(buffer, 125);
                                    _Markers[3]._MakerYValue = BitConverter.ToDouble(buffer, 133);
                                    _Markers[4]._MakerXValue = BitConverter.ToDouble(buffer, 141);
                                    _Markers[4]._MakerYValue = BitConverter.ToDouble(buffer, 149);
                                    _Markers[5]._MakerXValue = BitConverter.ToDouble(buffer, 157);
                                    _Markers[5]._MakerYValue = BitConverter.ToDouble(buffer, 165);
                                    _Markers[0]._DeltaXValue = BitConverter.ToDouble(buffer, 173);
                                    _Markers[0]._DeltaYValue = BitConverter.ToDouble(buffer, 181);
                                    _Markers[1]._DeltaXValue = BitConverter.ToDouble(buffer, 189);
                                    _Markers[1]._DeltaYValue = BitConverter.ToDouble(buffer, 197);
                                    _Markers[2]._DeltaXValue = BitConverter.ToDouble(buffer, 205);
                                    _Markers[2]._DeltaYValue = BitConverter.ToDouble(buffer, 213);
                                    _Markers[3]._DeltaXValue = BitConverter.ToDouble(buffer, 221);
                                    _Markers[3]._DeltaYValue = BitConverter.ToDouble(buffer, 229);
                                    _Markers[4]._DeltaXValue = BitConverter.ToDouble(buffer, 237);
                                    _Markers[4]._DeltaYValue = BitConverter.ToDouble(buffer, 245);
                                    _Markers[5]._DeltaXValue = BitConverter.ToDouble(buffer, 253);
                                    _Markers[5]._DeltaYValue = BitConverter.ToDouble(buffer, 261);

                                    // Raw dBm copies are taken before AdjustMarker converts
                                    // _MakerYValue and turns the delta values into differences.
                                    for (int i = 0; i < _MARKER_NUM; i++)
                                    {
                                        _Markers[i]._MakerYValuedBm = _Markers[i]._MakerYValue;
                                        _Markers[i]._DeltaYValuedBm = _Markers[i]._DeltaYValue;
                                    }
  

                                    AdjustMarker();
                                    break;

                                default:
                                    break;
                            }
                        }
                        catch
                        {
                            // Releases the lock this cycle took before moving to the next entry;
                            // without it StopThread would block on the lock.
                            Monitor.Exit(tMonitorThread);
                            continue;
                        }
                    }
                }

                Monitor.Exit(tMonitorThread);
            }
        }

        /// <summary>
        /// True when the constructor opened an instrument; Dispose checks it before touching
        /// threads and handles.
        /// </summary>
        private bool _flag_Monitor = false;

        /// <summary>
        /// Producer loop run by _ThreadSCPI: every 100 ms it queues the same seven Def polls
        /// (state, four traces, two marker blocks), whether or not the previous ones have been
        /// consumed.
        /// </summary>
        void ThreadSCPI()
        {    
            while (true)
            {
                _SCPIQueue.Insert("Def:DEBug:REMote STATE");
                _SCPIQueue.Insert("Def:DEBug:REMote TRACe1");
                _SCPIQueue.Insert("Def:DEBug:REMote TRACe2");
                _SCPIQueue.Insert("Def:DEBug:REMote TRACe3");
                _SCPIQueue.Insert("Def:DEBug:REMote TRACe4");
                _SCPIQueue.Insert("Def:DEBug:REMote PMARker");
                _SCPIQueue.Insert("Def:DEBug:REMote DMARker");

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Clears the whole display to black, calls OnPaint on all four graphs, visible or not, and
        /// then on the marker strip. Returns false at the first part that reports failure, skipping
        /// the rest, or on any exception.
        /// </summary>
        public bool OnPaint(Graphics tCanvas)
        {
            try
            {
                using (SolidBrush tBack = new SolidBrush(Color.Black))
                {
                    tCanvas.FillRectangle(tBack, _DisplayRect);
                }

                for (int i = 0; i < GRAPH_NUM; i++)
                {
                    if (!_Graphs[i].OnPaint(tCanvas))
                    {
                        return false;
                    }
                }

                if (!_MarkerView.OnPaint(tCanvas))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Forwards the event to all four graphs, hidden ones included; the two click handlers
        /// below do the same.
        /// </summary>
        public void OnMouseMove(MouseEventArgs e)
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].OnMouseMove(e);
            }
        }

        public void OnDoubleClick()
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].OnDoubleClick();
            }
        }

        public void OnClick()
        {
            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].OnClick();
            }
        }

        /// <summary>
        /// Live mode only. Both threads must currently be suspended by Pause, since Thread.Resume
        /// throws ThreadStateException otherwise; insertion is re-enabled only once the threads run
        /// again.
        /// </summary>
        public void Run()
        {
            _ThreadComm.Resume();
            _ThreadSCPI.Resume();
            _SCPIQueue.Insertable = true;
        }

        /// <summary>
        /// Live mode only, undone by Run. Insertion is refused before the threads are suspended,
        /// and ThreadComm may be stopped while holding tMonitorThread.
        /// </summary>
        public void Pause()
        {
            _SCPIQueue.Insertable = false;
            _ThreadComm.Suspend();
            _ThreadSCPI.Suspend();
        }

        /// <summary>
        /// Entries must start with "Std" or "Def"; ThreadComm strips that prefix before sending.
        /// </summary>
        public void InsertSCPI(object SCPI)
        {
            _SCPIQueue.Insert(SCPI);
        }

        /// <summary>
        /// Live mode only: both threads are aborted, the VI handles closed and the address removed
        /// through cInstrument.RemoveIST. Every exception is caught and ignored, so Dispose itself
        /// does not throw.
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (_flag_Monitor)
                {
                    _ThreadSCPI.Abort();
                    _ThreadComm.Abort();

                    VI.CloseResMag(_VIDeviceID);
                    VI.CloseInstrument(_VIResMag);
                    cInstrument.RemoveIST(_VIDeviceAddress);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds an eight-column table (file name, settings, trace settings, then one row per
        /// sample) and writes it as comma-separated ASCII text. Returns false when the dialog is
        /// cancelled or opening or writing the file throws, true otherwise.
        /// </summary>
        public bool ExportDateCSV()
        {
            DataTable tTable = new DataTable();

            int rowv = -1;

            for (int j = 0; j < 8; j++)
            {
                tTable.Columns.Add();
            }

            // Rows that never get values, such as the first of the two rows added together below
            // or a row whose switch meets an unlisted value, keep DBNull cells, which are written
            // as empty fields.
            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "File:";
            tTable.Rows[rowv][1] = _FileName;
            tTable.Rows[rowv][2] = "";
            tTable.Rows[rowv][3] = "";
            tTable.Rows[rowv][4] = "";
            tTable.Rows[rowv][5] = "";
            tTable.Rows[rowv][6] = "";
            tTable.Rows[rowv][7] = "";


            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "";
            tTable.Rows[rowv][1] = "";
            tTable.Rows[rowv][2] = "";
            tTable.Rows[rowv][3] = "";
            tTable.Rows[rowv][4] = "";
            tTable.Rows[rowv][5] = "";
            tTable.Rows[rowv][6] = "";
            tTable.Rows[rowv][7] = "";

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "System Parameter ";
            tTable.Rows[rowv][1] = "";
            tTable.Rows[rowv][2] = "";
            tTable.Rows[rowv][3] = "";
            tTable.Rows[rowv][4] = "";
            tTable.Rows[rowv][5] = "";
            tTable.Rows[rowv][6] = "";
            tTable.Rows[rowv][7] = "";

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "Ref Level";
            // The reference level written is RefLeveldBm passed through ReturnPSDValue, the same
            // conversion the trace Y values get below, not the offset display value in RefLevel.
            tTable.Rows[rowv][1] = _SpePara.ReturnPSDValue(_SpePara.RefLeveldBm).ToString("0.00");
            tTable.Rows[rowv][2] = "Ref Offset";
            tTable.Rows[rowv][3] = _SpePara.RefOffset.ToString();
            tTable.Rows[rowv][4] = "Center Freq.";
            tTable.Rows[rowv][5] = _SpePara.CenterFreq.ToString() ;
            tTable.Rows[rowv][6] = "Span";
            tTable.Rows[rowv][7] = _SpePara.Span.ToString();

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "Start Freq.";
            tTable.Rows[rowv][1] = _SpePara.StartFreq.ToString();
            tTable.Rows[rowv][2] = "Stop Freq.";
            tTable.Rows[rowv][3] = _SpePara.EndFreq.ToString();
            tTable.Rows[rowv][4] = "VBW";
            tTable.Rows[rowv][5] = _SpePara.VBW.ToString();
            tTable.Rows[rowv][6] = "VBW Flag";
            if (0 == _SpePara.flag_VBW)
            {
                tTable.Rows[rowv][7] = "Auto";
            }
            else
            {
                tTable.Rows[rowv][7] = "Manual";
            }

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "RBW";
            tTable.Rows[rowv][1] = _SpePara.RBW.ToString();
            tTable.Rows[rowv][2] = "RBW Flag";
            if (0 == _SpePara.flag_RBW)
            {
                tTable.Rows[rowv][3] = "Auto";
            }
            else
            {
                tTable.Rows[rowv][3] = "Manual";
            }
            tTable.Rows[rowv][4] = "VBW/RBW";
            tTable.Rows[rowv][5] = _SpePara.VBWrbm.ToString();
            tTable.Rows[rowv][6] = "VBW/RBW Flag";
            if (0 == _SpePara.flag_BW)
            {
                tTable.Rows[rowv][7] = "Auto";
            }
            else
            {
                tTable.Rows[rowv][7] = "Manual";
            }
            

            tTable.Rows.Add(tTable.NewRow());
            rowv++;

            tTable.Rows[rowv][0] = "Sweep Time";
            tTable.Rows[rowv][1] = _SpePara.SwpTime.ToString();
            tTable.Rows[rowv][2] = "Sweep Time Flag";
            if (0 == _SpePara.flag_SwpTime)
            {
                tTable.Rows[rowv][3] = "Auto";
            }
            else
            {
                tTable.Rows[rowv][3] = "Manual";
            }

            tTable.Rows[rowv][4] = "Attenuation";
            tTable.Rows[rowv][5] = _SpePara.value_Atten.ToString();
            tTable.Rows[rowv][6] = "Attenuation Flag";
            if (0 == _SpePara.flag_Atten)
            {
                tTable.Rows[rowv][7] = "Auto";
            }
            else
            {
                tTable.Rows[rowv][7] = "Manual";
            }

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "Scale DIV";

            switch (_SpePara.flag_Scale)
            {
                case 0:
                    tTable.Rows[rowv][1] = "1";
                    break;

                case 1:
                    tTable.Rows[rowv][1] = "2";
                    break;

                case 2:
                    tTable.Rows[rowv][1] = "5";
                    break;

                case 3:
                    tTable.Rows[rowv][1] = "10";
                    break;
            }

            tTable.Rows[rowv][2] = "Scale Type";
            if (0 == _SpePara.flag_ScaleType)
            {
                tTable.Rows[rowv][3] = "LOG";
            }
            else
            {
                tTable.Rows[rowv][3] = "LIN";
            }

            tTable.Rows[rowv][4] = "Sweep Mode";
            if (0 == _SpePara.flag_FastSwp)
            {
                tTable.Rows[rowv][5] = "Normal";
            }
            else
            {
                tTable.Rows[rowv][5] = "Fast";
            }

            tTable.Rows[rowv][6] = "Preamp";
            if (0 == _SpePara.flag_PreAmp)
            {
                tTable.Rows[rowv][7] = "Off";
            }
            else
            {
                tTable.Rows[rowv][7] = "On";
            }

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "PSD Mode";
            if (0 == _SpePara.flag_PSD)
            {
                tTable.Rows[rowv][1] = "Off";
            }
            else
            {
                tTable.Rows[rowv][1] = "On";
            }

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "Sweep Type";
            if (0 == _SpePara.flag_Swp)
            {
                tTable.Rows[rowv][1] = "Single";
            }
            else
            {
                tTable.Rows[rowv][1] = "Continue";
            }

            tTable.Rows[rowv][2] = "Average Type";
            switch (_SpePara.flag_Average)
            {
                case 0:
                    tTable.Rows[rowv][3] = "Auto";
                    break;

                case 1:
                    tTable.Rows[rowv][3] = "Log Power";
                    break;

                case 2:
                    tTable.Rows[rowv][3] = "Power";
                    break;

                case 3:
                    tTable.Rows[rowv][3] = "Voltage";
                    break;
            }
            tTable.Rows[rowv][4] = "";
            tTable.Rows[rowv][5] = "";
            tTable.Rows[rowv][6] = "";
            tTable.Rows[rowv][7] = "";

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "";
            tTable.Rows[rowv][1] = "";
            tTable.Rows[rowv][2] = "";
            tTable.Rows[rowv][3] = "";
            tTable.Rows[rowv][4] = "";
            tTable.Rows[rowv][5] = "";
            tTable.Rows[rowv][6] = "";
            tTable.Rows[rowv][7] = "";

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "Trace Parameter";
            tTable.Rows[rowv][1] = "";
            tTable.Rows[rowv][2] = "";
            tTable.Rows[rowv][3] = "";
            tTable.Rows[rowv][4] = "";
            tTable.Rows[rowv][5] = "";
            tTable.Rows[rowv][6] = "";
            tTable.Rows[rowv][7] = "";

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "Trace1";
            tTable.Rows[rowv][1] = "";
            tTable.Rows[rowv][2] = "Trace2";
            tTable.Rows[rowv][3] = "";
            tTable.Rows[rowv][4] = "Trace3";
            tTable.Rows[rowv][5] = "";
            tTable.Rows[rowv][6] = "Trace4";
            tTable.Rows[rowv][7] = "";


            #region trace parameter
            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "Mode";
            switch (_TrcPara[0]._TraceMode)
            {
                case 0:
                    tTable.Rows[rowv][1] = "Clear Write";
                    break;

                case 1:
                    tTable.Rows[rowv][1] = "Max Hold";
                    break;

                case 2:
                    tTable.Rows[rowv][1] = "Min Hold";
                    break;

                case 3:
                    tTable.Rows[rowv][1] = "View";
                    break;

                case 4:
                    tTable.Rows[rowv][1] = "Blank";
                    break;
            }
            tTable.Rows[rowv][2] = "Mode";
            switch (_TrcPara[1]._TraceMode)
            {
                case 0:
                    tTable.Rows[rowv][3] = "Clear Write";
                    break;

                case 1:
                    tTable.Rows[rowv][3] = "Max Hold";
                    break;

                case 2:
                    tTable.Rows[rowv][3] = "Min Hold";
                    break;

                case 3:
                    tTable.Rows[rowv][3] = "View";
                    break;

                case 4:
                    tTable.Rows[rowv][3] = "Blank";
                    break;
            }
            tTable.Rows[rowv][4] = "Mode";
            switch (_TrcPara[2]._TraceMode)
            {
                case 0:
                    tTable.Rows[rowv][5] = "Clear Write";
                    break;

                case 1:
                    tTable.Rows[rowv][5] = "Max Hold";
                    break;

                case 2:
                    tTable.Rows[rowv][5] = "Min Hold";
                    break;

                case 3:
                    tTable.Rows[rowv][5] = "View";
                    break;

                case 4:
                    tTable.Rows[rowv][5] = "Blank";
                    break;
            }

            tTable.Rows[rowv][6] = "Mode";
            switch (_TrcPara[3]._TraceMode)
            {
                case 0:
                    tTable.Rows[rowv][7] = "Clear Write";
                    break;

                case 1:
                    tTable.Rows[rowv][7] = "Max Hold";
                    break;

                case 2:
                    tTable.Rows[rowv][7] = "Min Hold";
                    break;

                case 3:
                    tTable.Rows[rowv][7] = "View";
                    break;

                case 4:
                    tTable.Rows[rowv][7] = "Blank";
                    break;
            }

            tTable.Rows.Add(tTable.NewRow());
            rowv++;

            tTable.Rows[rowv][0] = "Detector";
            switch (_TrcPara[0]._TraceDte)
            {
                case 0:
                    tTable.Rows[rowv][1] = "Auto";
                    break;

                case 1:
                    tTable.Rows[rowv][1] = "Normal";
                    break;

                case 2:
                    tTable.Rows[rowv][1] = "Average";
                    break;

                case 3:
                    tTable.Rows[rowv][1] = "Pos Peak";
                    break;

                case 4:
                    tTable.Rows[rowv][1] = "Sample";
                    break;

                case 5:
                    tTable.Rows[rowv][1] = "Neg Peak";
                    break;

            }
            tTable.Rows[rowv][2] = "Detector";
            switch (_TrcPara[1]._TraceDte)
            {
                case 0:
                    tTable.Rows[rowv][3] = "Auto";
                    break;

                case 1:
                    tTable.Rows[rowv][3] = "Normal";
                    break;

                case 2:
                    tTable.Rows[rowv][3] = "Average";
                    break;

                case 3:
                    tTable.Rows[rowv][3] = "Pos Peak";
                    break;

                case 4:
                    tTable.Rows[rowv][3] = "Sample";
                    break;

                case 5:
                    tTable.Rows[rowv][3] = "Neg Peak";
                    break;
            }
            tTable.Rows[rowv][4] = "Detector";
            switch (_TrcPara[2]._TraceDte)
            {
                case 0:
                    tTable.Rows[rowv][5] = "Auto";
                    break;

                case 1:
                    tTable.Rows[rowv][5] = "Normal";
                    break;

                case 2:
                    tTable.Rows[rowv][5] = "Average";
                    break;

                case 3:
                    tTable.Rows[rowv][5] = "Pos Peak";
                    break;

                case 4:
                    tTable.Rows[rowv][5] = "Sample";
                    break;

                case 5:
                    tTable.Rows[rowv][5] = "Neg Peak";
                    break;


            }
            tTable.Rows[rowv][6] = "Detector";
            switch (_TrcPara[3]._TraceDte)
            {
                case 0:
                    tTable.Rows[rowv][7] = "Auto";
                    break;

                case 1:
                    tTable.Rows[rowv][7] = "Normal";
                    break;

                case 2:
                    tTable.Rows[rowv][7] = "Average";
                    break;

                case 3:
                    tTable.Rows[rowv][7] = "Pos Peak";
                    break;

                case 4:
                    tTable.Rows[rowv][7] = "Sample";
                    break;

                case 5:
                    tTable.Rows[rowv][7] = "Neg Peak";
                    break;
            }
            #endregion

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "";
            tTable.Rows[rowv][1] = "";
            tTable.Rows[rowv][2] = "";
            tTable.Rows[rowv][3] = "";
            tTable.Rows[rowv][4] = "";
            tTable.Rows[rowv][5] = "";
            tTable.Rows[rowv][6] = "";
            tTable.Rows[rowv][7] = "";

            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "Trace Data";
            tTable.Rows[rowv][1] = "";
            tTable.Rows[rowv][2] = "";
            tTable.Rows[rowv][3] = "";
            tTable.Rows[rowv][4] = "";
            tTable.Rows[rowv][5] = "";
            tTable.Rows[rowv][6] = "";
            tTable.Rows[rowv][7] = "";
           
            tTable.Rows.Add(tTable.NewRow());
            rowv++;
            tTable.Rows[rowv][0] = "Trace1 X";
            tTable.Rows[rowv][1] = "Trace1 Y";
            tTable.Rows[rowv][2] = "Trace2 X";
            tTable.Rows[rowv][3] = "Trace2 Y";
            tTable.Rows[rowv][4] = "Trace3 X";
            tTable.Rows[rowv][5] = "Trace3 Y";
            tTable.Rows[rowv][6] = "Trace4 X";
            tTable.Rows[rowv][7] = "Trace4 Y";

            #region Output data

            // One row per sample; a blank trace (mode 4) leaves its two columns empty. X is
            // written with no decimals and Y, after ReturnPSDValue, with four; on the constructing
            // thread the invariant culture writes 1.5 as "1.5000".
            for (int i = 0; i < _DATA_NUM; i++)
            {
                tTable.Rows.Add(tTable.NewRow());
                rowv++;
                if (4 == _TrcPara[0]._TraceMode)
                {
                    tTable.Rows[rowv][0] = "";
                    tTable.Rows[rowv][1] = "";
                }
                else
                {
                    tTable.Rows[rowv][0] = _Traces[0]._TraceXData[i].ToString("0");
                    tTable.Rows[rowv][1] = _SpePara.ReturnPSDValue(_Traces[0]._TraceYData[i]).ToString("0.0000");
                }

                if (4 == _TrcPara[1]._TraceMode)
                {
                    tTable.Rows[rowv][2] = "";
                    tTable.Rows[rowv][3] = "";
                }
                else
                {
                    tTable.Rows[rowv][2] = _Traces[1]._TraceXData[i].ToString("0");
                    tTable.Rows[rowv][3] = _SpePara.ReturnPSDValue(_Traces[1]._TraceYData[i]).ToString("0.0000");
                }

                if (4 == _TrcPara[2]._TraceMode)
                {
                    tTable.Rows[rowv][4] = "";
                    tTable.Rows[rowv][5] = "";
                }
                else
                {
                    tTable.Rows[rowv][4] = _Traces[2]._TraceXData[i].ToString("0");
                    tTable.Rows[rowv][5] = _SpePara.ReturnPSDValue(_Traces[2]._TraceYData[i]).ToString("0.0000");
                }

                if (4 == _TrcPara[3]._TraceMode)
                {
                    tTable.Rows[rowv][6] = "";
                    tTable.Rows[rowv][7] = "";
                }
                else
                {
                    tTable.Rows[rowv][6] = _Traces[3]._TraceXData[i].ToString("0");
                    tTable.Rows[rowv][7] = _SpePara.ReturnPSDValue(_Traces[3]._TraceYData[i]).ToString("0.0000");
                }
            }

            #endregion

            string fPath = "";

            SaveFileDialog saveFile = new SaveFileDialog();

            saveFile.Filter = "CSV Text (*.CSV)|*.CSV";
            saveFile.FilterIndex = 0;
            saveFile.RestoreDirectory = true;
            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                fPath = saveFile.FileName;
            }
            saveFile.Dispose();
            // An empty path means the dialog was cancelled.
            if ("" == fPath)
            {
                return false;
            }

            BinaryWriter bw;

            try
            {
                // FileMode.Create truncates an existing file; FileShare.Read lets other processes
                // read it while it is written.
                bw = new BinaryWriter(
                    new FileStream(fPath, FileMode.Create, FileAccess.Write, FileShare.Read));
            }

            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
                
            try
            {
                // BinaryWriter.Write(byte[]) writes raw bytes with no length prefix, so the output
                // is plain text. Every field, the last included, is followed by a comma and lines
                // end in "\n" only; ASCII encoding turns non-ASCII characters, for example in the
                // file name, into '?'.
                for (int i = 0; i < tTable.Rows.Count; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        bw.Write(ASCIIEncoding.ASCII.GetBytes(tTable.Rows[i][j].ToString()));
                        bw.Write(ASCIIEncoding.ASCII.GetBytes(","));
                    }

                    bw.Write(ASCIIEncoding.ASCII.GetBytes("\n"));
                }

                bw.Close();
            }

            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                bw.Close();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hands the print object the current layout and the same settings, trace and marker
        /// objects the monitor holds.
        /// </summary>
        public void Print(ref cPrintMonitor tPrtSpectrum)
        {
            tPrtSpectrum.GraphGrid = _GraphGrid;

            tPrtSpectrum.SpePara = _SpePara;
            tPrtSpectrum.TrcPara = _TrcPara;
            tPrtSpectrum.MkrPara = _MkrPara;
            tPrtSpectrum.Traces = _Traces;
            tPrtSpectrum.Markers = _Markers;
            tPrtSpectrum.GraphPara = _GraphPara;
        }

        /// <summary>
        /// Aborts only ThreadComm; ThreadSCPI keeps queuing until Dispose. A paused monitor is
        /// resumed first, because a suspended ThreadComm may hold tMonitorThread and the Enter
        /// below would then wait forever. The wait loop runs under the lock until the thread has
        /// ended.
        /// </summary>
        public void StopThread()
        {
            if (!(_SCPIQueue.Insertable))
            {
                Run();
            }
            Monitor.Enter(tMonitorThread);
            _ThreadComm.Abort();
            while (_ThreadComm.IsAlive)
            {
                Thread.Sleep(10);
            }

            Monitor.Exit(tMonitorThread);
        }

        /// <summary>
        /// Maps a click inside graph 0's chart area to one of 461 points and asks the instrument to
        /// move the current marker there through a Std command; local marker values change only
        /// when a later marker reply arrives. Clicks outside the area are ignored.
        /// </summary>
        public void CursorMarker(Point tCursorPosition)
        {

            _TraceRect = _Graphs[0].ChartRect;

            if (tCursorPosition.X<_TraceRect.Left
                || tCursorPosition.X>_TraceRect.Right
                ||tCursorPosition.Y<_TraceRect.Top
                ||tCursorPosition.Y>_TraceRect.Bottom)
            {
                return;
            }


            // Integer division truncates. With Left 100, Width 460 and X 330 the point is 230;
            // with StartFreq 1,000,000 and Span 2,000,000 the frequency is 2,000,000. X on the
            // right edge gives point 460.
            Int32 NewPoint = 460 * (tCursorPosition.X - _TraceRect.Left) /_TraceRect.Width;
            double NewFreq = _SpePara.StartFreq + NewPoint * _SpePara.Span / 460.0;

            // After AdjustMarker, _MakerXValue - _DeltaXValue is the delta reference frequency, so
            // a delta marker is sent its offset from that reference: 2,100,000 against a reference
            // of 2,000,000 sends 100000.
            if (1 == _MkrPara[_currentMarker - 1]._flag_DeltaOn)
            {
                double Delta = NewFreq - (_Markers[_currentMarker - 1]._MakerXValue
                    - _Markers[_currentMarker - 1]._DeltaXValue);
                // Frequencies go out rounded to whole numbers by the "0" format.
                InsertSCPI("Std:CALCulate:MARKer" + _currentMarker.ToString() + ":X "
                   + Delta.ToString("0"));
            }
            else
            {
                InsertSCPI("Std:CALCulate:MARKer" + _currentMarker.ToString() + ":X "
                     + NewFreq.ToString("0"));
            }
        }

        /// <summary>
        /// Recomputes the pixel rows of a marker and of its delta point from their dBm copies,
        /// using graph 0's Y scale and the reference level plus offset as centre; callers must set
        /// the dBm copies first.
        /// </summary>
        private void ReCalcMarkY(ref cMarkerData tMarkData)
        {
            double scaley;
            double sccenter;

            scaley = _Graphs[0].GetYaxisCoe(_SpePara.RefLeveldBm, _SpePara.RefOffset, _SpePara.flag_Scale, _SpePara.flag_ScaleType, _YPoints);
            sccenter = _SpePara.RefLeveldBm + _SpePara.RefOffset;

            tMarkData._MakerY = _Graphs[0].GetYAxis(tMarkData._MakerYValuedBm, sccenter, scaley, _SpePara.flag_ScaleType, _YPoints);
            tMarkData._DeltaY = _Graphs[0].GetYAxis(tMarkData._DeltaYValuedBm, sccenter, scaley, _SpePara.flag_ScaleType, _YPoints);
        }

        /// <summary>
        /// Turns a marker (1-based index) on or off locally; no command is sent, so in live mode
        /// any later 0x05 or 0x06 reply overwrites it. Turning on clears delta and reads the Y
        /// value at the marker's current point on its assigned trace.
        /// </summary>
        public void SetMarkerState(int tMarkerIndex, byte tFlag)
        {
            int mrki = tMarkerIndex-1;
            _MkrPara[mrki]._flag_MarkerOn = tFlag;    
        
            if(1==tFlag)
            {
                _MkrPara[mrki]._flag_DeltaOn = 0;

                // For a noise marker the displayed value comes from marker_noise, while the dBm
                // copy used for pixel placement keeps the raw trace sample.
                if (2 == _MkrPara[mrki]._flag_Mode)
                {
                    _Markers[mrki]._MakerYValue = marker_noise(_SpePara, _Markers[mrki]._MakerX, _Traces[_MkrPara[mrki]._flag_Trace]._TraceYData);
                    _Markers[mrki]._MakerYValuedBm = _Traces[_MkrPara[mrki]._flag_Trace]._TraceYData[_Markers[mrki]._MakerX];
                }

                else
                {
                    _Markers[mrki]._MakerYValue = _Traces[_MkrPara[mrki]._flag_Trace]._TraceYData[_Markers[mrki]._MakerX];
                    _Markers[mrki]._MakerYValuedBm = _Markers[mrki]._MakerYValue;
                } 

                // Order matters: pixel rows use the dBm copy just set, then AdjustTraceViewMarker
                // converts the displayed value into the current unit.
                ReCalcMarkY(ref _Markers[mrki]); 

                AdjustMkrPara();
                AdjustTraceViewMarker(mrki); 
            }
            else
            {
                // When turning off, the settings are pushed before the delta flag is set to tFlag.
                AdjustMkrPara();
                _MkrPara[mrki]._flag_DeltaOn = tFlag;
            }
        }

        /// <summary>
        /// Delta on: a marker that was off is switched on with values from its current point, then
        /// its current position becomes the fixed delta reference in the *Set fields. The first
        /// AdjustTraceViewMarker therefore shows a zero difference in dB units and 100 in W or V.
        /// Delta off only changes the flag and pushes nothing.
        /// </summary>
        public void SetMarkerDelta(int tMarkerIndex, byte tFlag)
        {
            int mrki = tMarkerIndex - 1;
            _MkrPara[mrki]._flag_DeltaOn = tFlag;

            if (1 == tFlag)
            {
                if (0 == _MkrPara[mrki]._flag_MarkerOn)
                {
                    _MkrPara[mrki]._flag_MarkerOn = 1;
                    _Markers[mrki]._MakerXValue = _Traces[_MkrPara[mrki]._flag_Trace]._TraceXData[_Markers[mrki]._MakerX];
                    _Markers[mrki]._MakerYValue = _Traces[_MkrPara[mrki]._flag_Trace]._TraceYData[_Markers[mrki]._MakerX];
                    _Markers[mrki]._MakerYValuedBm = _Markers[mrki]._MakerYValue;
                }

                _Markers[mrki]._DeltaX = _Markers[mrki]._MakerX;
                _Markers[mrki]._DeltaXValue = _Markers[mrki]._MakerXValue;
                _Markers[mrki]._DeltaYValue = _Markers[mrki]._MakerYValue;
                _Markers[mrki]._DeltaYValuedBm = _Markers[mrki]._MakerYValuedBm;
                _Markers[mrki]._DeltaXValueSet = _Markers[mrki]._DeltaXValue;
                _Markers[mrki]._DeltaYValueSet = _Markers[mrki]._DeltaYValue;

                ReCalcMarkY(ref _Markers[mrki]);

                AdjustMkrPara();
                AdjustTraceViewMarker(mrki);
            }
        }

        /// <summary>
        /// Reassigns the marker to another trace (0..3) and, if the marker is on, re-reads its
        /// values at the same point index from that trace. Delta reference values are left as they
        /// were.
        /// </summary>
        public void SetMarkerTrace(int tMarkerIndex, int tFlag)
        {
            _MkrPara[tMarkerIndex - 1]._flag_Trace = (byte)tFlag;

            if (1 == _MkrPara[tMarkerIndex - 1]._flag_MarkerOn)
            {
                _Markers[tMarkerIndex - 1]._MakerXValue = _Traces[_MkrPara[tMarkerIndex - 1]._flag_Trace]._TraceXData[_Markers[tMarkerIndex - 1]._MakerX];
                _Markers[tMarkerIndex - 1]._MakerYValue = _Traces[_MkrPara[tMarkerIndex - 1]._flag_Trace]._TraceYData[_Markers[tMarkerIndex - 1]._MakerX];
                _Markers[tMarkerIndex - 1]._MakerYValuedBm = _Markers[tMarkerIndex - 1]._MakerYValue;

                ReCalcMarkY(ref _Markers[tMarkerIndex - 1]);

                AdjustMkrPara();
                AdjustTraceViewMarker(tMarkerIndex - 1);
            }
        }

        /// <summary>
        /// Moves a marker to the first point whose X value is at least tFreq, which relies on
        /// ascending X values: with points 1.0, 1.1, 1.2 a request for 1.05 lands on 1.1. A
        /// frequency above the last point changes nothing; any hit also switches the marker on.
        /// </summary>
        public void SetMarkerFreq(int tMarkerIndex , double tFreq)
        {
            int mrki = tMarkerIndex - 1;
            for (int i = 0; i < _DATA_NUM; i++)
            {
                if (tFreq <= _Traces[_MkrPara[mrki]._flag_Trace]._TraceXData[i])
                {
                    _MkrPara[mrki]._flag_MarkerOn = 1;

                    _Markers[mrki]._MakerX = (UInt16)i;
                    _Markers[mrki]._MakerXValue = _Traces[_MkrPara[mrki]._flag_Trace]._TraceXData[i];
                    _Markers[mrki]._MakerYValue = _Traces[_MkrPara[mrki]._flag_Trace]._TraceYData[_Markers[mrki]._MakerX];
                    _Markers[mrki]._MakerYValuedBm = _Markers[mrki]._MakerYValue;

                    // Noise mode replaces only the displayed value; the dBm copy keeps the raw
                    // sample for pixel placement.
                    if (_MkrPara[mrki]._flag_Mode == 2)
                    {
                        _Markers[mrki]._MakerYValue = marker_noise(_SpePara, _Markers[mrki]._MakerX
                            , _Traces[_MkrPara[mrki]._flag_Trace]._TraceYData);
                    }

                    ReCalcMarkY(ref _Markers[mrki]);
                    AdjustMkrPara();
                    AdjustTraceViewMarker(mrki);
                    return;
                }
            }
        }

        /// <summary>
        /// Same point mapping as CursorMarker, but the current marker moves locally through
        /// SetMarkerFreq and no command is sent. The frequency is rebuilt from StartFreq and Span,
        /// and SetMarkerFreq snaps it up to the next stored X value.
        /// </summary>
        public void TraceViewCursorMarker(Point tCursorPosition)
        {
            _TraceRect = _Graphs[0].ChartRect;

            if (tCursorPosition.X < _TraceRect.Left
                || tCursorPosition.X > _TraceRect.Right
                || tCursorPosition.Y < _TraceRect.Top
                || tCursorPosition.Y > _TraceRect.Bottom)
            {
                return;
            }

            Int32 NewPoint = 460 * (tCursorPosition.X - _TraceRect.Left) / _TraceRect.Width;
            double NewFreq = _SpePara.StartFreq + NewPoint * _SpePara.Span / 460.0;

            SetMarkerFreq(_currentMarker, NewFreq);
        }

        /// <summary>
        /// Per-marker counterpart of AdjustMarker for local edits. It subtracts the fixed *Set
        /// reference values and converts from the dBm copy, so repeated calls give the same result,
        /// whereas AdjustMarker works on values it overwrites.
        /// </summary>
        private void AdjustTraceViewMarker(int tMarkerIndex)
        {
            if (1 == _MkrPara[tMarkerIndex]._flag_DeltaOn)
            {
                _Markers[tMarkerIndex]._DeltaXValue = _Markers[tMarkerIndex]._MakerXValue - _Markers[tMarkerIndex]._DeltaXValueSet;

                switch (_SpePara.CYUnit)
                {
                    case EDATAUNIT.dBm:
                    case EDATAUNIT.dBmV:
                    case EDATAUNIT.dBuV:
                        _Markers[tMarkerIndex]._DeltaYValue = _Markers[tMarkerIndex]._MakerYValue - _Markers[tMarkerIndex]._DeltaYValueSet;
                        break;

                    case EDATAUNIT.W:
                        _Markers[tMarkerIndex]._DeltaYValue = 
                            Math.Pow(10.0, (_Markers[tMarkerIndex]._MakerYValue 
                                - _Markers[tMarkerIndex]._DeltaYValueSet) / 10.0) * 100.0;
                        break;

                    case EDATAUNIT.V:
                        _Markers[tMarkerIndex]._DeltaYValue = 
                            Math.Pow(10.0, (_Markers[tMarkerIndex]._MakerYValue 
                                - _Markers[tMarkerIndex]._DeltaYValueSet) / 20.0) * 100.0;
                        break;
                }
            }

            else
            {
                switch (_MkrPara[tMarkerIndex]._flag_Mode)
                {
                    case 0x00:
                    case 0x01:
                        _Markers[tMarkerIndex]._MakerYValue = CDATACOVER.ConverUnitValue(_Markers[tMarkerIndex]._MakerYValuedBm, EDATAUNIT.dBm, _SpePara.CYUnit);
                        break;


                    case 0x02:
                        break;
                }


            }

            for (int i = 0; i < GRAPH_NUM; i++)
            {
                _Graphs[i].MarkersData = _Markers;
            }

            _MarkerView.MarkersData = _Markers;
        }

        /// <summary>
        /// Finds the highest Y sample of the marker's trace, the first one on ties, and moves the
        /// marker to its frequency. Starting from -10000 means a trace whose samples are all at or
        /// below -10000 leaves freq at 0, and SetMarkerFreq then picks the first point at or above
        /// 0.
        /// </summary>
        public void SetMarkertoPeak(int tMarkerIndex)
        {
            double freq;
            double yvalue = -10000;
            int mrki = tMarkerIndex - 1;

            freq = 0;
            for (int i = 0; i < _DATA_NUM; i++)
            {
                if (yvalue < _Traces[_MkrPara[mrki]._flag_Trace]._TraceYData[i])
                {
                    yvalue = _Traces[_MkrPara[mrki]._flag_Trace]._TraceYData[i];
                    freq = _Traces[_MkrPara[mrki]._flag_Trace]._TraceXData[i];
                }
            }

            SetMarkerFreq(tMarkerIndex, freq);

        }

        /// <summary>
        /// Sends "*IDN?" and splits the comma-separated reply, taking field 1 as the model and
        /// field 3 as the version. A version "a.b.c" is encoded as b*100 + c, so "A.02.05" gives
        /// 205. PSD support needs a fixed model string and a version of at least 116; a reply with
        /// fewer fields or version parts throws.
        /// </summary>
        public void GetDeviceInfo()
        {
            string idnstr = SCPI.StdSCPI("*IDN?", _VIDeviceID, true);
            string []devi = idnstr.Split(','); 
            _DeviceInfo._ModuleStr = devi[1];
            _DeviceInfo._VerStr = devi[3];
            string[] tempstr = _DeviceInfo._VerStr.Split('.');
            _DeviceInfo._Version = Convert.ToInt32(tempstr[1]) * 100 + Convert.ToInt32(tempstr[2]);

            if ("N9340B" == _DeviceInfo._ModuleStr
                && _DeviceInfo._Version >= 116)
            {
                _DeviceInfo._PSDEnable = true;
            }
            else
            {
                _DeviceInfo._PSDEnable = false;
            }
            _SpePara.flag_PSDEnable = _DeviceInfo._PSDEnable; 
        }
    }


    /// <summary>
    /// Identity data filled by GetDeviceInfo; _Version holds the encoded version and _PSDEnable is
    /// copied into the settings' flag_PSDEnable.
    /// </summary>
    public class cDeviceInfo
    {
        public string _ModuleStr = "";

        public string _VerStr = "";

        public int _Version = 0;

        public bool _PSDEnable = false;
    }
}
