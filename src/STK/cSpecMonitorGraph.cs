/*
 * Lays out and paints a spectrum-monitor screen on a WinForms Graphics surface, and turns
 * double-clicks on its text labels into parameter dialogs. The screen has a panel of status
 * labels, a spectrogram chart, a 10 by 10 frame grid, a 100-step colour bar with its level scale,
 * and two markers. The host assigns GraphRect to compute the layout, then feeds instrument, trace,
 * marker and spectrogram data through write-only properties; each setter recomputes only the text
 * or geometry that depends on it. OnPaint draws the frames, grid and colour bar itself, then asks
 * every label, trace 0 and each marker to paint, in that order. Double-click handlers hand the
 * shared SCPI queue and parameter objects to modal dialogs.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Agilent.N9340B.UserLib;


namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Only _Traces[0] is given chart geometry, data and paint calls. Traces 1 to 3 only receive
    /// half-display and blank flags from AdjustTrcPara.
    /// </summary>
    public class cSpecMonitorGraph
    {
        /// <summary>
        /// Labels 0 to 42 form the instrument status panel. LABEL_NUM is also the index of the
        /// spectrogram title label, and the title plus the spectrogram parameter labels 44 to 51
        /// make up the SPECLABEL_NUM block.
        /// </summary>
        private const int LABEL_NUM = 43;
        private const int SPECLABEL_NUM = 9;
        /// <summary>
        /// Index 52 shows the text set through PlaybackInf. The mouse handlers loop only up to
        /// LABEL_NUM + SPECLABEL_NUM, so this label is painted but never hovered or clicked.
        /// </summary>
        private const int PLAYBACKLABLE_NUM = 1;
        private const int TRACE_NUM = 4;
        private const int MARKER_NUM = 2;
        /// <summary>
        /// 53 slots in all. AssignRegion, AdjustPara and both click handlers hard-code these
        /// positions, so inserting a label shifts every later index they use.
        /// </summary>
        private cSpecMonitorLable[] _Labels = new cSpecMonitorLable[LABEL_NUM + SPECLABEL_NUM + PLAYBACKLABLE_NUM];
        private cSpecMonitorTrace[] _Traces = new cSpecMonitorTrace[TRACE_NUM];

        /// <summary>
        /// Passed by ref into AdjustPointsList, so the trace object works on this same instance.
        /// </summary>
        private cSPEPara _Spectro = new cSPEPara();
        /// <summary>
        /// Holds the array handed to the constructor or the TrcPara setter, not a copy. Its indices
        /// 0 to 3 line up with _Traces and with the trace-number labels 12, 15, 18 and 21.
        /// </summary>
        private cTracePara[] _TrcPara = new cTracePara[TRACE_NUM];
        private cSpecMonitorMarker[] _Markers = new cSpecMonitorMarker[MARKER_NUM];
        /// <summary>
        /// Holds the caller's array, not a copy. A stateFlag of 1 marks a marker as on in
        /// AdjustMkrPara and AdjustMarker.
        /// </summary>
        private cSPEMarker[] _MarkersData = new cSPEMarker[MARKER_NUM];

        private bool _Visible;

        /// <summary>
        /// Set only by the GraphRect setter. Every other rectangle and each label position is
        /// derived from it in AssignRegion.
        /// </summary>
        private Rectangle _GraphRect = new Rectangle(0, 0, 0, 0);		//规定谱图范围
        private Rectangle _ChartRect = new Rectangle(0, 0, 0, 0);		//规定谱图画面
        /// <summary>
        /// Its width and height are one tenth of the drawing area, truncated, so the chart width is
        /// a whole multiple of ten cells.
        /// </summary>
        private Rectangle _ChartCellRect = new Rectangle(0, 0, 0, 0);	//规定谱图小格子大小
        private Rectangle _TraceRect = new Rectangle(0, 0, 0, 0);            //规定状态图的画面
        /// <summary>
        /// OnPaint moves this rectangle's X and Y while it walks the grid, so between paints only
        /// its size means anything.
        /// </summary>
        private Rectangle _TraceCellRect = new Rectangle(0, 0, 0, 0);        //规定状态图的格子大小

        /// <summary>
        /// _topValue, _BottomValue and _halfValue are computed in the SpePara setter in the
        /// analyzer's current Y unit. OnPaint prints them beside the colour bar.
        /// </summary>
        private double _topValue;	//规定谱图最大值
        private double _BottomValue;	//规定谱图最小值
        private double _halfValue;		//规定谱图中间值

        /// <summary>
        /// Bar width in pixels. The bar is 100 entries times 2 pixel rows, so 200 pixels tall.
        /// </summary>
        private int _ColorBarWidth = 50;		//规定Color条宽度
        private int _selectFrame;		//选中的节点//主要是自己点击的时候标示出了都选中了那些Frame
        private Point _ColorBarPosition = new Point(0, 0);			//Color条的位置//ColorBarPosition
        /// <summary>
        /// Entry 0 is drawn at the top of the colour bar, next to the top level value, and entry 99
        /// at the bottom.
        /// </summary>
        private Color[] _ColorTable = new Color[100];		//评判颜色表 红-&gt;紫//根据theColorTable算法进行更改
        private cInstrumentPara _SpePara = new cInstrumentPara();
        private CARRAYQUEUE _SCPIQueue = new CARRAYQUEUE();		//SCPI列队
        private eSpecViewType _viewType = eSpecViewType.SpecAndTrace;	//规定频谱图类型
        private cMonitorGraphPara _SPMGraphPara = new cMonitorGraphPara();
        private Font _Font = new System.Drawing.Font("Tahoma", 8);
        /// <summary>
        /// Chosen in OnClick. It decides which trace's averaging state and count label 11 shows, in
        /// AdjustTrace, AdjustTrcPara and OnClick.
        /// </summary>
        private int _ActiveTrcIndex = 0;
        private ePaletteType _paletteType;
        private eSpecView _SpecView = eSpecView.Home;
        /// <summary>
        /// Mirrors _Traces[0].LastDispFrameIndex. The property getter refreshes it from the trace
        /// before returning it.
        /// </summary>
        private int _LastDispFrameIndex = 0; //频谱图上次显示画幅的第一个画幅编号

        private cSpecMonitor _SpectroMonitor;

        /// <summary>
        /// When true, AssignRegion places the colour bar 10 pixels further right.
        /// </summary>
        private bool _scrollBarVisible;     //是否需要向右移动，腾出右侧滚动条部分

        /// <summary>
        /// The elements stay null until TracesData is assigned. They are read whenever the active
        /// trace's averaging flag is 1.
        /// </summary>
        private cTraceDatas[] _TracesData = new cTraceDatas[TRACE_NUM];//每个踪迹所有画幅的数据汇总
        /// <summary>
        /// Passed unchanged to the trace-mode dialog and the spectrogram parameter dialog.
        /// </summary>
        private string _SCPIHeader = "";//用于通信的SCPI帧头


        /// <summary>
        /// Keeps the caller's trace and marker arrays themselves, so changes either side makes to
        /// their elements are seen by both. The labels, markers and traces are all created before
        /// getColorTable runs, because that method writes the palette into _Traces[0]. No layout
        /// happens here: label and chart positions stay unset until GraphRect is assigned.
        /// </summary>
        public cSpecMonitorGraph(cSpecMonitor tSpectroMonitor, ref CARRAYQUEUE tSCPIQueue, ref cInstrumentPara tSpePara, ref cTracePara[] tTrcPara, ref cSPEMarker[] tMkrPara, string tSCPIHeader)//构造函数
        {
            _SCPIQueue = tSCPIQueue;
            _SpePara = tSpePara;
            _TrcPara = tTrcPara;
            _MarkersData = tMkrPara;
            _SpectroMonitor = tSpectroMonitor;

            _SCPIHeader = tSCPIHeader;

            //定义频状态图文制文本
            //第一排
            _Labels[0] = new cSpecMonitorLable("", 0, false, false, System.Drawing.Color.White);//Idle
            _Labels[1] = new cSpecMonitorLable("", 1, false, false, System.Drawing.Color.White);//Rec
            _Labels[2] = new cSpecMonitorLable("", 2, true, true, System.Drawing.Color.White);//Ref Level
            _Labels[3] = new cSpecMonitorLable("", 3, true, true, System.Drawing.Color.White);//Atten
            _Labels[4] = new cSpecMonitorLable("", 4, true, true, System.Drawing.Color.Gray);//Lin/Log
            _Labels[5] = new cSpecMonitorLable("", 5, true, true, System.Drawing.Color.White);//Scale
            _Labels[6] = new cSpecMonitorLable("", 6, true, true, System.Drawing.Color.White);//Y axis unit
            _Labels[7] = new cSpecMonitorLable("0fst", 7, true, false, System.Drawing.Color.White);//TotalCount
            _Labels[8] = new cSpecMonitorLable("", 8, true, true, System.Drawing.Color.White);//Ref offset
            _Labels[9] = new cSpecMonitorLable("dB/", 9, true, false, System.Drawing.Color.White);//Scale division units

            _Labels[10] = new cSpecMonitorLable("", 10, true, true, System.Drawing.Color.Gray);//Average type
            _Labels[11] = new cSpecMonitorLable("", 11, true, true, System.Drawing.Color.Gray);//tAvgCnt  Count

            //第二排                          
            _Labels[12] = new cSpecMonitorLable("1", 12, true, true, System.Drawing.Color.FromArgb(255, 255, 0));//tLblTrc1  Trace numble1
            _Labels[13] = new cSpecMonitorLable("", 13, true, true, System.Drawing.Color.FromArgb(255, 255, 0));//tlblMode1  Mode
            _Labels[14] = new cSpecMonitorLable("", 14, true, true, System.Drawing.Color.FromArgb(255, 255, 0));//tlblDte1  Detector

            _Labels[15] = new cSpecMonitorLable("2", 15, true, true, System.Drawing.Color.Gray);//tLblTrc2  Trace numble2
            _Labels[16] = new cSpecMonitorLable("", 16, true, true, System.Drawing.Color.Gray);//tlblMode2  Mode
            _Labels[17] = new cSpecMonitorLable("", 17, true, true, System.Drawing.Color.Gray);//tlblDte2  Detector

            _Labels[18] = new cSpecMonitorLable("3", 18, true, true, System.Drawing.Color.Gray);//tLblTrc3  Trace numble3
            _Labels[19] = new cSpecMonitorLable("", 19, true, true, System.Drawing.Color.Gray);//tlblMode1  Mode
            _Labels[20] = new cSpecMonitorLable("", 20, true, true, System.Drawing.Color.Gray);//tlblDte1  Detector

            _Labels[21] = new cSpecMonitorLable("4", 21, true, true, System.Drawing.Color.Gray);//tLblTrc4  Trace numble4
            _Labels[22] = new cSpecMonitorLable("", 22, true, true, System.Drawing.Color.Gray);//tlblMode2  Mode
            _Labels[23] = new cSpecMonitorLable("", 23, true, true, System.Drawing.Color.Gray);//tlblDte2  Detector

            //第三排
            _Labels[24] = new cSpecMonitorLable("PA", 24, true, true, System.Drawing.Color.White);//tLblPreamp  preamp
            _Labels[25] = new cSpecMonitorLable("", 25, true, true, System.Drawing.Color.White);//tLblSwpType Sweep type
            _Labels[26] = new cSpecMonitorLable("FT", 26, true, true, System.Drawing.Color.White);//tLblFastSwp Fast sweep
            _Labels[27] = new cSpecMonitorLable("OL", 27, true, false, System.Drawing.Color.White);//tLblTmGate    OL  出框
            _Labels[28] = new cSpecMonitorLable("", 28, true, true, System.Drawing.Color.White);//tLblExternal   External input
            _Labels[29] = new cSpecMonitorLable("UCal", 29, true, false, System.Drawing.Color.White);//tLblUncale   Uncal  出框
            _Labels[30] = new cSpecMonitorLable("FFT", 30, true, false, System.Drawing.Color.White);//tLblFFT      FFT    出框

            //第四排
            _Labels[31] = new cSpecMonitorLable("AM", 31, true, false, System.Drawing.Color.White);//tLblAM    AM       出框
            _Labels[32] = new cSpecMonitorLable("FM", 32, true, false, System.Drawing.Color.White);//tLblFM   FM        出框

            _Labels[33] = new cSpecMonitorLable("", 33, false, false, System.Drawing.Color.White);//tLblGate 门限（图上没有）

            //第五排
            _Labels[34] = new cSpecMonitorLable("", 34, true, true, System.Drawing.Color.White);//tLblCenter     Special center
            _Labels[35] = new cSpecMonitorLable("", 35, true, true, System.Drawing.Color.White);//tLblSpan         Special span

            //第六排
            _Labels[36] = new cSpecMonitorLable("", 36, true, true, System.Drawing.Color.White);//tLblRBW   Special Resolution bandwidth
            _Labels[37] = new cSpecMonitorLable("", 37, true, true, System.Drawing.Color.White);//tLblVBW   Special Video bandwidth
            _Labels[38] = new cSpecMonitorLable("", 38, true, true, System.Drawing.Color.White);//tLblSwpTm  Special Sweep time
            _Labels[39] = new cSpecMonitorLable("", 39, true, true, System.Drawing.Color.White);//tLblStart   Special Start
            _Labels[40] = new cSpecMonitorLable("", 40, true, true, System.Drawing.Color.White);//tLblStop    Special stop
            _Labels[41] = new cSpecMonitorLable("", 41, true, true, System.Drawing.Color.White);//tLblVbwRbw  Special Vbw/ Rbw

            // Visibility of this label is cleared in AssignRegion when flag_PSDEnable is false,
            // and OnDoubleClick ignores it in that case.
            _Labels[42] = new cSpecMonitorLable("PSD", 41, true, true, System.Drawing.Color.White);//tLblPSD  PSD

            //标题
            _Labels[LABEL_NUM] = new cSpecMonitorLable("Spectrogram Parameters:", LABEL_NUM, true, true, System.Drawing.Color.YellowGreen);
            // Labels 44 to 51 start with their own index as text. AdjustPara overwrites each of
            // them with live spectrogram settings.
            for (int j = 44; j < LABEL_NUM + SPECLABEL_NUM; j++)
            {
                _Labels[j] = new cSpecMonitorLable(j.ToString(), j, true, true, System.Drawing.Color.White);
            }
            // Starts empty and shows nothing until PlaybackInf supplies text. It is positioned 200
            // pixels right of label 6.
            _Labels[LABEL_NUM + SPECLABEL_NUM] = new cSpecMonitorLable("", LABEL_NUM + SPECLABEL_NUM, true, true, System.Drawing.Color.YellowGreen, 8);


            //定义画标记线
            _Markers[0] = new cSpecMonitorMarker(0, System.Drawing.Color.White, System.Drawing.Color.Red);
            _Markers[1] = new cSpecMonitorMarker(1, System.Drawing.Color.White, System.Drawing.Color.Red);

            // OnClick reuses these same RGB values to colour label 11, so the averaging count
            // matches the colour of the selected trace.
            _Traces[0] = new cSpecMonitorTrace(System.Drawing.Color.FromArgb(255, 255, 0), 0);
            _Traces[1] = new cSpecMonitorTrace(System.Drawing.Color.FromArgb(0, 199, 50), 1);
            _Traces[2] = new cSpecMonitorTrace(System.Drawing.Color.FromArgb(0, 255, 255), 2);
            _Traces[3] = new cSpecMonitorTrace(System.Drawing.Color.FromArgb(255, 0, 255), 3);

            // Fills every slot before getColorTable overwrites it. At this point _paletteType
            // still holds its enum default, so that palette is used until PaletteType is set.
            for (int i = 0; i < 100; i++)
            {
                _ColorTable[i] = new Color();
            }
            getColorTable(_paletteType);
        }


        //从界面上传制过来的数据区域//GraphRect
        public System.Drawing.Rectangle GraphRect
        {
            // AssignRegion must run first, because AdjustTrace and AdjustMarker read the
            // _ChartRect and _TraceRect it computes. Reversing the order would place points
            // against the previous layout.
            set
            {
                _GraphRect = value;
                AssignRegion();
                AdjustTrace();
                AdjustMarker();
            }
        }

        //设置回放时回放失败时显示的文本
        public string PlaybackInf
        {
            // Writes directly into label 52. The text shows on the next OnPaint.
            set { _Labels[LABEL_NUM + SPECLABEL_NUM].Text = value; }
        }

        //设置频谱仪参数//属性//SpectroAnalysiser
        public cInstrumentPara SpePara
        {
            // Shares the new parameter object with trace 0 and both markers before the colour-bar
            // levels are recomputed.
            set
            {
                _SpePara = value;
                _Traces[0].SpePara = _SpePara;
                for (int i = 0; i < MARKER_NUM; i++)
                    _Markers[i].SpePara = _SpePara;

                // The bottom level is ten divisions below the reference, counted in dBm.
                // flag_Scale 0 to 3 gives 10·(s²+1) = 10, 20, 50 or 100 dB, which is ten times the
                // 1, 2, 5 or 10 dB/ shown in label 5. For example, RefLevel -20 dBm with
                // flag_Scale 3 gives bottom -120 dBm and half -70 dBm, each converted back to
                // CYUnit.
                _topValue = _SpePara.RefLevel;
                double tTopdBm = CDATACOVER.ConverUnitValue(_topValue, _SpePara.CYUnit, EDATAUNIT.dBm);
                double tBottomdBm = tTopdBm - 10 * (_SpePara.flag_Scale * _SpePara.flag_Scale + 1);
                _BottomValue = CDATACOVER.ConverUnitValue(tBottomdBm, EDATAUNIT.dBm, _SpePara.CYUnit);
                _halfValue = CDATACOVER.ConverUnitValue((tTopdBm + tBottomdBm) / 2, EDATAUNIT.dBm, _SpePara.CYUnit);

                // Refreshes the label texts but not the layout. Label 42's PSD visibility, which
                // AssignRegion sets, does not change here.
                AdjustPara();
            }
        }

        //设置频谱图的相关参数//Spectro
        public cSPEPara Spectro
        {
            // Only repositions chart points. The spectrogram labels 44 to 51 are rebuilt in
            // AdjustPara, which runs from the SpePara setter, so their text follows a Spectro
            // change only after the next SpePara assignment.
            set
            {
                _Spectro = value;
                AdjustTrace();
            }
        }

        //设置状态图的参数//TrcPara
        public cTracePara[] TrcPara
        {
            // Trace 0 receives the whole four-trace array. AdjustTrcPara then updates the mode and
            // detector letters and the per-trace flags.
            set
            {
                _TrcPara = value;
                _Traces[0].TrcPara = _TrcPara;
                AdjustTrcPara();
            }
        }

        //Marker标记的点数据
        public cSPEMarker[] MarkersData
        {
            // Replaces the shared marker array and re-places the markers and chart points against
            // it.
            set
            {
                _MarkersData = value;
                AdjustMarker();
            }
        }

        //频谱图的显示控制//Visible
        public bool Visible
        {
            // While false, OnPaint draws nothing and returns true, and the mouse handlers return
            // at once.
            set { _Visible = value; }
        }

        //用SPEMonitorGraphPara类型数据增加在里面//SetDialogVisible
        public cMonitorGraphPara GraphPara
        {
            // AdjustPara, AdjustMkrPara, OnClick and OnDoubleClick write label, marker, trace and
            // active-trace state into this object. Its label arrays need at least 53 entries and
            // its marker array at least 2.
            set { _SPMGraphPara = value; }
        }

        //颜色控制//theColorTable
        public Color[] ColorTable
        {
            // Replaces only this class's reference. _Traces[0] keeps its old table until
            // getColorTable runs again, which then writes the palette into this new array and
            // passes it on.
            set { _ColorTable = value; }
        }

        //频谱图的画面种类//ViewType
        public eSpecViewType ViewType
        {
            // The trace rectangle's Y depends on the view type, but it is recomputed only in
            // AssignRegion. The change takes full effect on the next GraphRect or ScrollBarVisible
            // assignment.
            set
            {
                _viewType = value;
                _Traces[0].ViewType = _viewType;
            }
        }

        //红白//
        public ePaletteType PaletteType
        {
            // Rebuilds the 100 palette entries, hands them to trace 0, then re-runs AdjustTrace so
            // the chart picks up the new colours.
            set
            {
                _paletteType = value;
                getColorTable(_paletteType);
                AdjustTrace();
            }
        }

        /// <summary>
        /// Stored and forwarded to trace 0. Nothing else in this class reads it.
        /// </summary>
        public eSpecView SpecView
        {
            set
            {
                _SpecView = value;
                _Traces[0].SpecView = _SpecView;
            }
        }

        /// <summary>
        /// Re-runs the layout so the colour bar shifts. AdjustTrace and AdjustMarker are not
        /// called, so chart points follow only on the next setter that calls them.
        /// </summary>
        public bool ScrollBarVisible
        {
            set
            {
                _scrollBarVisible = value;
                AssignRegion();
            }
        }

        /// <summary>
        /// 上次图谱显示的第一个画幅编号
        /// </summary>
        public int LastDispFrameIndex
        {
            // The getter re-reads the value from trace 0, because the trace itself can change it.
            // The cached field is therefore refreshed on every read.
            set
            {
                _LastDispFrameIndex = value;
                _Traces[0].LastDispFrameIndex = _LastDispFrameIndex;
            }
            get
            {
                _LastDispFrameIndex = _Traces[0].LastDispFrameIndex;
                return _LastDispFrameIndex;
            }

        }

        //频谱图区域//pnlChart  Clip.Rect.Bottom
        public System.Drawing.Rectangle SpecRect
        {
            // Zero-sized until GraphRect has been assigned and AssignRegion has run.
            get { return _ChartRect; }
        }

        //状态图区域// pncTraces  Top, Width
        public System.Drawing.Rectangle TraceRect
        {
            get { return _TraceRect; }
        }

        /// <summary>
        /// 用来传入每个踪迹所有画幅的数据汇总
        /// </summary>
        public cTraceDatas[] TracesData
        {
            set { _TracesData = value; }

        }

        public int[] MarksFrame
        {
            get { return _Traces[0].MarksFrame; }
        }

        /// <summary>
        /// 获取当前图形控件中显示的所有画幅的序号范围
        /// </summary>
        public int[] DispFrameRange
        {
            get { return _Traces[0].DispFrameRange; }
        }

        /// <summary>
        /// 获取各个Specmarker的point数据//bitMarkPoints
        /// </summary>
        public System.Drawing.Point[] SpecMarkerPoint
        {
            // Builds a new array of MARKER_NUM points on every call, one per marker, in marker
            // order.
            get
            {
                Point[] tSpecMarkerPoint = new Point[MARKER_NUM];
                for (int i = 0; i < MARKER_NUM; i++)
                {
                    tSpecMarkerPoint[i] = _Markers[i].SpecMarkerPoint;
                }
                return tSpecMarkerPoint;
            }
        }

        /// <summary>
        /// 获取各个Tracemarker的point数据
        /// </summary>
        public System.Drawing.Point[] TraceMarkerPoint
        {
            // Same shape as SpecMarkerPoint, but it reads each marker's point on the trace grid.
            get
            {
                Point[] tSpecMarkerPoint = new Point[MARKER_NUM];
                for (int i = 0; i < MARKER_NUM; i++)
                {
                    tSpecMarkerPoint[i] = _Markers[i].TraceMarkerPoint;
                }
                return tSpecMarkerPoint;
            }
        }

        /// <summary>
        /// 配置区域构造函数，根据已知数据配置各个区域
        /// </summary>
        private void AssignRegion()
        {
            // Places labels from the top-left downwards. Most positions read the TextRect of
            // labels placed earlier in this method, so the statement order is the dependency
            // order.
            _Labels[0].X = _GraphRect.X + 1;
            _Labels[0].Y = _GraphRect.Y + 1;
            _Labels[1].X = _Labels[0].TextRect.X + 100;
            _Labels[1].Y = _Labels[0].TextRect.Y;
            _Labels[2].X = _Labels[0].TextRect.X;
            // The second row sits 4 pixels below row 0. Labels 3 to 6 chain rightwards, each 20
            // pixels after the previous label's right edge, except label 3, which is fixed 120
            // pixels from label 2.
            _Labels[2].Y = _Labels[0].TextRect.Bottom + 4;
            _Labels[3].X = _Labels[2].TextRect.Left + 120;
            _Labels[3].Y = _Labels[0].TextRect.Bottom + 4;
            _Labels[4].X = _Labels[3].TextRect.Right + 20;
            _Labels[4].Y = _Labels[0].TextRect.Bottom + 4;
            _Labels[5].X = _Labels[4].TextRect.Right + 20;
            _Labels[5].Y = _Labels[0].TextRect.Bottom + 4;
            _Labels[6].X = _Labels[5].TextRect.Right + 20;
            _Labels[6].Y = _Labels[0].TextRect.Bottom + 4;
            _Labels[7].X = _Labels[0].TextRect.X;
            _Labels[7].Y = _Labels[5].TextRect.Bottom + 2;
            _Labels[8].X = _Labels[0].TextRect.X;
            _Labels[8].Y = _Labels[7].TextRect.Bottom + 1;
            _Labels[9].X = _Labels[0].TextRect.X;            //隔断
            _Labels[9].Y = _Labels[8].TextRect.Bottom + 1;
            _Labels[10].X = _Labels[0].TextRect.X;
            _Labels[10].Y = _Labels[9].TextRect.Bottom + 2;
            _Labels[11].X = _Labels[0].TextRect.X;
            _Labels[11].Y = _Labels[10].TextRect.Bottom + 2;
            // Each trace row has the number at the left edge, the mode letter 15 pixels in and the
            // detector letter 32 pixels in, 2 pixels below the previous row.
            _Labels[12].X = _Labels[0].TextRect.X;
            _Labels[12].Y = _Labels[11].TextRect.Bottom + 2;           //隔断
            _Labels[13].X = _Labels[0].TextRect.X + 15;
            _Labels[13].Y = _Labels[11].TextRect.Bottom + 2;
            _Labels[14].X = _Labels[0].TextRect.X + 32;
            _Labels[14].Y = _Labels[11].TextRect.Bottom + 2;
            _Labels[15].X = _Labels[0].TextRect.X;
            _Labels[15].Y = _Labels[12].TextRect.Bottom + 2;           //隔断
            _Labels[16].X = _Labels[0].TextRect.X + 15;
            _Labels[16].Y = _Labels[12].TextRect.Bottom + 2;
            _Labels[17].X = _Labels[0].TextRect.X + 32;
            _Labels[17].Y = _Labels[12].TextRect.Bottom + 2;
            _Labels[18].X = _Labels[0].TextRect.X;
            _Labels[18].Y = _Labels[15].TextRect.Bottom + 2;           //隔断
            _Labels[19].X = _Labels[0].TextRect.X + 15;
            _Labels[19].Y = _Labels[15].TextRect.Bottom + 2;
            _Labels[20].X = _Labels[0].TextRect.X + 32;
            _Labels[20].Y = _Labels[15].TextRect.Bottom + 2;
            _Labels[21].X = _Labels[0].TextRect.X;
            _Labels[21].Y = _Labels[18].TextRect.Bottom + 2;           //隔断
            _Labels[22].X = _Labels[0].TextRect.X + 15;
            _Labels[22].Y = _Labels[18].TextRect.Bottom + 2;
            _Labels[23].X = _Labels[0].TextRect.X + 32;
            _Labels[23].Y = _Labels[18].TextRect.Bottom + 2;
            _Labels[24].X = _Labels[0].TextRect.X;                        //隔断
            _Labels[24].Y = _Labels[21].TextRect.Bottom + 2;
            _Labels[25].X = _Labels[0].TextRect.X + 24;
            _Labels[25].Y = _Labels[21].TextRect.Bottom + 2;
            _Labels[26].X = _Labels[0].TextRect.X;                      //隔断
            _Labels[26].Y = _Labels[24].TextRect.Bottom + 2;
            _Labels[27].X = _Labels[25].TextRect.X;
            _Labels[27].Y = _Labels[24].TextRect.Bottom + 2;
            _Labels[28].X = _Labels[0].TextRect.X;                      //隔断
            _Labels[28].Y = _Labels[27].TextRect.Bottom + 2;
            _Labels[29].X = _Labels[0].TextRect.X;
            _Labels[29].Y = _Labels[28].TextRect.Bottom + 2;
            _Labels[30].X = _Labels[0].TextRect.X;                      //隔断
            _Labels[30].Y = _Labels[29].TextRect.Bottom + 2;
            _Labels[31].X = _Labels[0].TextRect.X;
            _Labels[31].Y = _Labels[30].TextRect.Bottom + 2;
            _Labels[32].X = _Labels[25].TextRect.X;
            _Labels[32].Y = _Labels[30].TextRect.Bottom + 2;

            // The bottom row is pinned to GraphRect's bottom edge, with fixed offsets of 50, 270,
            // 435 and 600 pixels for labels 36, 37, 41 and 38.
            _Labels[36].X = _Labels[0].TextRect.X + 50;
            _Labels[36].Y = _GraphRect.Bottom - _Labels[36].TextRect.Height;
            _Labels[37].X = _Labels[0].TextRect.X + 170 + 100;
            _Labels[37].Y = _Labels[36].TextRect.Y;
            _Labels[41].X = _Labels[0].TextRect.X + 335 + 100;
            _Labels[41].Y = _Labels[36].TextRect.Y;
            _Labels[38].X = _Labels[0].TextRect.X + 500 + 100;
            _Labels[38].Y = _Labels[36].TextRect.Y;

            // This row sits directly above the bottom row. Label 40 is placed 550 pixels right of
            // label 34, not aligned with label 38.
            _Labels[34].X = _Labels[0].TextRect.X + 50;
            _Labels[34].Y = _Labels[36].TextRect.Top - _Labels[34].TextRect.Height;
            _Labels[35].X = _Labels[37].TextRect.X;
            _Labels[35].Y = _Labels[34].TextRect.Y;
            _Labels[39].X = _Labels[41].TextRect.X;
            _Labels[39].Y = _Labels[34].TextRect.Y;
            _Labels[40].X = _Labels[34].TextRect.X + 500 + 50;
            _Labels[40].Y = _Labels[34].TextRect.Y;

            _Labels[42].X = _Labels[6].TextRect.Right + 30;
            _Labels[42].Y = _Labels[6].Y;
            // Visibility is only ever cleared here. Nothing in this class sets it back to true.
            if (!_SpePara.flag_PSDEnable)
                _Labels[42].Visible = false;

            //先左后右，先上后下的划分区域
            Rectangle tDrawRect = new Rectangle(0, 0, 0, 0);
            // The drawing area runs from 7 pixels right of the detector letter of trace row 3 to 3
            // pixels inside GraphRect's right edge. For example, GraphRect.Right 900 and label 20
            // ending at 90 give width 900 − 90 − 10 = 800 and X = 97.
            tDrawRect.Width = _GraphRect.Right - _Labels[20].TextRect.Right - 7 - 3;//offset 3
            // The height spans from below the reference row to above label 34, less 3 pixels on
            // each side.
            tDrawRect.Height = _Labels[34].TextRect.Y - _Labels[2].TextRect.Bottom - 3 - 3;
            tDrawRect.X = _Labels[20].TextRect.Right + 7;
            tDrawRect.Y = _Labels[3].TextRect.Bottom + 3;

            //再考虑谱图

            _ChartCellRect.Width = tDrawRect.Width / 10;
            _ChartCellRect.Height = tDrawRect.Height / 10;				//画图范围的高度是比较灵活的，完全可以填充完正方形区域
            _ChartRect.Width = _ChartCellRect.Width * 10;
            // The chart is 8 pixels shorter than the drawing area. Centring leaves 4 pixels, and
            // the extra −1 puts the chart 3 pixels below the area's top.
            _ChartRect.Height = tDrawRect.Height - 8;
            _ChartRect.X = tDrawRect.X + (tDrawRect.Width - _ChartRect.Width) / 2;
            _ChartRect.Y = tDrawRect.Y + (tDrawRect.Height - _ChartRect.Height) / 2 - 1;
            // The colour bar sits 25 pixels right of the chart, or 35 when the scroll bar needs
            // room. Its top is 260 pixels below the chart top, under the parameter column.
            if (_scrollBarVisible)
                _ColorBarPosition.X = _ChartRect.X + _ChartRect.Width + 20 + 15;
            else
                _ColorBarPosition.X = _ChartRect.X + _ChartRect.Width + 20 + 5;
            _ColorBarPosition.Y = _ChartRect.Y + 260;

            Rectangle rectTrace = new Rectangle(0, 0, 0, 0);//右侧绘制踪迹分布的区域

            rectTrace.Width = tDrawRect.Width;
            // This uses the same vertical span as the drawing area but is 15 pixels shorter, and
            // it is shared by both view layouts.
            rectTrace.Height = _Labels[34].TextRect.Y - _Labels[2].TextRect.Bottom - 3 - 15;
            rectTrace.X = tDrawRect.X;
            // TraceOnly puts the grid right under the reference row. Otherwise it starts 5 pixels
            // under the bottom parameter row, label 36.
            if (_viewType == eSpecViewType.TraceOnly)
                rectTrace.Y = _Labels[3].TextRect.Bottom + 5;
            else
                rectTrace.Y = _Labels[36].TextRect.Bottom + 5;

            // Both dimensions are cut to whole cells, and the leftover up to 9 pixels is split
            // evenly around the grid.
            _TraceCellRect.Width = rectTrace.Width / 10;
            _TraceCellRect.Height = rectTrace.Height / 10;				//画图范围的高度是比较灵活的，完全可以填充完正方形区域
            _TraceRect.Width = _TraceCellRect.Width * 10;
            _TraceRect.Height = _TraceCellRect.Height * 10;
            _TraceRect.X = rectTrace.X + (rectTrace.Width - _TraceRect.Width) / 2;
            _TraceRect.Y = rectTrace.Y + (rectTrace.Height - _TraceRect.Height) / 2;//没有自动对齐过

            // The title starts 10 pixels left of the colour bar and 30 pixels below the chart top.
            // Labels 44 to 51 are indented 10 pixels and stacked 6 pixels apart.
            _Labels[LABEL_NUM].X = _ColorBarPosition.X - 10;
            _Labels[LABEL_NUM].Y = _ChartRect.Y + 30;
            for (int i = LABEL_NUM + 1; i < LABEL_NUM + SPECLABEL_NUM; i++)
            {
                _Labels[i].X = _Labels[LABEL_NUM].X + 10;
                _Labels[i].Y = _Labels[i - 1].TextRect.Bottom + 6;
            }
            _Labels[LABEL_NUM + SPECLABEL_NUM].X = _Labels[6].X + 200;
            _Labels[LABEL_NUM + SPECLABEL_NUM].Y = _Labels[6].Y;
        }

        /// <summary>
        /// 调整频谱图函数
        /// </summary>
        private void AdjustTrace()
        {
            // Insets the chart by one pixel on the left and top and shrinks it by two, so points
            // are kept inside the 2-pixel frame that OnPaint draws.
            Rectangle ChartRect = new Rectangle(0, 0, 0, 0);
            ChartRect.Width = _ChartRect.Width - 2;//考虑到刷新的关联问题，拉宽了是适应线的显示//本来是要去除绘图范围边线外1个像素的，但是这么一弄，最右侧的竖线没有了
            ChartRect.Height = _ChartRect.Height - 2;//考虑到刷新的关联问题，拉宽了是适应线的显示//本来是要去除绘图范围边线外1个像素的，但是这么一弄，最上侧的横线没有了
            ChartRect.X = _ChartRect.X + 1;
            ChartRect.Y = _ChartRect.Y + 1;//调整了Y的画图范围
            //开始画线

            _Traces[0].AdjustPointsList(ChartRect, _TraceRect, ref _Spectro, _MarkersData);

            // With averaging on for the active trace, TracesData must already hold an entry at
            // that index, because the array's elements start null.
            if (1 == _TrcPara[_ActiveTrcIndex]._TraceAvgflag)
                _Labels[11].Text = _TracesData[_ActiveTrcIndex]._AVGConut.ToString();
        }

        /// <summary>
        /// 调整频谱图上Marker的位置
        /// </summary>
        private void AdjustMarker()
        {
            // Unlike AdjustTrace, the height is not reduced by 2, so marker rows use one pixel
            // more of the chart than the trace points.
            Rectangle ChartRect = new Rectangle(0, 0, 0, 0);
            ChartRect.Width = _ChartRect.Width - 2;//考虑到刷新的关联问题，拉宽了是适应线的显示//本来是要去除绘图范围边线外1个像素的，但是这么一弄，最右侧的竖线没有了
            ChartRect.Height = _ChartRect.Height;
            ChartRect.X = _ChartRect.X + 1;
            ChartRect.Y = _ChartRect.Y + 1;//调整了Y的画图范围

            Rectangle tTraceRect = new Rectangle(0, 0, 0, 0);
            tTraceRect.Width = _TraceRect.Width;
            tTraceRect.Height = _TraceRect.Height;
            tTraceRect.X = _TraceRect.X;
            tTraceRect.Y = _TraceRect.Y;

            // The marker on and visible flags must be refreshed from stateFlag before positions
            // are computed. Markers with stateFlag other than 1 keep their old point.
            AdjustMkrPara();

            for (int i = 0; i < MARKER_NUM; i++)
            {
                if (1 == _MarkersData[i].stateFlag)//纠正了标记状态的相关显示
                    _Markers[i].AdjustPoint(ChartRect, tTraceRect, ref _MarkersData[i], _Traces[0].LastDispFrameIndex, _viewType);
            }

            // Re-runs the trace point layout with the updated marker data, so chart points and
            // marker points stay in step.
            _Traces[0].AdjustPointsList(ChartRect, tTraceRect, ref _Spectro, _MarkersData);

        }

        /// <summary>
        /// 调整显示信息副函数
        /// </summary>
        private void AdjustPara()
        {
            string tPSDStr = "";
            // Any level text shown in PSD mode gets the "/Hz" suffix.
            if (_SpePara.flag_PSD == 1)
                tPSDStr = "/Hz";

            // Log units print the reference with two decimals. W and V convert RefLeveldBm to the
            // linear unit first. Any other unit leaves label 2 unchanged.
            switch (_SpePara.CYUnit)
            {
                case EDATAUNIT.dBm:
                case EDATAUNIT.dBmV:
                case EDATAUNIT.dBuV:
                    _Labels[2].Text = "Ref:" + _SpePara.ReturnPSDValue(_SpePara.RefLevel).ToString("0.00") + _SpePara.CYUnit.ToString() + tPSDStr;
                    break;
                case EDATAUNIT.W:
                    _Labels[2].Text = "Ref:" + CDATACOVER.DataLevel(CDATACOVER.ConverUnitValue(_SpePara.ReturnPSDValue(_SpePara.RefLeveldBm), EDATAUNIT.dBm, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + tPSDStr;
                    break;
                case EDATAUNIT.V:
                    _Labels[2].Text = "Ref:" + CDATACOVER.DataLevel(CDATACOVER.ConverUnitValue(_SpePara.ReturnPSDValue(_SpePara.RefLeveldBm), EDATAUNIT.dBm, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + tPSDStr;
                    break;
            }
            // Atten, RBW, VBW, SwpTime and VBW/RBW texts are prefixed with "#" when their flag is
            // 1.
            if (1 == _SpePara.flag_Atten)
                _Labels[3].Text = "#Atten:" + _SpePara.value_Atten.ToString() + " dB";
            else
                _Labels[3].Text = "Atten:" + _SpePara.value_Atten.ToString() + " dB";
            if (1 == _SpePara.flag_ScaleType)
                _Labels[4].Text = "Lin/";
            else
                _Labels[4].Text = "Log/";
            // Maps flag_Scale 0 to 3 onto the dB-per-division steps used in the SpePara setter's
            // bottom-level formula. Values outside 0 to 3 leave the old text.
            if (_SpePara.flag_Scale == 0)        //前带//1dB
                _Labels[5].Text = "1 dB/";
            if (1 == _SpePara.flag_Scale) //对应2dB:对应1dB
                _Labels[5].Text = "2 dB/";
            if (2 == _SpePara.flag_Scale)//对应5dB:对应4种情况下的3种
                _Labels[5].Text = "5 dB/";
            if (3 == _SpePara.flag_Scale)  //对应10dB:对应考虑4种情况下的第四种
                _Labels[5].Text = "10 dB/";
            // The dB/ step is hidden in linear scale, and OnDoubleClick also refuses to open the
            // scale dialog then.
            if (1 == _SpePara.flag_ScaleType)//根据+、--来判定的
                _Labels[5].Visible = false;
            else
                _Labels[5].Visible = true;
            _Labels[6].Text = "Y Axis Unit:" + _SpePara.CYUnit.ToString();
            _Labels[8].Text = _SpePara.RefOffset.ToString("0.00");

            if (_SpePara.flag_Average == 0)
                _Labels[10].Text = "LgAv";
            if (1 == _SpePara.flag_Average)
                _Labels[10].Text = "PAvg";
            if (2 == _SpePara.flag_Average)
                _Labels[10].Text = "VAvg";

            _Labels[34].Text = "Center:" + CDATACOVER.DataLevelEx(_SpePara.CenterFreq) + " Hz";
            _Labels[35].Text = "Span:" + CDATACOVER.DataLevelEx(_SpePara.Span) + " Hz";

            if (1 == _SpePara.flag_RBW)
                _Labels[36].Text = "#RBW:" + CDATACOVER.DataLevelEx(_SpePara.RBW) + " Hz";
            else
                _Labels[36].Text = "RBW:" + CDATACOVER.DataLevelEx(_SpePara.RBW) + " Hz";

            //当快速扫描是开的时候LBL的颜色要变灰显示
            if (1 == _SpePara.flag_FastSwp)
            {
                if (1 == _SpePara.flag_VBW)
                    _Labels[37].Text = "#VBW:OFF";
                else
                    _Labels[37].Text = "VBW:OFF";
                _Labels[37].Selecteable = false;
                _Labels[26].Specialflag = false;
            }
            else
            {
                if (1 == _SpePara.flag_VBW)
                    _Labels[37].Text = "#VBW:" + CDATACOVER.DataLevelEx(_SpePara.VBW) + " Hz";
                else
                    _Labels[37].Text = "VBW:" + CDATACOVER.DataLevelEx(_SpePara.VBW) + " Hz";
                _Labels[37].Selecteable = true;
                _Labels[26].Specialflag = true;
            }
            if (1 == _SpePara.flag_SwpTime)
                _Labels[38].Text = "#SwpTime:" + CDATACOVER.DataLevel(_SpePara.SwpTime) + " s";
            else
                _Labels[38].Text = "SwpTime:" + CDATACOVER.DataLevel(_SpePara.SwpTime) + " s";

            _Labels[39].Text = "Start:" + CDATACOVER.DataLevelEx(_SpePara.StartFreq) + " Hz";
            _Labels[40].Text = "Stop:" + CDATACOVER.DataLevelEx(_SpePara.EndFreq) + " Hz";

            if (1 == _SpePara.flag_BW)
                _Labels[41].Text = "#VBW/RBW:" + _SpePara.VBWrbm.ToString();
            else
                _Labels[41].Text = "VBW/RBW:" + _SpePara.VBWrbm.ToString("0");

            if (1 == _SpePara.flag_PreAmp)
                _Labels[24].Specialflag = false;
            else
                _Labels[24].Specialflag = true;

            if (1 == _SpePara.flag_PSD)
                _Labels[42].Specialflag = false;
            else
                _Labels[42].Specialflag = true;

            if (1 == _SpePara.flag_Swp)
                _Labels[25].Text = "FC";
            else
                _Labels[25].Text = "FS";
            if (1 == _SpePara.flag_UnCal)
                _Labels[29].Visible = true;
            else
                _Labels[29].Visible = false;
            if (1 == _SpePara.flag_FFT)
                _Labels[30].Visible = true;
            else
                _Labels[30].Visible = false;
            if (1 == _SpePara.flag_ExtIn)
                _Labels[28].Text = "ERef";
            else
                _Labels[28].Text = "ETrg";
            if (1 == _SpePara.flag_AM)
                _Labels[31].Visible = true;
            else
                _Labels[31].Visible = false;
            if (1 == _SpePara.flag_FM)
                _Labels[32].Visible = true;
            else
                _Labels[32].Visible = false;
            if (1 == _SpePara.flag_OL)
                _Labels[27].Visible = true;
            else
                _Labels[27].Visible = false;

            //频谱图相关变量：
            //运行状态
            if (_Spectro.runningLFlag == 0)
                _Labels[44].Text = "Running State: RUN";
            else
                _Labels[44].Text = "Running State: PAUSE";

            //自动保存
            if (_SpectroMonitor.AutoSaveFlag)
                _Labels[45].Text = "Auto Save State: ON";
            else
                _Labels[45].Text = "Auto Save State: OFF";
            // Label 45 is greyed when monitoring is off, the same condition under which
            // OnDoubleClick ignores it.
            if (_SpectroMonitor.MonitorFlag)
                _Labels[45].TextColor = Color.White;
            else
                _Labels[45].TextColor = Color.Gray;

            //瀑布图刷新间隔
            if (1 == _Spectro.UGIntervalFlag)
            {
                _Labels[46].Text = "Update Interval State: ON";
                _Labels[47].TextColor = Color.White;
            }
            else
            {
                _Labels[46].Text = "Update Interval State: OFF";
                _Labels[47].TextColor = Color.Gray;
            }
            _Labels[47].Text = "Update Interval:" + _Spectro.UGInterval.ToString("0.000000") + "s";

            //瀑布图检波器模式
            switch (_Spectro.detectorType)
            {
                case 0:
                    _Labels[48].Text = "Detector: Normal";
                    break;
                case 1:
                    _Labels[48].Text = "Detector: Average";
                    break;
                case 2:
                    _Labels[48].Text = "Detector: Pos Peak";
                    break;
                case 3:
                    _Labels[48].Text = "Detector: Sample";
                    break;
                case 4:
                    _Labels[48].Text = "Detector: Neg Peak";
                    break;
            }

            //瀑布图平均值设置
            if (1 == _Spectro.averageFlag)
            {
                _Labels[49].Text = "Average State: ON";
                _Labels[50].TextColor = Color.White;
            }
            else
            {
                _Labels[49].Text = "Average State: OFF";
                _Labels[50].TextColor = Color.Gray;
            }
            _Labels[50].Text = "Average Number:" + _Spectro.averageNum.ToString();

            //瀑布图个数统计
            _Labels[51].Text = "Total Frame Count:" + _Spectro.frameCount.ToString();

            // Copies the flag and visibility of all 53 labels into the shared graph parameters, so
            // the host can read the display state.
            for (int i = 0; i < LABEL_NUM + SPECLABEL_NUM + PLAYBACKLABLE_NUM; i++)
            {
                _SPMGraphPara._LableSpecialflag[i] = _Labels[i].Specialflag;
                _SPMGraphPara._LableVisible[i] = _Labels[i].Visible;
            }
        }

        /// <summary>
        /// 对Trace状态调整预备函数
        /// </summary>
        private void AdjustTrcPara()
        {
            // Mode 4 marks a trace as blank. Half display follows each trace's own _TraceHalf
            // flag.
            for (int i = 0; i < TRACE_NUM; i++)
            {
                if (1 == _TrcPara[i]._TraceHalf)
                    _Traces[i].HalfDisplay = true;//对应模式对应的踪迹Flag置为真，存储相关flag
                else
                    _Traces[i].HalfDisplay = false;
                if (4 == _TrcPara[i]._TraceMode)//对应模式对应的踪迹Flag置为真，存储相关flag
                    _Traces[i].Bland = true;
                else
                    _Traces[i].Bland = false;
            }
            // Both markers take their half-display setting from trace 0 only.
            for (int i = 0; i < MARKER_NUM; i++)
            {
                if (1 == _TrcPara[0]._TraceHalf)
                    _Markers[i].HalfDisplay = true;
                else
                    _Markers[i].HalfDisplay = false;
            }

            //整体调程序段
            switch (_TrcPara[0]._TraceMode)
            {
                case 0:
                    _Labels[13].Text = "W";
                    break;
                case 1:
                    _Labels[13].Text = "M";
                    break;
                case 2:
                    _Labels[13].Text = "m";
                    break;
                case 3:
                    _Labels[13].Text = "V";
                    break;
                case 4:
                    _Labels[13].Text = "S";
                    break;
            }

            // Detector codes 0 to 5 map to P, N, A, P, S and p, so codes 0 and 3 show the same
            // letter. The same pattern repeats for labels 17, 20 and 23.
            switch (_TrcPara[0]._TraceDte)
            {
                case 0:
                    _Labels[14].Text = "P";
                    break;
                case 1:
                    _Labels[14].Text = "N";
                    break;
                case 2:
                    _Labels[14].Text = "A";
                    break;
                case 3:
                    _Labels[14].Text = "P";
                    break;
                case 4:
                    _Labels[14].Text = "S";
                    break;
                case 5:
                    _Labels[14].Text = "p";
                    break;
            }

            switch (_TrcPara[1]._TraceMode)
            {
                case 0:
                    _Labels[16].Text = "W";
                    break;
                case 1:
                    _Labels[16].Text = "M";
                    break;
                case 2:
                    _Labels[16].Text = "m";
                    break;
                case 3:
                    _Labels[16].Text = "V";
                    break;
                case 4:
                    _Labels[16].Text = "S";
                    break;
            }
            if (4 == _TrcPara[1]._TraceMode)
                _Traces[1].Bland = true;
            else
                _Traces[1].Bland = false;

            switch (_TrcPara[1]._TraceDte)
            {
                case 0:
                    _Labels[17].Text = "P";
                    break;
                case 1:
                    _Labels[17].Text = "N";
                    break;
                case 2:
                    _Labels[17].Text = "A";
                    break;
                case 3:
                    _Labels[17].Text = "P";
                    break;
                case 4:
                    _Labels[17].Text = "S";
                    break;
                case 5:
                    _Labels[17].Text = "p";
                    break;
            }

            switch (_TrcPara[2]._TraceMode)
            {
                case 0:
                    _Labels[19].Text = "W";
                    break;
                case 1:
                    _Labels[19].Text = "M";
                    break;
                case 2:
                    _Labels[19].Text = "m";
                    break;
                case 3:
                    _Labels[19].Text = "V";
                    break;
                case 4:
                    _Labels[19].Text = "S";
                    break;
            }
            if (4 == _TrcPara[2]._TraceMode)
                _Traces[2].Bland = true;
            else
                _Traces[2].Bland = false;
            switch (_TrcPara[2]._TraceDte)
            {
                case 0:
                    _Labels[20].Text = "P";
                    break;
                case 1:
                    _Labels[20].Text = "N";
                    break;
                case 2:
                    _Labels[20].Text = "A";
                    break;
                case 3:
                    _Labels[20].Text = "P";
                    break;
                case 4:
                    _Labels[20].Text = "S";
                    break;
                case 5:
                    _Labels[20].Text = "p";
                    break;

            }
            switch (_TrcPara[3]._TraceMode)
            {
                case 0:
                    _Labels[22].Text = "W";
                    break;
                case 1:
                    _Labels[22].Text = "M";
                    break;
                case 2:
                    _Labels[22].Text = "m";
                    break;
                case 3:
                    _Labels[22].Text = "V";
                    break;
                case 4:
                    _Labels[22].Text = "S";
                    break;
            }
            if (4 == _TrcPara[3]._TraceMode)
                _Traces[3].Bland = true;
            else
                _Traces[3].Bland = false;
            switch (_TrcPara[3]._TraceDte)
            {
                case 0:
                    _Labels[23].Text = "P";
                    break;
                case 1:
                    _Labels[23].Text = "N";
                    break;
                case 2:
                    _Labels[23].Text = "A";
                    break;
                case 3:
                    _Labels[23].Text = "P";
                    break;
                case 4:
                    _Labels[23].Text = "S";
                    break;
                case 5:
                    _Labels[23].Text = "p";
                    break;
            }
            // Shows the live count for an averaging trace and clears its Specialflag. Otherwise
            // the label reads AvgCnt with Specialflag set.
            if (1 == _TrcPara[_ActiveTrcIndex]._TraceAvgflag)
            {
                _Labels[11].Text = _TracesData[_ActiveTrcIndex]._AVGConut.ToString();
                _Labels[11].Specialflag = false;
            }
            else
            {
                _Labels[11].Text = "AvgCnt";
                _Labels[11].Specialflag = true;
            }
        }

        /// <summary>
        /// colorTable算法基础构造器
        /// </summary>
        /// <param name="tPaletteType"></param>
        private void getColorTable(ePaletteType tPaletteType)
        {
            int i;
            // Builds a six-segment ramp over 100 entries, with steps of 12.8. Entries 0–9 raise
            // red from 128 to 243. Entries 10–29 raise green from 11 to 255. Entries 30–49 lower
            // red from 243 to 0. Entries 50–69 raise blue. Entries 70–89 lower green. Entries
            // 90–99 lower blue from 243 to 128.
            if (tPaletteType == ePaletteType.Color)//Color is chosen
            {
                for (i = 0; i < 10; i++)
                    _ColorTable[i] = Color.FromArgb((int)(128 + (double)i * 128 / 10), 0, 0);
                for (i = 10; i < 30; i++)

                    _ColorTable[i] = Color.FromArgb(255, (int)((double)(i - 10 + 1) * 128 / 10 - 1), 0);
                for (i = 30; i < 50; i++)
                    _ColorTable[i] = Color.FromArgb((int)(255 - (double)(i - 30 + 1) * 128 / 10 + 1), 255, 0);
                for (i = 50; i < 70; i++)
                    _ColorTable[i] = Color.FromArgb(0, 255, (int)((double)(i - 50 + 1) * 128 / 10 - 1));
                for (i = 70; i < 90; i++)
                    _ColorTable[i] = Color.FromArgb(0, (int)(255 - (double)(i - 70 + 1) * 128 / 10 + 1), 255);
                for (i = 90; i < 100; i++)
                    _ColorTable[i] = Color.FromArgb(0, 0, (int)(255 - (double)(i - 90 + 1) * 128 / 10 + 1));
            }
            else
            {
                // The grey palette steps down by 2.5: i = 0 gives 250, and i = 99 gives 250 − 247
                // = 3.
                for (i = 0; i < 100; i++)
                    _ColorTable[i] = Color.FromArgb(250 - (int)(2.5 * i), 250 - (int)(2.5 * i), 250 - (int)(2.5 * i));
            }
            // Trace 0 receives this array reference, so it sees the entries just written.
            _Traces[0].ColorTable = _ColorTable;
        }

        /// <summary>
        /// 对Marker标记显示调整预备函数
        /// </summary>
        private void AdjustMkrPara()
        {
            // The on and visible flags both follow stateFlag == 1, and the result is recorded per
            // marker in the shared graph parameters.
            for (int i = 0; i < MARKER_NUM; i++)
            {
                if (1 == _MarkersData[i].stateFlag)
                {
                    _Markers[i].MarkerOn = true;
                    _Markers[i].MarkerVisible = true;
                }
                else
                {
                    _Markers[i].MarkerOn = false;
                    _Markers[i].MarkerVisible = false;
                }
                _SPMGraphPara._MarkerVisible[i] = _Markers[i].MarkerVisible;
            }
        }

        /// <summary>
        /// 外部窗体的OnPaint事件//DoDraw//picGraph_Paint//OnGraphPaint//pnlSpectro_Paint
        /// It is time to draw ...!
        /// </summary>
        /// <param name="tCanvas">Graphics context to paint on</param>
        /// <returns>Success status</returns>
        public bool OnPaint(System.Drawing.Graphics tCanvas)
        {
            //quit if we are invisible
            if (!_Visible)
            {
                // Returning true means the caller does not treat a hidden graph as a paint
                // failure.
                return true;
            }
            try
            {
                //画出外围的大框
                Pen p = new Pen(Color.FromArgb(50, 50, 50));
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                tCanvas.DrawRectangle(p, _GraphRect);
                p.Dispose();

                //绘制谱图框
                p = new Pen(Color.DimGray, 2);//在x.NET下面使用Pen采取new的方法生成
                Rectangle tSpecChartRect = new Rectangle();
                tSpecChartRect = _ChartRect;
                // The frame is drawn one pixel taller than _ChartRect, and it is skipped in
                // TraceOnly view.
                tSpecChartRect.Height += 1;
                if (_viewType != eSpecViewType.TraceOnly)
                    tCanvas.DrawRectangle(p, tSpecChartRect);
                p.Dispose();

                //绘制踪迹分布图区域
                if (_viewType != eSpecViewType.SpecOnly)
                {
                    p = new Pen(Color.FromArgb(50, 50, 50));
                    p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    p.Dispose();
                    p = new Pen(Color.DimGray, 2);
                    tCanvas.DrawRectangle(p, _TraceRect);
                    p.Dispose();
                    p = new Pen(Color.DimGray);
                    // The cell is moved one cell left and one cell up before each loop, so the
                    // first Right and Bottom land on _TraceRect's corner. Ten columns of ten rows
                    // are then drawn.
                    _TraceCellRect.X = _TraceRect.X - _TraceCellRect.Width;
                    for (int i = 0; i < 10; i++)//因为frame的话是10*10排列的   i一直内存X的意思是横坐标的意思
                    {
                        _TraceCellRect.X = _TraceCellRect.Right;
                        _TraceCellRect.Y = _TraceRect.Y - _TraceCellRect.Height;
                        for (int j = 0; j < 10; j++)
                        {
                            _TraceCellRect.Y = _TraceCellRect.Bottom;
                            tCanvas.DrawRectangle(p, _TraceCellRect);
                        }
                    }
                    p.Dispose();
                }

                //谱图颜色条绘制
                //模拟频谱图颜色
                int i1;
                // Each palette entry is drawn as two 1-pixel lines, giving a 200-pixel bar.
                for (i1 = 0; i1 < 100; i1++)
                {
                    Pen p1 = new Pen(_ColorTable[i1]);
                    tCanvas.DrawLine(p1, new Point(_ColorBarPosition.X, _ColorBarPosition.Y + 2 * i1), new Point(_ColorBarPosition.X + _ColorBarWidth, _ColorBarPosition.Y + 2 * i1));
                    tCanvas.DrawLine(p1, new Point(_ColorBarPosition.X, _ColorBarPosition.Y + 2 * i1 + 1), new Point(_ColorBarPosition.X + _ColorBarWidth, _ColorBarPosition.Y + 2 * i1 + 1));
                    p1.Dispose();
                }

                //谱图颜色条数值绘制
                SolidBrush tSolid = new SolidBrush(Color.White);//色表正文的颜色
                string tStr1 = "", tStr2 = "", tStr3 = "", tStrPSD = "";
                if (_SpePara.flag_PSD == 1)
                    tStrPSD = "/Hz";

                // The three level strings use the same unit rules as label 2. Log units show two
                // decimals, W and V are converted to linear values, and any other unit leaves them
                // empty.
                switch (_SpePara.CYUnit)
                {
                    case EDATAUNIT.dBm:
                    case EDATAUNIT.dBmV:
                    case EDATAUNIT.dBuV:
                        tStr1 = _SpePara.ReturnPSDValue(_topValue).ToString("0.00");
                        tStr2 = _SpePara.ReturnPSDValue(_halfValue).ToString("0.00");
                        tStr3 = _SpePara.ReturnPSDValue(_BottomValue).ToString("0.00");
                        break;
                    case EDATAUNIT.W:
                        tStr1 = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_topValue, EDATAUNIT.W));
                        tStr2 = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_halfValue, EDATAUNIT.W));
                        tStr3 = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_BottomValue, EDATAUNIT.W));
                        break;
                    case EDATAUNIT.V:
                        tStr1 = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_topValue, EDATAUNIT.V));
                        tStr2 = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_halfValue, EDATAUNIT.V));
                        tStr3 = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_BottomValue, EDATAUNIT.V));
                        break;
                }

                // The top, half and bottom values are placed 4 pixels above rows 0, 100 and 200 of
                // the bar.
                tCanvas.DrawString(tStr1 + _SpePara.CYUnit.ToString() + tStrPSD, _Font, tSolid, new Point(_ColorBarPosition.X + _ColorBarWidth + 5, _ColorBarPosition.Y - 4));
                tCanvas.DrawString(tStr2 + _SpePara.CYUnit.ToString() + tStrPSD, _Font, tSolid, new Point(_ColorBarPosition.X + _ColorBarWidth + 5, _ColorBarPosition.Y - 4 + 98));
                tCanvas.DrawString(tStr3 + _SpePara.CYUnit.ToString() + tStrPSD, _Font, tSolid, new Point(_ColorBarPosition.X + _ColorBarWidth + 5, _ColorBarPosition.Y - 4 + 198));
                tSolid.Dispose();

                //通信异常的处理
                if (!_SpePara.flag_CMM)
                {
                    SolidBrush tBrush = new SolidBrush(Color.Red);
                    using (Font tFont = new Font("Tahoma", 10f, FontStyle.Bold))
                    {
                        tCanvas.DrawString("Communication error,close current monitor and try again!", tFont, tBrush, _ChartRect.X + 10, _ChartRect.Y + 10);
                    }
                    tBrush.Dispose();
                }

                //文本绘制draws, lines, labels
                for (int i = 0; i < LABEL_NUM + SPECLABEL_NUM + PLAYBACKLABLE_NUM; i++)
                {
                    if (!_Labels[i].OnPaint(tCanvas))//名称签名：处理Label.cs模块中的功能刷新
                        return false;
                }
                //踪迹绘制
                if (!_Traces[0].OnPaint(tCanvas))
                    return false;

                //特别标记的绘制
                for (int i = 0; i < MARKER_NUM; i++)
                {
                    if (!_Markers[i].OnPaint(tCanvas))
                        return false;
                }

            }
            //do not quit on errors
            catch
            {
                return false;
            }

            //return success
            return true;
        }


        /// <summary>
        /// 对应窗体上MouseMove事件
        /// Check Mouse Moves
        /// </summary>
        /// <param name="e">Pickup infos</param>
        /// <see cref="cFrmSpecMonitor"/>
        /// <remarks>If we must initiate a drag loop and we have met all other
        /// preconditions (like Areas selected even by pick-up) we can BeginDrag here.</remarks>
        public void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            //quit if we are invisible
            if (!_Visible)
            {
                return;
            }
            // Hover tracking covers labels 0 to 51. The labels' Selected state, which OnClick and
            // OnDoubleClick read, comes from these calls.
            for (int i = 0; i < LABEL_NUM + SPECLABEL_NUM; i++)
            {
                _Labels[i].OnMouseMove(e);
            }
        }

        /// <summary>
        /// 对应窗体界面上DoubleClick事件
        /// We have almost finished a Mouse operation sequence by DoubleClick.
        /// </summary>
        public void OnDoubleClick()
        {
            //quit if we are invisible
            if (!_Visible)
            {
                return;
            }
            // The first selected label that has a handler opens its dialog modally and returns.
            // Indices with no case fall to default and the scan goes on to the next selected
            // label.
            for (int i = 0; i < LABEL_NUM + SPECLABEL_NUM; i++)
            {
                if (_Labels[i].Selected)
                {
                    switch (i)//根据不同的情况单击弹出不同的对话框
                    {
                        //双击后各种条件下的弹出框--开始   双击状态弹窗
                        case 34://双击Center值弹出对话框
                            // Each dialog gets the shared SCPI queue and instrument parameters and
                            // opens at the cursor. Bottom-row dialogs open above the cursor, since
                            // those labels sit at the graph's bottom edge.
                            cDlgSetCenterFreq tCf = new cDlgSetCenterFreq(_SCPIQueue, _SpePara);
                            tCf.Left = Cursor.Position.X;
                            tCf.Top = Cursor.Position.Y - tCf.Height;
                            tCf.ShowDialog();
                            tCf.Dispose();
                            return;
                        case 35:        //Span
                            cDlgSetSpan tSpan = new cDlgSetSpan(_SCPIQueue, _SpePara);
                            tSpan.Top = Cursor.Position.Y - tSpan.Height;
                            tSpan.Left = Cursor.Position.X;
                            tSpan.ShowDialog();
                            tSpan.Dispose();
                            return;
                        case 39:
                            cDlgSetStartFreq tStartFreq = new cDlgSetStartFreq(_SCPIQueue, _SpePara);//双击Start值弹出对话框
                            tStartFreq.Top = Cursor.Position.Y - tStartFreq.Height;
                            tStartFreq.Left = Cursor.Position.X;
                            tStartFreq.ShowDialog();
                            tStartFreq.Dispose();
                            return;
                        case 40:
                            cDlgSetStopFreq tStopFreq = new cDlgSetStopFreq(_SCPIQueue, _SpePara);//双击Stop值弹出对话框
                            tStopFreq.Top = Cursor.Position.Y - tStopFreq.Height;
                            // Stop and SwpTime are the rightmost bottom labels, so their dialogs
                            // also open to the left of the cursor.
                            tStopFreq.Left = Cursor.Position.X - tStopFreq.Width;
                            tStopFreq.ShowDialog();
                            tStopFreq.Dispose();
                            return;
                        case 36:        //RBW
                            cDlgSetRBWValue tRBW = new cDlgSetRBWValue(_SCPIQueue, _SpePara);
                            tRBW.Top = Cursor.Position.Y - tRBW.Height;
                            tRBW.Left = Cursor.Position.X;
                            tRBW.ShowDialog();
                            tRBW.Dispose();
                            return;
                        case 37:        //VBW
                            cDlgSetVBWValue tVbw = new cDlgSetVBWValue(_SCPIQueue, _SpePara);
                            tVbw.Top = Cursor.Position.Y - tVbw.Height;
                            tVbw.Left = Cursor.Position.X;
                            tVbw.ShowDialog();
                            tVbw.Dispose();
                            return;
                        case 41:        //VBW/RBW
                            cDlgSetVbwRbw tVbwRbw = new cDlgSetVbwRbw(_SCPIQueue, _SpePara);
                            tVbwRbw.Top = Cursor.Position.Y - tVbwRbw.Height;
                            tVbwRbw.Left = Cursor.Position.X;
                            tVbwRbw.ShowDialog();
                            tVbwRbw.Dispose();
                            return;
                        case 38:        //SwpTime
                            cDlgSetSweepTime tSweepTime = new cDlgSetSweepTime(_SCPIQueue, _SpePara);
                            tSweepTime.Top = Cursor.Position.Y - tSweepTime.Height;
                            tSweepTime.Left = Cursor.Position.X - tSweepTime.Width;
                            tSweepTime.ShowDialog();
                            tSweepTime.Dispose();
                            return;
                        case 2:
                            cDlgSetRefLevel tRefLvl = new cDlgSetRefLevel(_SCPIQueue, _SpePara);//双击Ref Level值弹出对话框
                            tRefLvl.Top = Cursor.Position.Y;
                            tRefLvl.Left = Cursor.Position.X;
                            tRefLvl.ShowDialog();
                            tRefLvl.Dispose();
                            return;
                        case 3:
                            cDlgSetAttenuation tAtten = new cDlgSetAttenuation(_SCPIQueue, _SpePara);
                            tAtten.Top = Cursor.Position.Y;
                            tAtten.Left = Cursor.Position.X;
                            tAtten.ShowDialog();
                            tAtten.Dispose();
                            return;
                        case 5:
                            // In linear scale the dB/ step is hidden, so the double-click is
                            // ignored.
                            if (1 == _SpePara.flag_ScaleType)
                                return;
                            cDlgSetScaleDiv tScaleDiv = new cDlgSetScaleDiv(_SCPIQueue, _SpePara);
                            tScaleDiv.Top = Cursor.Position.Y;
                            tScaleDiv.Left = Cursor.Position.X;
                            tScaleDiv.ShowDialog();
                            tScaleDiv.Dispose();
                            return;
                        case 6:
                            cDlgSetYAxisUnit tYAxisUnit = new cDlgSetYAxisUnit(_SCPIQueue, _SpePara);
                            tYAxisUnit.Top = Cursor.Position.Y;
                            tYAxisUnit.Left = Cursor.Position.X;
                            tYAxisUnit.ShowDialog();
                            tYAxisUnit.Dispose();
                            return;
                        case 8:
                            cDlgSetRefOffset tRefOffSet = new cDlgSetRefOffset(_SCPIQueue, _SpePara);
                            tRefOffSet.Top = Cursor.Position.Y;
                            tRefOffSet.Left = Cursor.Position.X;
                            tRefOffSet.ShowDialog();
                            tRefOffSet.Dispose();
                            return;
                        case 24:
                            cDlgSetPreamp tPreamp = new cDlgSetPreamp(_SCPIQueue, _SpePara);
                            tPreamp.Top = Cursor.Position.Y;
                            tPreamp.Left = Cursor.Position.X;
                            tPreamp.ShowDialog();
                            tPreamp.Dispose();
                            return;
                        case 42:
                            if (!_SpePara.flag_PSDEnable)
                                return;
                            cDlgSetPSD tPSD = new cDlgSetPSD(_SCPIQueue, _SpePara);
                            tPSD.Top = Cursor.Position.Y;
                            tPSD.Left = Cursor.Position.X;
                            tPSD.ShowDialog();
                            tPSD.Dispose();
                            return;
                        case 25:
                            cDlgSetSweepType tSwpType = new cDlgSetSweepType(_SCPIQueue, _SpePara);
                            tSwpType.Top = Cursor.Position.Y;
                            tSwpType.Left = Cursor.Position.X;
                            tSwpType.ShowDialog();
                            tSwpType.Dispose();
                            return;
                        case 26:
                            cDlgSetSweepMode tSwpMode = new cDlgSetSweepMode(_SCPIQueue, _SpePara);
                            tSwpMode.Top = Cursor.Position.Y;
                            tSwpMode.Left = Cursor.Position.X;
                            tSwpMode.ShowDialog();
                            tSwpMode.Dispose();
                            return;
                        case 28:
                            cDlgSetExtInput tExtInput = new cDlgSetExtInput(_SCPIQueue, _SpePara);
                            tExtInput.Top = Cursor.Position.Y;
                            tExtInput.Left = Cursor.Position.X;
                            tExtInput.ShowDialog();
                            tExtInput.Dispose();
                            return;
                        //双击后各种条件下的弹出框--结束 Trace部分
                        case 13:
                            // Only trace 1's mode label opens a dialog. The arguments 1 and true
                            // and the SCPI header are passed through unchanged.
                            cDlgSetMode tSetTraceMode = new cDlgSetMode(_SCPIQueue, _TrcPara, 1, true, _SCPIHeader);
                            tSetTraceMode.Top = Cursor.Position.Y;
                            tSetTraceMode.Left = Cursor.Position.X;
                            tSetTraceMode.ShowDialog();
                            tSetTraceMode.Dispose();
                            return;
                        case 12:
                            // Toggles trace 0's visibility. The label's Specialflag is set while
                            // the trace is hidden, and the new state is recorded in the graph
                            // parameters.
                            _Traces[0].Visible = !_Traces[0].Visible;

                            _Labels[i].Specialflag = !_Traces[0].Visible;
                            _SPMGraphPara._TraceVisible[0] = _Traces[0].Visible;
                            return;
                        //频谱图相关各参数显示（修改）
                        case 43://Spectrogram Parameters:
                        case 44://运行状态
                        case 46://瀑布图刷新间隔开关控制
                        case 47://瀑布图刷新间隔
                        case 48://瀑布图检波器模式
                        case 49://平均值设置开关控制
                        case 50://平均值设置
                        case 51://瀑布图个数统计

                            cSpectrogramPara tSpectrogramPara = new cSpectrogramPara(_SpectroMonitor, _SCPIQueue, _Spectro, _SCPIHeader);
                            tSpectrogramPara.Top = Cursor.Position.Y;
                            tSpectrogramPara.Left = Cursor.Position.X - tSpectrogramPara.Width / 2;
                            tSpectrogramPara.ShowDialog();
                            tSpectrogramPara.Dispose();
                            return;
                        case 45://自动存储控制
                            // Only reacts while monitoring is active. This matches AdjustPara,
                            // which greys label 45 otherwise.
                            if (!_SpectroMonitor.MonitorFlag)//这个条件必须是处于实时监测状态
                                return;

                            // When no save settings exist yet (0 frames and 0 hours), it seeds 1
                            // hour, a time point one hour from now, 200 frames and frame-count
                            // saving before opening the dialog.
                            if (_SpectroMonitor.SaveFilePara.frameNum == 0 && _SpectroMonitor.SaveFilePara.timeSpan.Hours == 0)//指定界面初始化参数
                            {
                                cSPESaveFilePara tFp = new cSPESaveFilePara();
                                tFp.timeSpan.Hours = 1;
                                tFp.timePoint = System.DateTime.Now.AddHours(1);//时间戳上+1个小时
                                tFp.frameNum = 200;//时间报警
                                tFp.autoSaveType = eSaveType.FrameNumSave;
                                _SpectroMonitor.SaveFilePara = tFp;
                            }


                            // The dialog receives the monitor and its current save parameters, and
                            // is switched to the auto-save page before it is shown.
                            cFrmSaveFile tSaveFile = new cFrmSaveFile(_SpectroMonitor, _SpectroMonitor.SaveFilePara);
                            tSaveFile.SetToAutoSavePage();
                            tSaveFile.Top = Cursor.Position.Y + 10;
                            tSaveFile.Left = Cursor.Position.X - tSaveFile.Width / 2;
                            tSaveFile.ShowDialog();
                            tSaveFile.Dispose();
                            return;

                        default:
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Adds Mouse Down 操作中的单击功能与对话框的联动功能
        /// </summary>
        public void OnClick()
        {
            //quit if we are invisible
            if (!_Visible)
            {
                return;
            }
            // Only the first selected label among 0 to 51 is handled, because the loop breaks
            // after it.
            for (int i = 0; i < LABEL_NUM + SPECLABEL_NUM; i++)
            {
                if (_Labels[i].Selected)
                {
                    //当频谱图被点击的时候会出发他的事件
                    switch (i)
                    {
                        // The trace-number labels 12, 15, 18 and 21 pick the active trace and give
                        // label 11 that trace's colour. Any other selected label keeps the current
                        // trace.
                        case 12:
                            _Labels[11].TextColor = Color.FromArgb(255, 255, 0);
                            _ActiveTrcIndex = 0;
                            _SPMGraphPara._ActiveTrace = 0;
                            break;
                        case 15:
                            _Labels[11].TextColor = Color.FromArgb(0, 199, 50);
                            _ActiveTrcIndex = 1;
                            _SPMGraphPara._ActiveTrace = 1;
                            break;
                        case 18:
                            _Labels[11].TextColor = Color.FromArgb(0, 255, 255);
                            _ActiveTrcIndex = 2;
                            _SPMGraphPara._ActiveTrace = 2;
                            break;
                        case 21:
                            _Labels[11].TextColor = Color.FromArgb(255, 0, 255);
                            _ActiveTrcIndex = 3;
                            _SPMGraphPara._ActiveTrace = 3;
                            break;
                    }
                    // With averaging on, the count comes from TracesData, so that array must hold
                    // an entry for the chosen trace.
                    if (1 == _TrcPara[_ActiveTrcIndex]._TraceAvgflag)
                    {
                        _Labels[11].Text = _TracesData[_ActiveTrcIndex]._AVGConut.ToString();
                        _Labels[11].Specialflag = false;
                    }
                    else
                    {
                        _Labels[11].Text = "AvgCnt";
                        _Labels[11].Specialflag = true;
                    }
                    // Records the clicked label's state, not label 11's, in the shared graph
                    // parameters.
                    _SPMGraphPara._LableSpecialflag[i] = _Labels[i].Specialflag;
                    _SPMGraphPara._LableVisible[i] = _Labels[i].Visible;
                    break;
                }

            }
        }

    }//class
}//namespace
