/*
 * Builds and draws a spectrum monitor view from 43 text labels, four traces and six markers,
 * placed inside a rectangle that is set from outside. The setters store incoming instrument, trace
 * and marker data and at once recompute label texts, the layout and the Y values of trace and
 * marker points. GraphRect must be set before the layout means anything, because only it computes
 * the chart rectangle that trace and marker placement use. Clicks and double clicks on labels pick
 * the active trace, toggle traces or open modal setting dialogs that receive the queue held in
 * _SCPIQueue. Selected display state is mirrored into the holder given to GraphPara.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
	//描述监视区域的界面
   public class cMonitorGraph
   {
      /// <summary>
      /// One label per on-screen text field, indexed 0 to 42. The index is also the label's
      /// identity in AssignRegion, AdjustPara and both click handlers, so moving a label to another
      /// slot means changing every switch that names it.
      /// </summary>
      private cMonitorLable[] _Labels = new cMonitorLable[cMonitorGraph.LABEL_NUM];
      /// <summary>
      /// Vertical range of a trace in Y units. GetYaxisCoe spreads the visible level span over
      /// 0..350, and GetYAxis clamps every point into that range, where 0 is the reference-level
      /// line.
      /// </summary>
      private UInt16 _YPoints = 350;//Y轴刻度点数
      /// <summary>
      /// Drawing objects for the four traces. Index i matches _TracesData[i] and _TrcPara[i], and
      /// it matches trace number i + 1 as passed to the trace dialogs.
      /// </summary>
      private cMonitorTrace[] _Traces = new cMonitorTrace[cMonitorGraph.TRACE_NUM];
      /// <summary>
      /// Latest level data per trace. ReCalcTraceXY writes the computed Y values back into these
      /// same entries through ref before each trace is adjusted.
      /// </summary>
      private cTraceDatas[] _TracesData = new cTraceDatas[cMonitorGraph.TRACE_NUM];
      /// <summary>
      /// Taken from the constructor's caller as the same array object and handed directly to the
      /// mode, detector and average dialogs. AdjustTrcPara reads the mode, detector, half-display
      /// and average flags from it.
      /// </summary>
      private cTracePara[] _TrcPara = new cTracePara[cMonitorGraph.TRACE_NUM];//曲线功能区间参数
      private cMonitorMarker[] _Markers = new cMonitorMarker[cMonitorGraph.MARKER_NUM];
      /// <summary>
      /// Holds each marker's levels in dB and the Y values (_MakerY, _DeltaY) that ReCalcMarkY
      /// computes from them.
      /// </summary>
      private cMarkerData[] _MarkersData = new cMarkerData[cMonitorGraph.MARKER_NUM];
      /// <summary>
      /// Per-marker settings. _flag_Trace names the owning trace by 0-based index and is used
      /// directly to index _TrcPara and _Traces, so it must stay within 0..3.
      /// </summary>
      private cMarkerPara[] _MkrPara = new cMarkerPara[cMonitorGraph.MARKER_NUM];
      
     

      /// <summary>
      /// Outer area given through GraphRect. Labels are laid out from its top-left corner, and the
      /// bottom shortcut row from its bottom edge.
      /// </summary>
      private Rectangle _GraphRect = new Rectangle(0, 0, 0, 0);//监视图形区域
      /// <summary>
      /// Grid frame computed in AssignRegion as exactly ten cells wide and ten high, centred in the
      /// free space. Traces and markers are fitted inside it, inset by one pixel.
      /// </summary>
      private Rectangle _ChartRect = new Rectangle(0, 0, 0, 0);//图表区域
      /// <summary>
      /// Size of one grid cell. OnPaint also uses its X and Y as a moving cursor while drawing the
      /// grid, so only Width and Height keep a meaning between calls.
      /// </summary>
      private Rectangle _ChartCellRect = new Rectangle(0, 0, 0, 0);//图标方格
      /// <summary>
      /// 0-based index of the trace chosen in OnClick. It decides whose average flag and count
      /// label 11 shows, and which trace the average dialog edits.
      /// </summary>
      private int _ActiveTrcIndex = 0; //当前曲线索引

      /// <summary>
      /// Array sizes used by every loop in the class. The label switches name indices up to 42, so
      /// LABEL_NUM cannot shrink without changing them.
      /// </summary>
      private const int LABEL_NUM=43;//文本框个数
      private const int TRACE_NUM=4;//曲线条数
      private const int MARKER_NUM=6;//标志点个数
      /// <summary>
      /// While false, OnPaint, OnMouseMove, OnDoubleClick and OnClick return at once without
      /// drawing or reacting.
      /// </summary>
      private bool _Visible=false;//显示界面标志
      /// <summary>
      /// Instrument settings read by the layout (PSD enable), the label texts and the Y conversion.
      /// They are also handed to every trace and to each setting dialog.
      /// </summary>
      private cInstrumentPara _SpePara;//仪器参数结构体

      /// <summary>
      /// Passed unchanged to every dialog opened by OnDoubleClick. This class itself never reads or
      /// writes it.
      /// </summary>
      private CARRAYQUEUE _SCPIQueue;
     

      /// <summary>
      /// Holder into which label flags, label visibility, trace and marker visibility and the
      /// active trace are copied. Its arrays need at least 43 label entries, 4 trace entries and 6
      /// marker entries.
      /// </summary>
      private cMonitorGraphPara _SPMGraphPara;

      //外部访问的变量
      //图像矩形区域
      public Rectangle GraphRect
      {
         set
         {
            // The order matters. AssignRegion recomputes _ChartRect first, and AdjustTrace and
            // AdjustMarker then fit points into that new rectangle.
            _GraphRect = value;
            AssignRegion();
            AdjustTrace();
            AdjustMarker();
         }
      }
      //栅格
      public eMonitorGrid GraphGrid
      {
         set
         {
            // Passes the grid setting to each trace. The 10 by 10 grid that OnPaint draws itself
            // does not read this value.
            for (int i = 0; i < TRACE_NUM; i++)
            {
               _Traces[i].GraphGrid = value;
            }
         }
      }
      //图表区域
      public Rectangle ChartRect
      {
         // Before GraphRect has been set this is the empty rectangle at the origin.
         get { return _ChartRect; }
      }
      //仪器参数
      public cInstrumentPara SpePara
      {
         set
         {
            // Every trace gets the new settings before AdjustPara rewrites the label texts. Trace
            // and marker Y values are not recomputed here; they change only the next time
            // GraphRect, TracesData or MarkersData is set.
            _SpePara = value;
            for (int i = 0; i < TRACE_NUM; i++)
            {
               _Traces[i].SpePara = _SpePara;
            }
            AdjustPara();
         }
      }
      //曲线点数据
      public cTraceDatas[] TracesData
      {
         set
         {
            //把数据存储起来，方便对图形进行修改
            _TracesData = value;
            // AdjustTrace converts each trace's levels to Y values with the current instrument
            // settings, then refreshes the average count label.
            AdjustTrace();
         }
      }
      //曲线配置数据
      public cTracePara[] TrcPara
      {
         set
         {
            //把数据存储起来，方便对图形进行重绘
            _TrcPara = value;
            // AdjustTrcPara also reads _MkrPara and each trace's Visible value, so marker
            // visibility follows the new trace modes at once.
            AdjustTrcPara();
         }
      }
      //标记点数据
      public cMarkerData[] MarkersData
      {
         set
         {
            _MarkersData = value;
            // Only markers whose _flag_Mode is below 2 get new Y values. The rest are placed using
            // the Y values they already carry.
            AdjustMarker();
         }
      }
      //标志点配置数据
      public cMarkerPara[] MkrPara
      {
         set
         {
            _MkrPara = value;
            // AdjustMkrPara indexes _TrcPara and _Traces by each marker's _flag_Trace, so the
            // trace settings should already match the new marker settings.
            AdjustMkrPara();
         }
      }
      //显示标志
      public bool Visible
      {
         set
         {
            // Only gates the public paint and input methods. The setters keep updating layout and
            // data while the view is hidden.
            _Visible = value;
         }
      }
      public cMonitorGraphPara GraphPara
      {
         set
         {
            // Stored as given. The setters and click handlers later write display state into it.
            _SPMGraphPara = value;
         }
      }
      
      //内部访问的函数
      //指定所有区域的坐标
      private void AssignRegion()
      {
         ///标尺坐标指定///
         _Labels[0].X = _GraphRect.X + 1;
         // Each label is positioned from the TextRect of a label placed earlier in this method, so
         // the statements must stay in this order. Label 0 sits one pixel inside the top-left
         // corner, and label 1 is 100 pixels to its right.
         _Labels[0].Y = _GraphRect.Y + 1;
         _Labels[1].X = _Labels[0].TextRect.X + 100;
         _Labels[1].Y = _Labels[0].TextRect.Y;
         _Labels[2].X = _Labels[0].TextRect.X;
         // Row two (reference, attenuation, scale type, scale step, Y unit) starts 4 pixels below
         // label 0. Labels 4 to 6 are chained left to right with 20-pixel gaps, so a longer text
         // in one of them pushes the rest to the right.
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
         // Labels 7 to 11 form a left column, each placed under the one before. Label 7 is
         // measured from the bottom of label 5, which lies on the same row as label 2.
         _Labels[7].Y = _Labels[5].TextRect.Bottom + 2;
         _Labels[8].X = _Labels[0].TextRect.X;
         _Labels[8].Y = _Labels[7].TextRect.Bottom + 1;
         _Labels[9].X = _Labels[0].TextRect.X;
         _Labels[9].Y = _Labels[8].TextRect.Bottom + 1;
         _Labels[10].X = _Labels[0].TextRect.X;
         _Labels[10].Y = _Labels[9].TextRect.Bottom + 2;

         _Labels[11].X = _Labels[0].TextRect.X;
         _Labels[11].Y = _Labels[10].TextRect.Bottom + 2;
         //曲线坐标
         _Labels[12].X = _Labels[0].TextRect.X;
         // For each of the four traces, the number, mode and detector labels share one line at
         // offsets 0, 15 and 32 from the left edge. Each line sits below the previous trace's
         // number label.
         _Labels[12].Y = _Labels[11].TextRect.Bottom + 2;
         _Labels[13].X = _Labels[0].TextRect.X + 15;
         _Labels[13].Y = _Labels[11].TextRect.Bottom + 2;
         _Labels[14].X = _Labels[0].TextRect.X + 32;
         _Labels[14].Y = _Labels[11].TextRect.Bottom + 2;
         _Labels[15].X = _Labels[0].TextRect.X;
         _Labels[15].Y = _Labels[12].TextRect.Bottom + 2;
         _Labels[16].X = _Labels[0].TextRect.X + 15;
         _Labels[16].Y = _Labels[12].TextRect.Bottom + 2;
         _Labels[17].X = _Labels[0].TextRect.X + 32;
         _Labels[17].Y = _Labels[12].TextRect.Bottom + 2;
         _Labels[18].X = _Labels[0].TextRect.X;
         _Labels[18].Y = _Labels[15].TextRect.Bottom + 2;
         _Labels[19].X = _Labels[0].TextRect.X + 15;
         _Labels[19].Y = _Labels[15].TextRect.Bottom + 2;
         _Labels[20].X = _Labels[0].TextRect.X + 32;
         _Labels[20].Y = _Labels[15].TextRect.Bottom + 2;
         _Labels[21].X = _Labels[0].TextRect.X;
         _Labels[21].Y = _Labels[18].TextRect.Bottom + 2;
         _Labels[22].X = _Labels[0].TextRect.X + 15;
         _Labels[22].Y = _Labels[18].TextRect.Bottom + 2;
         _Labels[23].X = _Labels[0].TextRect.X + 32;
         _Labels[23].Y = _Labels[18].TextRect.Bottom + 2;

         _Labels[24].X = _Labels[0].TextRect.X;
         // Status block below trace 4. Labels 25, 27 and 32 line up in a second column at label
         // 25's offset of 24. Label 26 shares a row with 27, and label 31 shares a row with 32.
         _Labels[24].Y = _Labels[21].TextRect.Bottom + 2;
         _Labels[25].X = _Labels[0].TextRect.X + 24;
         _Labels[25].Y = _Labels[21].TextRect.Bottom + 2;
         _Labels[26].X = _Labels[0].TextRect.X;
         _Labels[26].Y = _Labels[24].TextRect.Bottom + 2;
         _Labels[27].X = _Labels[25].TextRect.X;
         _Labels[27].Y = _Labels[24].TextRect.Bottom + 2;
         _Labels[28].X = _Labels[0].TextRect.X;
         _Labels[28].Y = _Labels[27].TextRect.Bottom + 2;
         _Labels[29].X = _Labels[0].TextRect.X;
         _Labels[29].Y = _Labels[28].TextRect.Bottom + 2;
         _Labels[30].X = _Labels[0].TextRect.X;
         _Labels[30].Y = _Labels[29].TextRect.Bottom + 2;
         _Labels[31].X = _Labels[0].TextRect.X;
         _Labels[31].Y = _Labels[30].TextRect.Bottom + 2;
         _Labels[32].X = _Labels[25].TextRect.X;
         _Labels[32].Y = _Labels[30].TextRect.Bottom + 2;

         
         ///快捷键坐标///
         _Labels[36].X = _Labels[0].TextRect.X;
         // The bottom row (RBW, VBW, VBW/RBW, sweep time) is anchored to the bottom of GraphRect
         // at X offsets 0, 150, 290 and 430. It must be placed before label 34, whose row sits
         // directly above it.
         _Labels[36].Y = _GraphRect.Bottom - _Labels[36].TextRect.Height;

         _Labels[37].X = _Labels[0].TextRect.X + 150;
         _Labels[37].Y = _Labels[36].TextRect.Y;

         _Labels[41].X = _Labels[0].TextRect.X + 290;
         _Labels[41].Y = _Labels[36].TextRect.Y;

         _Labels[38].X = _Labels[0].TextRect.X + 430;
         _Labels[38].Y = _Labels[36].TextRect.Y;

         _Labels[34].X = _Labels[0].TextRect.X;
         // The upper shortcut row (center, span, start, stop) reuses the X columns of labels 36,
         // 37, 41 and 38, one label height higher.
         _Labels[34].Y = _Labels[36].TextRect.Top - _Labels[34].TextRect.Height;

         _Labels[35].X = _Labels[37].TextRect.X;
         _Labels[35].Y = _Labels[34].TextRect.Y;

         _Labels[39].X = _Labels[41].TextRect.X;
         _Labels[39].Y = _Labels[34].TextRect.Y;

         _Labels[40].X = _Labels[34].TextRect.X + 430;
         _Labels[40].Y = _Labels[34].TextRect.Y;

         //PSD标签
         if (_SpePara.flag_PSDEnable)
         {
            // When PSD is disabled, label 42 is hidden here, and OnDoubleClick ignores it too. Its
            // Visible value reaches _SPMGraphPara the next time AdjustPara runs.
            _Labels[42].X = _Labels[6].TextRect.Right + 30;
            _Labels[42].Y = _Labels[6].Y;
         }
         else
         {
            _Labels[42].Visible = false;
         }

         ///图表区域坐标///
         Rectangle tRegion = new Rectangle(0, 0, 0, 0);
         // The chart space starts 7 pixels right of the trace-3 detector label and leaves 23
         // pixels at the right edge. Vertically it lies between row two and the center row, with 3
         // pixels above and 13 below. Example: a free width of 503 gives cells of 50 and a chart
         // of 500, shifted right by (503 - 500) / 2 = 1 pixel.
         tRegion.Width = _GraphRect.Right - _Labels[20].TextRect.Right - 7 - 23;
         tRegion.Height = _Labels[34].TextRect.Y - _Labels[2].TextRect.Bottom - 3 - 13;
         tRegion.X = _Labels[20].TextRect.Right + 7;
         tRegion.Y = _Labels[3].TextRect.Bottom + 3;
         //独立
         _ChartCellRect.Width = tRegion.Width / 10;
         // Integer division drops the remainder, so the chart is an exact 10 by 10 grid. The
         // leftover pixels on each axis are split as margins when the chart is centred.
         _ChartCellRect.Height = tRegion.Height / 10;
         //组合
         _ChartRect.Width = _ChartCellRect.Width * 10;
         _ChartRect.Height = _ChartCellRect.Height * 10;
         _ChartRect.X = tRegion.X + (tRegion.Width - _ChartRect.Width) / 2;
         _ChartRect.Y = tRegion.Y + (tRegion.Height - _ChartRect.Height) / 2;
      }
      //调整曲线
      private void AdjustTrace()
      {
         Rectangle tRect;
         tRect = new Rectangle(0, 0, 0, 0);
         // Points are fitted to the chart shrunk by one pixel on every side, so they stay inside
         // the 2-pixel frame that OnPaint draws around _ChartRect.
         tRect.Width = _ChartRect.Width - 2;
         tRect.Height = _ChartRect.Height - 2;
         tRect.X = _ChartRect.X + 1;
         tRect.Y = _ChartRect.Y + 1;
         for (int i = 0; i < TRACE_NUM; i++)
         {
                // The Y values must be recomputed before AdjustPointsList reads them, since both
                // calls work on the same _TracesData entry by ref.
                ReCalcTraceXY(ref _TracesData[i]);
            _Traces[i].AdjustPointsList(tRect, ref _TracesData[i]);
         }
         
         //当前平均次数
       if (1 == _TrcPara[_ActiveTrcIndex]._TraceAvgflag)
         {
            // Only the active trace's count is written, and only while its average flag is 1.
            // Otherwise label 11 keeps whatever text AdjustTrcPara or OnClick last set.
            _Labels[11].Text = _TracesData[_ActiveTrcIndex]._AVGConut.ToString();
         }
      }
      //将电平值如-19.2dBm转换为Y轴坐标
      //入口参数:电平值，参考电平，Y轴系数(由GetYaxisCoe计算生成)，是否对数，点数(超过此值置为边界)
      public UInt16 GetYAxis(double currentamp, double refLevel, double coe, byte scaltype, UInt16 ypoints)
      {
         // Converts one level into a Y value in 0..ypoints. In log mode both levels stay in dB and
         // their difference is scaled by coe. In linear mode both first become amplitudes through
         // 10^(dB/20) times CST_QUXIAN_XISHU, matching how GetYaxisCoe builds a linear coe. Log
         // example: reference -10, coe 3.5 and level -45 give (-10 + 45) × 3.5 = 122.5, which
         // Math.Round's default to-even rounding turns into 122.
         double referamp;
         double tYValue;

         // Only scaltype 1 is treated as linear here. Every other value takes the dB path, whereas
         // GetYaxisCoe returns 0 for values other than 0 and 1.
         if (scaltype == 1)
         {
             referamp = Math.Pow(10, refLevel / 20.0)* CST_QUXIAN_XISHU; //电压单位，先把dBm转为线性，再来算线性电压 
             currentamp = Math.Pow(10, currentamp / 20.0) * CST_QUXIAN_XISHU;//电压单位，先把dBm转为线性，再来算线性电压 
         }
         else
         {
            referamp = refLevel;
         }
         // Y grows downward from the reference level. A level above the reference gives a negative
         // value, which is clamped to 0 below. The value stays a double until it is clamped.
         tYValue = Math.Round((referamp - currentamp) * coe);

         // A level far below the bottom line is pinned to ypoints. With the values above, a level
         // of -120 gives 385, which is stored as 350.
         if (tYValue > ypoints)
         {
            tYValue = ypoints;
         }
         else if (tYValue < 0)
         {
            tYValue = 0;
         }

         return (UInt16)tYValue;
      }

      //计算Y轴系数
      public double GetYaxisCoe(double tRef, double refoff, Byte scaldiv, Byte scaltype, UInt16 ypoints)
      {
         // Returns Y units per unit of level, computed as ypoints divided by the displayed level
         // range. In log mode the range is ten divisions of 1, 2, 5 or 10 dB, chosen by scaldiv 0
         // to 3. Reference -10 with scaldiv 3 gives a bottom of -110, so coe = 350 / 100 = 3.5.
         // The offset is added to the reference before either conversion.
         byte tscriplegnumdiv;
         byte[] CoscrileDiv = new byte[4];     //对数时，单位每格刻度

         double tcoe, tReferenceLevel, tReferenceLevelBottom;

         for (int i = 0; i < 4; i++)
         {
            // 1 + i * i gives 1, 2, 5 and 10, the dB per division for scale indices 0 to 3, in the
            // same order as the CScale_ constants.
            CoscrileDiv[i] = (byte)(1 + i * i);
         }
         // An index above 3, or a scaltype other than 0 or 1, returns 0. GetYAxis then places
         // every point at Y 0, the reference line.
         if (scaldiv > 3)
         {
            return 0;
         }
         tReferenceLevel = tRef + refoff;
         //底部电平
         if (scaltype == 0)   //对数显示
         {
            tscriplegnumdiv = CoscrileDiv[scaldiv]; //格
            tReferenceLevelBottom = tReferenceLevel - 10 * tscriplegnumdiv;
         }
         else if (scaltype == 1) //线性显示
         {
             // The linear reference is always positive, so the division below cannot be by zero.
             // Example: reference 0 dB gives coe = 350 / CST_QUXIAN_XISHU. A level 6.02 dB lower
             // has half the amplitude and lands at Y 175, half way down.
             tReferenceLevel = Math.Pow(10, tReferenceLevel / 20.0)* CST_QUXIAN_XISHU; 

            tReferenceLevelBottom = 0.0;
         }
         else   //不可能出现的情况。
         {
            return 0;
         }
         tcoe = ypoints / (tReferenceLevel - tReferenceLevelBottom);
         return tcoe;
      }
      //重算所有xy值，入口参数：曲线对象变量
      private void ReCalcTraceXY(ref cTraceDatas tTraceData)
      {
         double tRefLevelY; //代表屏幕的参考电平坐标。:
         double tCoeffY; //y轴刻度系数：电平=系数*坐标。

         // The coefficient and reference line are computed once per trace, then applied to all
         // cTraceDatas._DATA_NUM points. _TraceYData and _TraceXY must therefore each hold at
         // least that many entries. The reference and offset are passed separately to GetYaxisCoe
         // but summed here, so both calls use the same reference line.
         tCoeffY  = GetYaxisCoe(_SpePara.RefLeveldBm, _SpePara.RefOffset, _SpePara.flag_Scale, _SpePara.flag_ScaleType, _YPoints);//Y轴系数
         tRefLevelY = _SpePara.RefLeveldBm + _SpePara.RefOffset; //计算参考电平

         //根据采样点数生成曲线数据
         for (int i = 0; i < cTraceDatas._DATA_NUM; i++)
         {
            tTraceData._TraceXY[i] = GetYAxis(tTraceData._TraceYData[i], tRefLevelY, tCoeffY, _SpePara.flag_ScaleType, _YPoints);
         }
      }
      //重算标志点坐标，入口参数：标志点对象变量
      private void ReCalcMarkY(ref cMarkerData tMarkData)
      {
         double tRefLevelY;
         double tCoeffY;

          // Uses the same coefficient and reference as the traces, so a marker at a given level
          // gets the same Y as a trace point at that level. The delta level is converted whether
          // or not the delta is shown.
          tCoeffY = GetYaxisCoe(_SpePara.RefLeveldBm, _SpePara.RefOffset, _SpePara.flag_Scale, _SpePara.flag_ScaleType, _YPoints);//Y轴系数
         tRefLevelY = _SpePara.RefLeveldBm + _SpePara.RefOffset;

         tMarkData._MakerY = GetYAxis(tMarkData._MakerYValuedBm, tRefLevelY, tCoeffY, _SpePara.flag_ScaleType, _YPoints);
         tMarkData._DeltaY = GetYAxis(tMarkData._DeltaYValuedBm, tRefLevelY, tCoeffY, _SpePara.flag_ScaleType, _YPoints);
      }
      //标志点变化
      private void AdjustMarker()
      {
         Rectangle tRect;
         tRect = new Rectangle(0, 0, 0, 0);
         tRect.Width = _ChartRect.Width - 2;
         tRect.Height = _ChartRect.Height - 2;
         tRect.X = _ChartRect.X + 1;
         tRect.Y = _ChartRect.Y + 1;

         // Markers with _flag_Mode 2 or higher skip the recalculation and keep their stored
         // _MakerY and _DeltaY. Every marker is still repositioned in the inset chart rectangle.
         for (int i = 0; i < MARKER_NUM; i++)
         {
            if (_MkrPara[i]._flag_Mode < 2)
            {
               //重算所有坐标
               ReCalcMarkY(ref _MarkersData[i]);
            }
            //调整标志点
            _Markers[i].AdjustPoint(tRect, ref _MarkersData[i]);
         }
      }
      //调整所有参数
      private void AdjustPara()
      {
         // Rebuilds the text, selectability and flags of the status labels from _SpePara. The /Hz
         // suffix is added to the reference text only when flag_PSD is 1.
         string strPSD = "";
         if (1 == _SpePara.flag_PSD)
         {
            strPSD = "/Hz";
         };
         // For the three dB units, the reference text uses RefLevel with two decimals. For W and V
         // it starts from RefLeveldBm and converts from dBm. Any other CYUnit leaves the previous
         // text of label 2 in place.
         switch (_SpePara.CYUnit)
         {
            case EDATAUNIT.dBm:
            case EDATAUNIT.dBmV:
            case EDATAUNIT.dBuV:
               _Labels[2].Text = "Ref:" + _SpePara.ReturnPSDValue(_SpePara.RefLevel).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
               break;
            case EDATAUNIT.W:
               _Labels[2].Text = "Ref:" + CDATACOVER.DataLevel(CDATACOVER.ConverUnitValue(_SpePara.ReturnPSDValue(_SpePara.RefLeveldBm), EDATAUNIT.dBm, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
               break;
            case EDATAUNIT.V:
               _Labels[2].Text = "Ref:" + CDATACOVER.DataLevel(CDATACOVER.ConverUnitValue(_SpePara.ReturnPSDValue(_SpePara.RefLeveldBm), EDATAUNIT.dBm, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
               break;
         }
         //衰减
         if (1 == _SpePara.flag_Atten)
         {
            // A leading # is shown when the matching flag is 1. The same pattern is used below for
            // RBW, VBW, sweep time and VBW/RBW, each with its own flag.
            _Labels[3].Text = "#Atten:" + _SpePara.value_Atten.ToString() + " dB";
         }
         else
         {
            _Labels[3].Text = "Atten:" + _SpePara.value_Atten.ToString() + " dB";
         }
         //标度
         if (1 == _SpePara.flag_ScaleType)
         {
            _Labels[4].Text = "Lin/";
         }
         else
         {
            _Labels[4].Text = "Log/";
         }
         // flag_Scale values 0 to 3 map to 1, 2, 5 and 10 dB per division. A value outside that
         // range leaves the previous text.
         if (_SpePara.flag_Scale == CScale_1dB)
         {
            _Labels[5].Text = "1 dB/";
         }
         if (_SpePara.flag_Scale == CScale_2dB)
         {
            _Labels[5].Text = "2 dB/";
         }
         if (_SpePara.flag_Scale == CScale_5dB)
         {
            _Labels[5].Text = "5 dB/";
         }
         if (_SpePara.flag_Scale == CScale_10dB)
         {
            _Labels[5].Text = "10 dB/";
         }

         
         // In linear mode the dB-per-division label is hidden, and OnDoubleClick does not open its
         // dialog.
         if (1 == _SpePara.flag_ScaleType)
         {
            _Labels[5].Visible = false;//隐藏线性LOG标签
         }
         else
         {
            _Labels[5].Visible = true;
         }
         //Y轴单位
         _Labels[6].Text = "Y Axis Unit:" + _SpePara.CYUnit.ToString();
         //参考补偿
         _Labels[8].Text = _SpePara.RefOffset.ToString("0.00");
         //显示模式
         if (_SpePara.flag_Average == 0)
         {
            _Labels[10].Text = "LgAv";
         }
         if (1 == _SpePara.flag_Average)
         {
            _Labels[10].Text = "PAvg";
         }
         if (2 == _SpePara.flag_Average)
         {
            _Labels[10].Text = "VAvg";
         }
         //中心频率
         _Labels[34].Text = "Center:" + CDATACOVER.DataLevelEx(_SpePara.CenterFreq) + " Hz";
         //扫描宽度
         _Labels[35].Text = "Span:" + CDATACOVER.DataLevelEx(_SpePara.Span) + " Hz";
         //分辨率带宽
         if (1 == _SpePara.flag_RBW)
         {
            _Labels[36].Text = "#RBW:" + CDATACOVER.DataLevelEx(_SpePara.RBW) + " Hz";
         }
         else
         {
            _Labels[36].Text = "RBW:" + CDATACOVER.DataLevelEx(_SpePara.RBW) + " Hz";
         }
         //视频带宽
         if (1 == _SpePara.flag_FastSwp)
         {
            if (1 == _SpePara.flag_VBW)
            {
               _Labels[37].Text = "#VBW:OFF";
            }
            else
            {
               _Labels[37].Text = "VBW:OFF";
            }
            _Labels[37].Selecteable = false;
            _Labels[26].Specialflag = false;

         }
         else
         {
            if (1 == _SpePara.flag_VBW)
            {
               _Labels[37].Text = "#VBW:" + CDATACOVER.DataLevelEx(_SpePara.VBW) + " Hz";
            }
            else
            {
               _Labels[37].Text = "VBW:" + CDATACOVER.DataLevelEx(_SpePara.VBW) + " Hz";
            }
            _Labels[37].Selecteable = true;
            _Labels[26].Specialflag = true;
         }

         //扫描时间
         if (1 == _SpePara.flag_SwpTime)
         {
            _Labels[38].Text = "#SwpTime:" + CDATACOVER.DataLevel(_SpePara.SwpTime * 1.0) + " s";
         }
         else
         {
            _Labels[38].Text = "SwpTime:" + CDATACOVER.DataLevel(_SpePara.SwpTime * 1.0) + " s";
         }
         //起点
         _Labels[39].Text = "Start:" + CDATACOVER.DataLevelEx(_SpePara.StartFreq) + " Hz";
         //终点
         _Labels[40].Text = "Stop:" + CDATACOVER.DataLevelEx(_SpePara.EndFreq) + " Hz";
         //RBW/VBW
         if (1 == _SpePara.flag_BW)
         {
            _Labels[41].Text = "#VBW/RBW:" + _SpePara.VBWrbm.ToString();
         }
         else
         {
            _Labels[41].Text = "VBW/RBW:" + _SpePara.VBWrbm.ToString("0");
         }
         //前置放大
         if (1 == _SpePara.flag_PreAmp)
         {
            _Labels[24].Specialflag = false;
         }
         else
         {
            _Labels[24].Specialflag = true;
         }
         //噪声功率密度
         if (1 == _SpePara.flag_PSD)
         {
            _Labels[42].Specialflag = false;
         }
         else
         {
            _Labels[42].Specialflag = true;
         }
         //扫描方式
         if (1 == _SpePara.flag_Swp)
         {
            _Labels[25].Text = "FC";  //某些参数不可修改
         }
         else
         {
            _Labels[25].Text = "FS";  //某些参数不可修改
         }
         //未定标
         if (1 == _SpePara.flag_UnCal)
         {
            _Labels[29].Visible = true;
         }
         else
         {
            _Labels[29].Visible = false;
         }
         //FFT
         if (1 == _SpePara.flag_FFT)
         {
            _Labels[30].Visible = true;
         }
         else
         {
            _Labels[30].Visible = false;
         }
         //外部输入
         if (1 == _SpePara.flag_ExtIn)
         {
            _Labels[28].Text = "ERef"; //外部参考
         }
         else
         {
            _Labels[28].Text = "ETrg"; //外部触发
         }
         //AM
         if (1 == _SpePara.flag_AM)
         {
            _Labels[31].Visible = true; 
         }
         else
         {
            _Labels[31].Visible = false; 
         }
         //FM
         if (1 == _SpePara.flag_FM)
         {
            _Labels[32].Visible = true;
         }
         else
         {
            _Labels[32].Visible = false;
         }
         //Overload OL
         if (1 == _SpePara.flag_OL)
         {
            _Labels[27].Visible = true;
         }
         else
         {
            _Labels[27].Visible = false;
         }
         //将特殊属性设置存储起来，方便进行重绘
         for (int i = 0; i < LABEL_NUM; i++)
         {
            _SPMGraphPara._LableSpecialflag[i] = _Labels[i].Specialflag;
            _SPMGraphPara._LableVisible[i] = _Labels[i].Visible;
         }
      }



      //调整曲线区域界面
      private void AdjustTrcPara()
      {
         //哪个曲线设置了半显示属性，同时调整其对应标志
         int i,j,k,l;
        
         // For each trace, half display follows _TraceHalf, and mode 4 blanks the trace and hides
         // every marker whose _flag_Trace names it. For any other mode, that trace's markers
         // follow the trace's own Visible value. All six markers are copied into _MarkerVisible on
         // each pass, so after the loop the copy holds the final state.
         for (i = 0; i < TRACE_NUM; i++)
         {
            if (1 == _TrcPara[i]._TraceHalf)
            {
               _Traces[i].HalfDisplay = true;
            }
            else
            {
               _Traces[i].HalfDisplay = false;
            }
            //Bland模式设置，同时隐藏该曲线上的标志点
            if (4 == _TrcPara[i]._TraceMode)//Bland Trace
            {
               _Traces[i].Bland = true;
               for (j = 0; j < MARKER_NUM; j++)
               {
                  if (_MkrPara[j]._flag_Trace == i)
                  {
                     _Markers[j].MarkerVisible = false;

                  }
                  _SPMGraphPara._MarkerVisible[j] = _Markers[j].MarkerVisible;
               }
            }
            else
            {
               _Traces[i].Bland = false;
               if(_Traces[i].Visible)
               {
                  for (k = 0; k < MARKER_NUM; k++)
               {
                  if (_MkrPara[k]._flag_Trace == i)
                  {
                     _Markers[k].MarkerVisible = true;

                  }
                  _SPMGraphPara._MarkerVisible[k] = _Markers[k].MarkerVisible;
               }
            }
            else
            {
               for (l = 0; l < MARKER_NUM; l++)
               {
                  if (_MkrPara[l]._flag_Trace == i)
                  {
                     _Markers[l].MarkerVisible = false;

                  }
                  _SPMGraphPara._MarkerVisible[l] = _Markers[l].MarkerVisible;
               }
            }
            }
           



         }
         //标记点显示模式
         for (i = 0; i < MARKER_NUM; i++)
         {
            // Marker half display follows trace 1 (index 0) only, whichever trace a marker belongs
            // to.
            if (1 == _TrcPara[0]._TraceHalf)
            {
               _Markers[i].HalfDisplay = true;
            }
            else
            {
               _Markers[i].HalfDisplay = false;
            }
         }
         //曲线模式
         //1、显示更新 
         switch ( _TrcPara[0]._TraceMode)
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
         //2、检波显示更新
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
         //曲线模式
         //1、显示更新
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
         {
            _Traces[1].Bland = true;
         }
         else
         {
            _Traces[1].Bland = false;
         }
         //2、检波显示更新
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
         //曲线模式
         //1、显示更新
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
         {
            _Traces[2].Bland = true;
         }
         else
         {
            _Traces[2].Bland = false;
         }
         //2、检波显示更新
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
         //曲线模式
         //1、显示更新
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
         {
            _Traces[3].Bland = true;
         }
         else
         {
            _Traces[3].Bland = false;
         }
         //2、检波显示更新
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

         //Trace的平均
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
      //调整标志点界面
      private void AdjustMkrPara()
      {
         // Marker on/off and delta on/off follow their flags. Marker and delta are both hidden
         // when the owning trace is in mode 4 or not visible, and shown otherwise. Only
         // MarkerVisible is copied to _SPMGraphPara, not DeltaVisible.
         for (int i = 0; i < MARKER_NUM; i++)
         {
            if (1 == _MkrPara[i]._flag_MarkerOn)
            {
               _Markers[i].MarkerOn = true;
            }
            else
            {
               _Markers[i].MarkerOn = false;
            }
            //是否显示差值标志
            if (1 == _MkrPara[i]._flag_DeltaOn)
            {
               _Markers[i].DeltaOn = true;
            }
            else
            {
               _Markers[i].DeltaOn = false;
            }
            //同时调整标志是否显示
            if (4 == _TrcPara[_MkrPara[i]._flag_Trace]._TraceMode)
            {
               _Markers[i].MarkerVisible = false;
               _Markers[i].DeltaVisible = false;
            }
            else
            {
               
               if (_Traces[_MkrPara[i]._flag_Trace].Visible)
               {
                  _Markers[i].MarkerVisible = true;
                  _Markers[i].DeltaVisible = true;
               }
               else
               {
                  _Markers[i].MarkerVisible = false;
                  _Markers[i].DeltaVisible = false;
               }

            }
            _SPMGraphPara._MarkerVisible[i] = _Markers[i].MarkerVisible;
         }
      }
      
//***************************************************************************
//外部调用的函数
//***************************************************************************
//画图函数
      public bool OnPaint(Graphics tCanvas)
      {
         // Returns true without drawing while hidden, so callers see a hidden view as a successful
         // paint.
         if (!_Visible)
         {
            return true;
         }

         try
         {
            //画显示区
            Pen tPen = new Pen(Color.FromArgb(50, 50, 50));
            tPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            tCanvas.DrawRectangle(tPen, _GraphRect);
            tPen.Dispose();
            //图表区
            tPen = new Pen(Color.DimGray, 2);
            tCanvas.DrawRectangle(tPen, _ChartRect);
            tPen.Dispose();
            //栅格
            tPen = new Pen(Color.DimGray);

            // The cell rectangle acts as a cursor. X starts one cell left of the chart and each
            // outer pass moves it right by one width; Y is reset one cell above and stepped down,
            // drawing 10 × 10 = 100 cells. For 50 by 30 cells with the chart at (100, 40), the
            // first cell is at (100, 40) and the last at (550, 310).
            _ChartCellRect.X = _ChartRect.X - _ChartCellRect.Width;
            for (int i = 0; i < 10; i++)
            {
               _ChartCellRect.X = _ChartCellRect.Right;
               _ChartCellRect.Y = _ChartRect.Y - _ChartCellRect.Height;
               for (int j = 0; j < 10; j++)
               {
                  _ChartCellRect.Y = _ChartCellRect.Bottom;
                  tCanvas.DrawRectangle(tPen, _ChartCellRect);
               }
            }
            tPen.Dispose();

            //通信错误提示
            if (!_SpePara.flag_CMM)
            {
               using (Font tFont = new Font("Tahoma", 10, FontStyle.Bold))
               using (SolidBrush tBrush = new SolidBrush(Color.Red))
               {
                  tCanvas.DrawString("Communication error,close current monitor and try again!", tFont, tBrush, _ChartRect.X + 10, _ChartRect.Y + 10);
               }
            }

            //画标尺
            for (int i = 0; i < LABEL_NUM; i++)
            {
               if (!_Labels[i].OnPaint(tCanvas))
               {
                  return false;
               }
            }
            //画曲线
            for (int i = 0; i < TRACE_NUM; i++)
            {
               if (!_Traces[i].OnPaint(tCanvas))
               {
                  return false;
               }
            }

            //画标志点
            for (int i = 0; i < MARKER_NUM; i++)
            {
               if (!_Markers[i].OnPaint(tCanvas))
               {
                  return false;
               }
            }
         }
         catch
         {
            // Any exception raised while drawing is caught and reported as false.
            return false;
         }
         return true;
      }
      //鼠标移动
      public void OnMouseMove(MouseEventArgs e)
      {
         if (!_Visible)
         {
            return;
         }

         // The event is passed to all 43 labels unfiltered; no hit test is done here.
         for (int i = 0; i < LABEL_NUM; i++)
         {
            _Labels[i].OnMouseMove(e);
         }
      }
      //双击
      public void OnDoubleClick()
      {
         if (!_Visible)
         {
            return;
         }

         // Handles the first selected label that has a case below, then returns. A selected label
         // without a case is skipped and the scan continues. Each setting dialog is modal, gets
         // _SCPIQueue and the current parameter object, and is disposed after it closes.
         for (int i = 0; i < LABEL_NUM; i++)
         {
            if (_Labels[i].Selected)
            {
               switch (i)
               {
                  //中心频率
                  case 34:
                     // Dialogs for the bottom rows open above the cursor (Top = Y - Height). Stop
                     // frequency and sweep time, in the right-hand column, also open to the
                     // cursor's left. Dialogs for the upper labels open below and to the right.
                     cDlgSetCenterFreq dlgCenter = new cDlgSetCenterFreq(_SCPIQueue, _SpePara);
                     dlgCenter.Left = Cursor.Position.X;
                     dlgCenter.Top = Cursor.Position.Y - dlgCenter.Height;
                     dlgCenter.ShowDialog();
                     dlgCenter.Dispose();
                     return;
                  //扫描宽度
                  case 35:
                     cDlgSetSpan dlgSpan = new cDlgSetSpan(_SCPIQueue, _SpePara);
                     dlgSpan.Top = Cursor.Position.Y - dlgSpan.Height;
                     dlgSpan.Left = Cursor.Position.X;
                     dlgSpan.ShowDialog();
                     dlgSpan.Dispose();
                     return;
                  //起点
                  case 39:
                     cDlgSetStartFreq dlgStart = new cDlgSetStartFreq(_SCPIQueue, _SpePara);
                     dlgStart.Top = Cursor.Position.Y - dlgStart.Height;
                     dlgStart.Left = Cursor.Position.X;
                     dlgStart.ShowDialog();
                     dlgStart.Dispose();
                     return;
                  //终点
                  case 40:
                     cDlgSetStopFreq dlgStop = new cDlgSetStopFreq(_SCPIQueue, _SpePara);
                     dlgStop.Top = Cursor.Position.Y - dlgStop.Height;
                     dlgStop.Left = Cursor.Position.X - dlgStop.Width;
                     dlgStop.ShowDialog();
                     dlgStop.Dispose();
                     return;
                  //分辨率带宽
                  case 36:
                     cDlgSetRBWValue dlgRBW = new cDlgSetRBWValue(_SCPIQueue, _SpePara);
                     dlgRBW.Top = Cursor.Position.Y - dlgRBW.Height;
                     dlgRBW.Left = Cursor.Position.X;
                     dlgRBW.ShowDialog();
                     dlgRBW.Dispose();
                     return;
                  //视频带宽
                  case 37:
                     cDlgSetVBWValue dlgVBW = new cDlgSetVBWValue(_SCPIQueue, _SpePara);
                     dlgVBW.Top = Cursor.Position.Y - dlgVBW.Height;
                     dlgVBW.Left = Cursor.Position.X;
                     dlgVBW.ShowDialog();
                     dlgVBW.Dispose();
                     return;
                  //RBW/VBW
                  case 41:
                     cDlgSetVbwRbw dlgVbwRbw = new cDlgSetVbwRbw(_SCPIQueue, _SpePara);
                     dlgVbwRbw.Top = Cursor.Position.Y - dlgVbwRbw.Height;
                     dlgVbwRbw.Left = Cursor.Position.X;
                     dlgVbwRbw.ShowDialog();
                     dlgVbwRbw.Dispose();
                     return;
                  //扫描时间
                  case 38:
                     cDlgSetSweepTime dlgSweepTime = new cDlgSetSweepTime(_SCPIQueue, _SpePara);
                     dlgSweepTime.Top = Cursor.Position.Y - dlgSweepTime.Height;
                     dlgSweepTime.Left = Cursor.Position.X - dlgSweepTime.Width;
                     dlgSweepTime.ShowDialog();
                     dlgSweepTime.Dispose();
                     return;
                  //参考电平
                  case 2:
                     cDlgSetRefLevel dlgRefLevel = new cDlgSetRefLevel(_SCPIQueue, _SpePara);
                     dlgRefLevel.Top = Cursor.Position.Y;
                     dlgRefLevel.Left = Cursor.Position.X;
                     dlgRefLevel.ShowDialog();
                     dlgRefLevel.Dispose();
                     return;
                  //衰减
                  case 3:
                     cDlgSetAttenuation dlgAtten = new cDlgSetAttenuation(_SCPIQueue, _SpePara);
                     dlgAtten.Top = Cursor.Position.Y;
                     dlgAtten.Left = Cursor.Position.X;
                     dlgAtten.ShowDialog();
                     dlgAtten.Dispose();
                     return;
                  //标度
                  case 4:
                     cDlgSetScaleType dlgScaleType = new cDlgSetScaleType(_SCPIQueue, _SpePara);
                     dlgScaleType.Top = Cursor.Position.Y;
                     dlgScaleType.Left = Cursor.Position.X;
                     dlgScaleType.ShowDialog();
                     dlgScaleType.Dispose();
                     return;
                  //标度范围
                  case 5:
                     // Scale division has no dialog in linear mode, matching label 5 being hidden
                     // there.
                     if (1 == _SpePara.flag_ScaleType)
                     {
                        return;  //线性标度时不可修改
                     }
                     cDlgSetScaleDiv dlgScaleDiv = new cDlgSetScaleDiv(_SCPIQueue, _SpePara);
                     dlgScaleDiv.Top = Cursor.Position.Y;
                     dlgScaleDiv.Left = Cursor.Position.X;
                     dlgScaleDiv.ShowDialog();
                     dlgScaleDiv.Dispose();
                     return;
                  //Y轴单位
                  case 6:
                     cDlgSetYAxisUnit dlgYAxisUnit = new cDlgSetYAxisUnit(_SCPIQueue, _SpePara);
                     dlgYAxisUnit.Top = Cursor.Position.Y;
                     dlgYAxisUnit.Left = Cursor.Position.X;
                     dlgYAxisUnit.ShowDialog();
                     dlgYAxisUnit.Dispose();
                     return;
                  //参考补偿
                  case 8:
                     cDlgSetRefOffset dlgOffset = new cDlgSetRefOffset(_SCPIQueue, _SpePara);
                     dlgOffset.Top = Cursor.Position.Y;
                     dlgOffset.Left = Cursor.Position.X;
                     dlgOffset.ShowDialog();
                     dlgOffset.Dispose();
                     return;
                  //显示模式
                  case 10:
                     cDlgSetAverageType dlgAvgType = new cDlgSetAverageType(_SCPIQueue, _SpePara);
                     dlgAvgType.Top = Cursor.Position.Y;
                     dlgAvgType.Left = Cursor.Position.X;
                     dlgAvgType.ShowDialog();
                     dlgAvgType.Dispose();
                     return;
                  //Trace的平均
                  case 11:
                     // No average dialog opens when the active trace is in mode 3 or 4. The dialog
                     // expects the trace number as 1 to 4, hence the + 1.
                     if ((4 == _TrcPara[_ActiveTrcIndex]._TraceMode) || (3 == _TrcPara[_ActiveTrcIndex]._TraceMode))
                     {
                        return;
                     }
                     cDlgSetAverage dlgAvg = new cDlgSetAverage(_SCPIQueue, _TrcPara, _ActiveTrcIndex + 1);
                     dlgAvg.Top = Cursor.Position.Y;
                     dlgAvg.Left = Cursor.Position.X;
                     dlgAvg.ShowDialog();
                     dlgAvg.Dispose();
                     return;
                  //前置放大
                  case 24:
                     cDlgSetPreamp dlgPreamp = new cDlgSetPreamp(_SCPIQueue, _SpePara);
                     dlgPreamp.Top = Cursor.Position.Y;
                     dlgPreamp.Left = Cursor.Position.X;
                     dlgPreamp.ShowDialog();
                     dlgPreamp.Dispose();
                     return;
                  //噪声功率密度 
                  case 42:
                     // Label 42 is acted on only while PSD is enabled, the same condition under
                     // which AssignRegion places it.
                     if (!_SpePara.flag_PSDEnable)
                     {
                        return;
                     }
                     cDlgSetPSD dlgPsd = new cDlgSetPSD(_SCPIQueue, _SpePara);
                     dlgPsd.Top = Cursor.Position.Y;
                     dlgPsd.Left = Cursor.Position.X;
                     dlgPsd.ShowDialog();
                     dlgPsd.Dispose();
                     return;
                  //扫描方式
                  case 25:
                     cDlgSetSweepType dlgSweepType = new cDlgSetSweepType(_SCPIQueue, _SpePara);
                     dlgSweepType.Top = Cursor.Position.Y;
                     dlgSweepType.Left = Cursor.Position.X;
                     dlgSweepType.ShowDialog();
                     dlgSweepType.Dispose();
                     return;
                  //扫描模式
                  case 26:
                     cDlgSetSweepMode dlgSweepMode = new cDlgSetSweepMode(_SCPIQueue, _SpePara);
                     dlgSweepMode.Top = Cursor.Position.Y;
                     dlgSweepMode.Left = Cursor.Position.X;
                     dlgSweepMode.ShowDialog();
                     dlgSweepMode.Dispose();
                     return;
                  //外部输入
                  case 28:
                     cDlgSetExtInput dlgExtIn = new cDlgSetExtInput(_SCPIQueue, _SpePara);
                     dlgExtIn.Top = Cursor.Position.Y;
                     dlgExtIn.Left = Cursor.Position.X;
                     dlgExtIn.ShowDialog();
                     dlgExtIn.Dispose();
                     return;
                  //曲线模式
                  case 13:
                     // Mode and detector dialogs get the whole trace parameter array plus a
                     // 1-based trace number, 1 to 4 for the label rows 12, 15, 18 and 21.
                     cDlgSetMode dlgMode1 = new cDlgSetMode(_SCPIQueue, _TrcPara, 1, false, "");
                     dlgMode1.Top = Cursor.Position.Y;
                     dlgMode1.Left = Cursor.Position.X;
                     dlgMode1.ShowDialog();
                     dlgMode1.Dispose();
                     return;
                  //曲线检波
                  case 14:
                     cDlgSetDetector dlgDect1 = new cDlgSetDetector(_SCPIQueue, _TrcPara, 1);
                     dlgDect1.Top = Cursor.Position.Y;
                     dlgDect1.Left = Cursor.Position.X;
                     dlgDect1.ShowDialog();
                     dlgDect1.Dispose();
                     return;
                  //曲线模式
                  case 16:
                     cDlgSetMode dlgMode2 = new cDlgSetMode(_SCPIQueue, _TrcPara, 2, false, "");
                     dlgMode2.Top = Cursor.Position.Y;
                     dlgMode2.Left = Cursor.Position.X;
                     dlgMode2.ShowDialog();
                     dlgMode2.Dispose();
                     return;
                  //曲线检波
                  case 17:
                     cDlgSetDetector dlgDect2 = new cDlgSetDetector(_SCPIQueue, _TrcPara, 2);
                     dlgDect2.Top = Cursor.Position.Y;
                     dlgDect2.Left = Cursor.Position.X;
                     dlgDect2.ShowDialog();
                     dlgDect2.Dispose();
                     return;
                  //曲线模式
                  case 19:
                     cDlgSetMode dlgMode3 = new cDlgSetMode(_SCPIQueue, _TrcPara, 3, false, "");
                     dlgMode3.Top = Cursor.Position.Y;
                     dlgMode3.Left = Cursor.Position.X;
                     dlgMode3.ShowDialog();
                     dlgMode3.Dispose();
                     return;
                  //曲线检波
                  case 20:
                     cDlgSetDetector dlgDect3 = new cDlgSetDetector(_SCPIQueue, _TrcPara, 3);
                     dlgDect3.Top = Cursor.Position.Y;
                     dlgDect3.Left = Cursor.Position.X;
                     dlgDect3.ShowDialog();
                     dlgDect3.Dispose();
                     return;
                  //曲线模式
                  case 22:
                     cDlgSetMode dlgMode4 = new cDlgSetMode(_SCPIQueue, _TrcPara, 4, false, "");
                     dlgMode4.Top = Cursor.Position.Y;
                     dlgMode4.Left = Cursor.Position.X;
                     dlgMode4.ShowDialog();
                     dlgMode4.Dispose();
                     return;
                  //曲线检波
                  case 23:
                     cDlgSetDetector dlgDect4 = new cDlgSetDetector(_SCPIQueue, _TrcPara, 4);
                     dlgDect4.Top = Cursor.Position.Y;
                     dlgDect4.Left = Cursor.Position.X;
                     dlgDect4.ShowDialog(); 
                     dlgDect4.Dispose();
                     return;
                  //激活曲线1
                  case 12:
                     // Double-clicking a trace number toggles that trace, and its label's
                     // Specialflag is true while the trace is hidden. Markers on that trace follow
                     // the new visibility. The holder receives the trace and marker state but not
                     // the label flag.
                     _Traces[0].Visible = !_Traces[0].Visible;
                     _Labels[i].Specialflag = !_Traces[0].Visible;
                     _SPMGraphPara._TraceVisible[0] = _Traces[0].Visible;

                     //隶属于激活曲线的标志
                     for (int j = 0; j < MARKER_NUM; j++)
                     {
                        if (_MkrPara[j]._flag_Trace == 0)
                        {
                           _Markers[j].MarkerVisible = _Traces[0].Visible;
                        }
                        _SPMGraphPara._MarkerVisible[j] = _Markers[j].MarkerVisible;
                     }
                     return;
                  //激活曲线2
                  case 15:
                     // Same toggle as for trace 1, applied to index 1 and the markers whose
                     // _flag_Trace is 1.
                     _Traces[1].Visible = !_Traces[1].Visible;
                     _Labels[i].Specialflag = !_Traces[1].Visible;
                     _SPMGraphPara._TraceVisible[1] = _Traces[1].Visible;

                     //隶属于激活曲线的标志
                     for (int j = 0; j < MARKER_NUM; j++)
                     {
                        if (_MkrPara[j]._flag_Trace == 1)
                        {
                           _Markers[j].MarkerVisible = _Traces[1].Visible;
                        }
                        _SPMGraphPara._MarkerVisible[j] = _Markers[j].MarkerVisible;
                     }
                     return;
                  //激活曲线3
                  case 18:
                     // Same toggle, applied to index 2 and its markers.
                     _Traces[2].Visible = !_Traces[2].Visible;
                     _Labels[i].Specialflag = !_Traces[2].Visible;
                     _SPMGraphPara._TraceVisible[2] = _Traces[2].Visible;

                     //隶属于激活曲线的标志
                     for (int j = 0; j < MARKER_NUM; j++)
                     {
                        if (_MkrPara[j]._flag_Trace == 2)
                        {
                           _Markers[j].MarkerVisible = _Traces[2].Visible;
                        }
                        _SPMGraphPara._MarkerVisible[j] = _Markers[j].MarkerVisible;
                     }
                     return;
                  //激活曲线4
                  case 21:
                     // Same toggle, applied to index 3 and its markers.
                     _Traces[3].Visible = !_Traces[3].Visible;
                     _Labels[i].Specialflag = !_Traces[3].Visible;
                     _SPMGraphPara._TraceVisible[3] = _Traces[3].Visible;

                     //隶属于激活曲线的标志
                     for (int j = 0; j < MARKER_NUM; j++)
                     {
                        if (_MkrPara[j]._flag_Trace == 3)
                        {
                           _Markers[j].MarkerVisible = _Traces[3].Visible;
                        }
                        _SPMGraphPara._MarkerVisible[j] = _Markers[j].MarkerVisible;
                     }
                     return;
               }
            }
         }
      }
      //单击
      public void OnClick()
      {

         if (!_Visible)
         {
            return;
         }

         // Only the first selected label is handled. The break after the switch ends the scan even
         // when that label is not a trace number.
         for (int i = 0; i < LABEL_NUM; i++)
         {
            if (_Labels[i].Selected)
            {
               switch (i)
               {

                  //激活曲线1
                  case 12:
                     // Label 11 takes the colour of the chosen trace, the same colour that trace
                     // and its number label got in the constructor, so the average count visibly
                     // belongs to it.
                     _Labels[11].TextColor = Color.FromArgb(255, 255, 0);
                     _ActiveTrcIndex = 0;
                     _SPMGraphPara._ActiveTrace = 0;
                     break;
                  //激活曲线2
                  case 15:
                     _Labels[11].TextColor = Color.FromArgb(0, 199, 50);
                     _ActiveTrcIndex = 1;
                     _SPMGraphPara._ActiveTrace = 1;
                     break;
                  //激活曲线3
                  case 18:
                     _Labels[11].TextColor = Color.FromArgb(0, 255, 255);
                     _ActiveTrcIndex = 2;
                     _SPMGraphPara._ActiveTrace = 2;
                     break;
                  //激活曲线4
                  case 21:
                     _Labels[11].TextColor = Color.FromArgb(255, 0, 255);
                     _ActiveTrcIndex = 3;
                     _SPMGraphPara._ActiveTrace = 3;
                     break;
               }
               //Trace的平均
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
               //将特殊属性设置存储起来，方便进行重绘
               _SPMGraphPara._LableSpecialflag[i] = _Labels[i].Specialflag;
               _SPMGraphPara._LableVisible[i] = _Labels[i].Visible;
               break;
            }
         }
      }



      //构造函数
      public cMonitorGraph(ref CARRAYQUEUE tSCPIQueue, ref cInstrumentPara tSpePara, ref cTracePara[] tTrcPara,ref cMarkerPara[] tMkrPara)
      {

         // Keeps the caller's queue, instrument settings and parameter arrays; the two arrays are
         // the same objects the caller holds. No layout is computed here, so positions stay at
         // zero until GraphRect is set.
         _SCPIQueue = tSCPIQueue;
         _SpePara = tSpePara;
         _TrcPara = tTrcPara;
         _MkrPara = tMkrPara;
         ///////////////////标尺///////////////////
         //初始化所有显示标尺
         //(0,0)左上角打开菜单选单
         _Labels[0] = new cMonitorLable("", 0, false, false, Color.White);
         //(100,0)关闭当前监视菜单
         _Labels[1] = new cMonitorLable("", 1, false, false, Color.White);
         //第一行
         //(0,23)修改参考标准
         _Labels[2] = new cMonitorLable("", 2, true, true, Color.White);
         //(100,23)修改衰减量
         _Labels[3] = new cMonitorLable("", 3, true, true, Color.White);
         //(200,23)修改线性和对数标准
         _Labels[4] = new cMonitorLable("", 4, true, true, Color.White);
         //(300,23)修改对数型刻度
         _Labels[5] = new cMonitorLable("", 5, true, true, Color.White);
         //(400,23)修改单位
         _Labels[6] = new cMonitorLable("", 6, true, true, Color.White);
         //第三行
         //(0,38)栅格0始终颜色以真实值表示
         _Labels[7] = new cMonitorLable("0fst", 7, true, false, Color.White);
         //(150,38)修改参考补偿
         _Labels[8] = new cMonitorLable("", 8, true, true, Color.White);
         //(250,38)刻度多少
         _Labels[9] = new cMonitorLable("dB", 9, true, false, Color.White);
         //(0,53)修改显示方式

         _Labels[10] = new cMonitorLable("", 10, true, true, Color.White);
         //第四行
         //(0,68)平均次数
         _Labels[11] = new cMonitorLable("AvgCnt", 11, true, true, Color.FromArgb(255, 255, 0));
         //(0,83)曲线1标志
         _Labels[12] = new cMonitorLable("1", 12, true, true, Color.FromArgb(255, 255, 0));
         //(15,83)曲线1模式
         _Labels[13] = new cMonitorLable("", 13, true, true, Color.FromArgb(255, 255, 0));
         //(32,83)曲线1检波
         _Labels[14] = new cMonitorLable("", 14, true, true, Color.FromArgb(255, 255, 0));
         //第五行
         //(0,98)曲线2标志
         _Labels[15] = new cMonitorLable("2", 15, true, true, Color.FromArgb(0, 199, 50));
         //(15,98)曲线2模式
         _Labels[16] = new cMonitorLable("", 16, true, true, Color.FromArgb(0, 199, 50));
         //(32,98)曲线2检波
         _Labels[17] = new cMonitorLable("", 17, true, true, Color.FromArgb(0, 199, 50));
         //第六行
         //(0,113)曲线3标志
         _Labels[18] = new cMonitorLable("3", 18, true, true, Color.FromArgb(0, 255, 255));
         //(15,113)曲线3模式
         _Labels[19] = new cMonitorLable("", 19, true, true, Color.FromArgb(0, 255, 255));
         //(32,113)曲线3检波
         _Labels[20] = new cMonitorLable("", 20, true, true, Color.FromArgb(0, 255, 255));
         //第七行
         //(0,128),曲线4标志
         _Labels[21] = new cMonitorLable("4", 21, true, true, Color.FromArgb(255, 0, 255));
         //(15,128)曲线4模式
         _Labels[22] = new cMonitorLable("", 22, true, true, Color.FromArgb(255, 0, 255));
         //(32,128)曲线4检波
         _Labels[23] = new cMonitorLable("", 23, true, true, Color.FromArgb(255, 0, 255));
         //第八行
         //(0,143)前置放大
         _Labels[24] = new cMonitorLable("PA", 24, true, true, Color.White);
         //(32,143)扫描方式
         _Labels[25] = new cMonitorLable("", 25, true, true, Color.White);
         //(67,143)扫描模式
         _Labels[26] = new cMonitorLable("FT", 26, true, true, Color.White);
         //第九行
         //(0,158)OL overload 过载标志
         _Labels[27] = new cMonitorLable("OL", 27, true, false, Color.White);
         //(32,158)外部输入
         _Labels[28] = new cMonitorLable("", 28, true, true, Color.White);
         //第十行
         //(0,173)UCAL 没做过校准
         _Labels[29] = new cMonitorLable("UCal", 29, true, false, Color.White);
         //(0,188)FFT标志
         _Labels[30] = new cMonitorLable("FFT", 30, true, false, Color.White);
         //第十一行
         //(0,203)AM
         _Labels[31] = new cMonitorLable("AM", 31, true, false, Color.White);
         //(24,203)FM
         _Labels[32] = new cMonitorLable("FM", 32, true, false, Color.White);
         //未使用的占位标签
         _Labels[33] = new cMonitorLable("", 33, false, false, Color.White);

         ///////////////////快捷键///////////////////
         //中心频率文本框
         _Labels[34] = new cMonitorLable("", 34, true, true, Color.White);
         //扫描宽度文本框
         _Labels[35] = new cMonitorLable("", 35, true, true, Color.White);
         //RBW文本框
         _Labels[36] = new cMonitorLable("", 36, true, true, Color.White);
         //VBW文本框
         _Labels[37] = new cMonitorLable("", 37, true, true, Color.White);
         //扫描时间
         _Labels[38] = new cMonitorLable("", 38, true, true, Color.White);
         //起点频率
         _Labels[39] = new cMonitorLable("", 39, true, true, Color.White);
         //终点频率
         _Labels[40] = new cMonitorLable("", 40, true, true, Color.White);
         //VbwRwb
         _Labels[41] = new cMonitorLable("", 41, true, true, Color.White);
         //PSD频率
         _Labels[42] = new cMonitorLable("PSD", 42, true, true, Color.White);

         ///////////////////标志点///////////////////
         //初始化所有显示标志点文本框
         _Markers[0] = new cMonitorMarker(0, Color.White, Color.Red);
         // Markers 1 to 5 are built like marker 0 with their own index, and all six share the same
         // two colours.
         _Markers[1] = new cMonitorMarker(1, Color.White, Color.Red);
         _Markers[2] = new cMonitorMarker(2, Color.White, Color.Red);
         _Markers[3] = new cMonitorMarker(3, Color.White, Color.Red);
         _Markers[4] = new cMonitorMarker(4, Color.White, Color.Red);
         _Markers[5] = new cMonitorMarker(5, Color.White, Color.Red);

         ///////////////////曲线///////////////////
         //创建曲线
         _Traces[0] = new cMonitorTrace(Color.FromArgb(255, 255, 0), 0, false);
         // The trace colours match the number labels 12, 15, 18 and 21 and the colours OnClick
         // gives label 11.
         _Traces[1] = new cMonitorTrace(Color.FromArgb(0, 199, 50), 1, false);
         _Traces[2] = new cMonitorTrace(Color.FromArgb(0, 255, 255), 2, false);
         _Traces[3] = new cMonitorTrace(Color.FromArgb(255, 0, 255), 3, false);

      }

      /// <summary>
      /// Applied after 10^(dB/20) in both GetYAxis and GetYaxisCoe. Because it scales reference and
      /// level alike, it cancels in the linear Y value, which equals ypoints × (1 - level amplitude
      /// / reference amplitude).
      /// </summary>
      private const double CST_QUXIAN_XISHU = 223.60679774997897;


      /// <summary>
      /// Values of flag_Scale, 0 to 3, in the same order as the 1, 2, 5 and 10 dB steps built in
      /// GetYaxisCoe.
      /// </summary>
      const int CScale_10dB = 3;
      const int CScale_5dB = 2;
      const int CScale_2dB = 1;
      const int CScale_1dB = 0;

   }
}
