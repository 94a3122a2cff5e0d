/*
 * Draws one printable frequency-sweep screen onto a Graphics surface: a 10 by 10 grid, 43 text
 * labels, four traces and six markers. Callers first hand over the instrument, trace, marker and
 * graph settings and the trace and marker data through the properties, then call Print with the
 * target rectangle. Print turns the settings into label text and flags, lays the labels out around
 * the edges, fits the grid into the space that is left, scales trace and marker data into the
 * grid, and then paints the grid, labels, traces and markers in that order. It returns false as
 * soon as any part fails to paint or any exception is thrown.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
    public class cPrintMonitorGraph
    {
        /// <summary>
        /// Each label has a fixed slot number. AdjustPara, AssignRegion, AdjustTrcPara and
        /// AdjustGraphPara all address labels by these indices, so a slot must mean the same thing
        /// in all of them.
        /// </summary>
        private const int LABEL_NUM = 43;
        private const int TRACE_NUM = 4;
        private const int MARKER_NUM = 6;

        /// <summary>
        /// Built once in the constructor and reused on every Print. After that only text, position,
        /// Visible and Specialflag are changed.
        /// </summary>
        private cPrintMonitorLable[] _Labels = new cPrintMonitorLable[LABEL_NUM];
        private cMonitorTrace[] _Traces = new cMonitorTrace[TRACE_NUM];
        private cMonitorMarker[] _Markers = new cMonitorMarker[MARKER_NUM];


        /// <summary>
        /// Free space left for the grid once the labels are placed, computed in AssignRegion.
        /// </summary>
        private Rectangle _ChartRegion = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// The grid's outer rectangle: the region trimmed to a whole multiple of ten cells and
        /// centred in it. Traces and markers are scaled into this rectangle.
        /// </summary>
        private Rectangle _ChartRect = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// Size of one grid cell. Print also moves its X and Y as a cursor while drawing the 100
        /// cells, so its position has meaning only during drawing.
        /// </summary>
        private Rectangle _ChartCellRect = new Rectangle(0, 0, 0, 0);

        /// <summary>
        /// Each slot is passed by ref to its trace in AdjustTrace, so the trace object can replace
        /// the element in whatever array was assigned here.
        /// </summary>
        private cTraceDatas[] _TracesData = new cTraceDatas[TRACE_NUM];
        private cTracePara[] _TrcPara = new cTracePara[TRACE_NUM];

        /// <summary>
        /// Handled the same way through AdjustMarker, which passes each slot by ref.
        /// </summary>
        private cMarkerData[] _MarkersData = new cMarkerData[MARKER_NUM];
        private cMarkerPara[] _MkrPara = new cMarkerPara[MARKER_NUM];

        /// <summary>
        /// Read by AdjustPara for most label text, and handed to each trace just before it paints.
        /// </summary>
        private cInstrumentPara _SpePara;
        private cMonitorGraphPara _SPMGraphPara;

        /// <summary>
        /// The setter stores the caller's array itself, not a copy, so changes the caller makes
        /// afterwards show up in the next Print. The same holds for every array property here.
        /// </summary>
        public cMarkerData[] MarkersData
        {
            get
            {
                return _MarkersData;
            }
            set
            {
                _MarkersData = value;
            }
        }
        /// <summary>
        /// Write-only. It is read in AdjustTrace and for the average count in AdjustGraphPara.
        /// </summary>
        public cTraceDatas[] TracesData
        {
            set
            {
                _TracesData = value;
            }
        }
        /// <summary>
        /// Each entry's _flag_Trace picks the trace a marker belongs to. It is used as an index
        /// into the trace arrays, so it must lie between 0 and 3.
        /// </summary>
        public cMarkerPara[] MkrPara
        {
            get
            {
                return _MkrPara;
            }
            set
            {
                _MkrPara = value;
            }
        }
        /// <summary>
        /// Write-only. It holds the mode, detector, half-display and average flags per trace,
        /// indexed the same way as _Traces.
        /// </summary>
        public cTracePara[] TrcPara
        {
            set
            {
                _TrcPara = value;
            }
        }
        public cInstrumentPara SpePara
        {
            get
            {
                return _SpePara;
            }
            set
            {
                _SpePara = value;
            }
        }
        /// <summary>
        /// Holds the visibility and Specialflag arrays and the active trace index. It is applied
        /// last in Print, so its values override those set by the earlier steps.
        /// </summary>
        public cMonitorGraphPara GraphPara
        {
            set
            {
                _SPMGraphPara = value;
            }
        }

        /// <summary>
        /// Fills every label slot with its starting text and colour, and creates six markers
        /// numbered 0 to 5 and four traces numbered 0 to 3. The colours of label rows 12-14, 15-17,
        /// 18-20 and 21-23 match the pen colours of traces 0 to 3, so a colour change for a trace
        /// must be made in both places.
        /// </summary>
        public cPrintMonitorGraph()
        {
            _Labels[0] = new cPrintMonitorLable("", false, Color.Black);
            _Labels[1] = new cPrintMonitorLable("", false, Color.Black);
            _Labels[2] = new cPrintMonitorLable("Ref", true, Color.Black);
            _Labels[3] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[4] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[5] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[6] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[7] = new cPrintMonitorLable("0fst", true, Color.Black);
            _Labels[8] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[9] = new cPrintMonitorLable("dB/", true, Color.Black);
            _Labels[10] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[11] = new cPrintMonitorLable("AvgCnt", true, Color.Black);
            _Labels[12] = new cPrintMonitorLable("1", true, Color.DarkGoldenrod);
            _Labels[13] = new cPrintMonitorLable("", true, Color.DarkGoldenrod);
            _Labels[14] = new cPrintMonitorLable("", true, Color.DarkGoldenrod);
            _Labels[15] = new cPrintMonitorLable("2", true, Color.DarkBlue);
            _Labels[16] = new cPrintMonitorLable("", true, Color.DarkBlue);
            _Labels[17] = new cPrintMonitorLable("", true, Color.DarkBlue);
            _Labels[18] = new cPrintMonitorLable("3", true, Color.DarkGreen);
            _Labels[19] = new cPrintMonitorLable("", true, Color.DarkGreen);
            _Labels[20] = new cPrintMonitorLable("", true, Color.DarkGreen);
            _Labels[21] = new cPrintMonitorLable("4", true, Color.Fuchsia);
            _Labels[22] = new cPrintMonitorLable("", true, Color.Fuchsia);
            _Labels[23] = new cPrintMonitorLable("", true, Color.Fuchsia);
            _Labels[24] = new cPrintMonitorLable("PA", true, Color.Black);
            _Labels[25] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[26] = new cPrintMonitorLable("FT", true, Color.Black);
            _Labels[27] = new cPrintMonitorLable("OL", true, Color.Black);
            _Labels[28] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[29] = new cPrintMonitorLable("UCal", true, Color.Black);
            _Labels[30] = new cPrintMonitorLable("FFT", true, Color.Black);
            _Labels[31] = new cPrintMonitorLable("AM", true, Color.Black);
            _Labels[32] = new cPrintMonitorLable("FM", true, Color.Black);
            _Labels[33] = new cPrintMonitorLable("", false, Color.Black);
            _Labels[34] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[35] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[36] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[37] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[38] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[39] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[40] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[41] = new cPrintMonitorLable("", true, Color.Black);
            _Labels[42] = new cPrintMonitorLable("PSD", true, Color.Black);

            for (int i=0; i<MARKER_NUM; i++)
            {
            _Markers[i] = new cMonitorMarker(i, Color.Brown, Color.DarkRed);
            }

            _Traces[0] = new cMonitorTrace(Color.DarkGoldenrod, 0, true);
            _Traces[1] = new cMonitorTrace(Color.DarkBlue, 1, true);
            _Traces[2] = new cMonitorTrace(Color.DarkGreen, 2, true);
            _Traces[3] = new cMonitorTrace(Color.Fuchsia, 3, true);
        }

        /// <summary>
        /// Places every label relative to tRect or to labels already placed, then sizes the grid
        /// from the space that is left. The order of the statements matters because each position
        /// reads the TextRect of earlier labels. For example, label 34 is set from label 36's Top,
        /// so label 36 must be positioned first. Header labels run along the top, the trace legend
        /// and status labels stack down the left edge, and the frequency and bandwidth labels fill
        /// two rows at the bottom.
        /// </summary>
        private void AssignRegion(Rectangle tRect)
        {
            _Labels[0].X = tRect.X + 1;
            _Labels[0].Y = tRect.Y + 1;

            _Labels[1].X = _Labels[0].TextRect.X + 100;
            _Labels[1].Y = _Labels[0].TextRect.Y;

            // The second header row starts 4 pixels below label 0. Labels 3 to 6 follow from left
            // to right, and labels 4 to 6 each start 20 pixels after the right edge of the one
            // before.
            _Labels[2].X = _Labels[0].TextRect.X;
            _Labels[2].Y = _Labels[0].TextRect.Bottom + 4;

            _Labels[3].X = _Labels[2].TextRect.Left + 120;
            _Labels[3].Y = _Labels[0].TextRect.Bottom + 4;

            _Labels[4].X = _Labels[3].TextRect.Right + 20;
            _Labels[4].Y = _Labels[0].TextRect.Bottom + 4;

            _Labels[5].X = _Labels[4].TextRect.Right + 20;
            _Labels[5].Y = _Labels[0].TextRect.Bottom + 4;

            _Labels[6].X = _Labels[5].TextRect.Right + 20;
            _Labels[6].Y = _Labels[0].TextRect.Bottom + 4;

            // The left column stacks downward from below label 5, each label 1 or 2 pixels under
            // the one above.
            _Labels[7].X = _Labels[0].TextRect.X;
            _Labels[7].Y = _Labels[5].TextRect.Bottom + 2;

            _Labels[8].X = _Labels[0].TextRect.X;
            _Labels[8].Y = _Labels[7].TextRect.Bottom + 1;

            _Labels[9].X = _Labels[0].TextRect.X;
            _Labels[9].Y = _Labels[8].TextRect.Bottom + 1;

            _Labels[10].X = _Labels[0].TextRect.X;
            _Labels[10].Y = _Labels[9].TextRect.Bottom + 2;

            _Labels[11].X = _Labels[0].TextRect.X;
            _Labels[11].Y = _Labels[10].TextRect.Bottom + 2;

            // Each trace legend row has three labels: the trace number at the left edge, the mode
            // letter 15 pixels in and the detector letter 32 pixels in.
            _Labels[12].X = _Labels[0].TextRect.X;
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

            // In the bottom two rows, labels 36, 37, 41 and 38 sit on the bottom edge at offsets
            // 0, 130, 255 and 380. Labels 34, 35, 39 and 40 sit directly above them in the same
            // columns.
            _Labels[36].X = _Labels[0].TextRect.X;
            _Labels[36].Y = tRect.Bottom - _Labels[36].TextRect.Height;

            _Labels[37].X = _Labels[0].TextRect.X + 130;
            _Labels[37].Y = _Labels[36].TextRect.Y;

            _Labels[41].X = _Labels[0].TextRect.X + 255;
            _Labels[41].Y = _Labels[36].TextRect.Y;

            _Labels[38].X = _Labels[0].TextRect.X + 380;
            _Labels[38].Y = _Labels[36].TextRect.Y;

            _Labels[34].X = _Labels[0].TextRect.X;
            _Labels[34].Y = _Labels[36].TextRect.Top - _Labels[34].TextRect.Height;

            _Labels[35].X = _Labels[37].TextRect.X;
            _Labels[35].Y = _Labels[34].TextRect.Y;

            _Labels[39].X = _Labels[41].TextRect.X;
            _Labels[39].Y = _Labels[34].TextRect.Y;

            _Labels[40].X = _Labels[34].TextRect.X + 380;
            _Labels[40].Y = _Labels[34].TextRect.Y;

            // The PSD label follows the Y-axis unit label on the second header row, 30 pixels
            // after it.
            _Labels[42].X = _Labels[6].TextRect.Right + 30;
            _Labels[42].Y = _Labels[6].Y;

            // The grid region starts 7 pixels to the right of label 20 and ends 3 pixels short of
            // tRect. Vertically it spans from below the header to above the bottom rows, with 3
            // pixels spare at each end. For example, tRect.Right 800 and label 20 ending at 60
            // give width 800-60-10 = 730 and X 67. Label 34 at Y 550 and label 2 ending at 40 give
            // height 550-40-6 = 504.
            _ChartRegion.Width = tRect.Right - _Labels[20].TextRect.Right - 7 - 3;
            _ChartRegion.Height = _Labels[34].TextRect.Y - _Labels[2].TextRect.Bottom - 3 - 3;
            _ChartRegion.X = _Labels[20].TextRect.Right + 7;
            _ChartRegion.Y = _Labels[3].TextRect.Bottom + 3;


            // Integer division trims the region to whole cells, and the leftover is split evenly
            // on both sides. With the 730 by 504 region above, cells are 73 by 50, the grid is 730
            // by 500, and it is shifted down by (504-500)/2 = 2 pixels. If the region is under 10
            // pixels in one direction, the cell size and grid in that direction become 0.
            _ChartCellRect.Width = _ChartRegion.Width / 10;
            _ChartCellRect.Height = _ChartRegion.Height / 10;
            _ChartRect.Width = _ChartCellRect.Width * 10;
            _ChartRect.Height = _ChartCellRect.Height * 10;
            _ChartRect.X = _ChartRegion.X + (_ChartRegion.Width - _ChartRect.Width) / 2;
            _ChartRect.Y = _ChartRegion.Y + (_ChartRegion.Height - _ChartRect.Height) / 2;
        }
        /// <summary>
        /// Scales each trace's data into the grid, inset by one pixel on each side, so points clear
        /// the 2-pixel frame that Print draws on _ChartRect. A 730 by 500 grid at (67,42) gives 728
        /// by 498 at (68,43). It must run after AssignRegion has set _ChartRect.
        /// </summary>
        private void AdjustTrace()
        {
            Rectangle tRect = new Rectangle();

            tRect.Width = _ChartRect.Width - 2;
            tRect.Height = _ChartRect.Height - 2;
            tRect.X = _ChartRect.X + 1;
            tRect.Y = _ChartRect.Y + 1;

            for (int i = 0; i < TRACE_NUM; i++)
            {
                // The ref argument lets the trace update or replace the element in _TracesData.
                _Traces[i].AdjustPointsList(tRect, ref _TracesData[i]);
            }
        }
        /// <summary>
        /// Uses the same one-pixel inset as AdjustTrace, so markers are placed in the same area as
        /// the traces.
        /// </summary>
        private void AdjustMarker()
        {
            Rectangle tRect = new Rectangle();

            tRect.Width = _ChartRect.Width - 2;
            tRect.Height = _ChartRect.Height - 2;
            tRect.X = _ChartRect.X + 1;
            tRect.Y = _ChartRect.Y + 1;

            for (int i = 0; i < MARKER_NUM; i++)
            {
                _Markers[i].AdjustPoint(tRect, ref _MarkersData[i]);
            }
        }

        /// <summary>
        /// Builds label text from the instrument settings. Several labels follow one rule: a
        /// leading '#' is added when the matching flag equals 1, and the plain name is used
        /// otherwise. A flag value that no branch covers leaves the label's previous text in place,
        /// so text from an earlier Print can remain. The Visible and Specialflag values written
        /// here for slots 0 to 41 are replaced later in AdjustGraphPara.
        /// </summary>
        private void AdjustPara()
        {

            string Psdstr = "";
            // The "/Hz" suffix is added to the reference level text only when flag_PSD is 1.
            if (_SpePara.flag_PSD == 1)
            {
                Psdstr = "/Hz";
            }

            // Log units use two decimals: if ReturnPSDValue yields -20 in dBm, the text reads
            // "Ref:-20.00dBm". W and V are formatted through CDATACOVER.DataLevel instead. Any
            // other unit leaves the reference label unchanged.
            switch (_SpePara.CYUnit)
            {
                case EDATAUNIT.dBm:
                case EDATAUNIT.dBmV:
                case EDATAUNIT.dBuV:
                    _Labels[2].Text = "Ref:" + _SpePara.ReturnPSDValue(_SpePara.RefLevel).ToString("0.00") + _SpePara.CYUnit.ToString() + Psdstr;
                    break;
                case EDATAUNIT.W:
                case EDATAUNIT.V:
                    _Labels[2].Text = "Ref:" + CDATACOVER.DataLevel(_SpePara.ReturnPSDValue(_SpePara.RefLevel)) + _SpePara.CYUnit.ToString() + Psdstr;
                    break;
            }
            if (1 == _SpePara.flag_Atten)
            {
                _Labels[3].Text = "#Atten:" + _SpePara.value_Atten.ToString() + " dB";
            }
            else
            {
                _Labels[3].Text = "Atten:" + _SpePara.value_Atten.ToString() + " dB";
            }

            if (1 == _SpePara.flag_ScaleType)
            {
                _Labels[4].Text = "Lin/";
            }
            else
            {
                _Labels[4].Text = "Log/";
            }

            // flag_Scale values 0 to 3 select 1, 2, 5 or 10 dB per division. The label is hidden
            // when flag_ScaleType is 1, the case in which label 4 shows "Lin/".
            if (_SpePara.flag_Scale == 0)
            {
                _Labels[5].Text = "1 dB/";
            }
            if (1 == _SpePara.flag_Scale)
            {
                _Labels[5].Text = "2 dB/";
            }
            if (2 == _SpePara.flag_Scale)
            {
                _Labels[5].Text = "5 dB/";
            }
            if (3 == _SpePara.flag_Scale)
            {
                _Labels[5].Text = "10 dB/";
            }
            if (1 == _SpePara.flag_ScaleType)
            {
                _Labels[5].Visible = false;
            }
            else
            {
                _Labels[5].Visible = true;
            }

            // Label 8 holds the offset value under the fixed "0fst" caption in slot 7, with one
            // decimal.
            _Labels[6].Text = "Y Axis Unit:" + _SpePara.CYUnit.ToString();
            _Labels[8].Text = _SpePara.RefOffset.ToString("0.0");

            // flag_Average values 0, 1 and 2 give LgAv, PAvg and VAvg.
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
            // Center, Span, RBW, VBW, Start and Stop are all printed in Hz, rounded to whole
            // numbers by the "0" format.
            _Labels[34].Text = "Center:" + _SpePara.CenterFreq.ToString("0") + "Hz";

            _Labels[35].Text = "Span:" + _SpePara.Span.ToString("0") + "Hz";

            if (1 == _SpePara.flag_RBW)
            {
                _Labels[36].Text = "#RBW:" + _SpePara.RBW.ToString("0") + "Hz";
            }
            else
            {
                _Labels[36].Text = "RBW:" + _SpePara.RBW.ToString("0") + "Hz";
            }
            // When flag_FastSwp is 1, the VBW value is replaced by OFF and label 26 (FT) gets
            // Specialflag false. Otherwise the VBW value is shown and Specialflag is true.
            if(1 == _SpePara.flag_FastSwp)
            {
                if (1 == _SpePara.flag_VBW)
                {
                    _Labels[37].Text = "#VBW:OFF";
                }
                else
                {
                    _Labels[37].Text = "VBW:OFF";
                }
                _Labels[26].Specialflag = false;
            }
            else
            {
                if (1 == _SpePara.flag_VBW)
                {
                    _Labels[37].Text = "#VBW:" + _SpePara.VBW.ToString("0") + "Hz";
                }
                else
                {
                    _Labels[37].Text = "VBW:" + _SpePara.VBW.ToString("0") + "Hz";
                }
                _Labels[26].Specialflag = true;
            }
            // SwpTime is in seconds in both manual and auto mode, as on screen.
            if (1 == _SpePara.flag_SwpTime)
            {
                _Labels[38].Text = "#SwpTime:" + CDATACOVER.DataLevel(_SpePara.SwpTime) + "s";
            }
            else
            {
                _Labels[38].Text = "SwpTime:" + CDATACOVER.DataLevel(_SpePara.SwpTime) + "s";
            }

            _Labels[39].Text = "Start:" + _SpePara.StartFreq.ToString("0") + "Hz";
            _Labels[40].Text = "Stop:" + _SpePara.EndFreq.ToString("0") + "Hz";

            // The two branches format differently. The '#' branch uses the value's default text,
            // and the other rounds it with the "0" format.
            if (1 == _SpePara.flag_BW)
            {
                _Labels[41].Text = "#VBW/RBW:" + _SpePara.VBWrbm.ToString();
            }
            else
            {
                _Labels[41].Text = "VBW/RBW:" + _SpePara.VBWrbm.ToString("0");
            }


            // The PA and PSD labels get Specialflag false when their flag is 1 and true otherwise.
            if (1 == _SpePara.flag_PreAmp)
            {
                _Labels[24].Specialflag = false;
            }
            else
            {
                _Labels[24].Specialflag = true;
            }

            if (1 == _SpePara.flag_PSD)
            {
                _Labels[42].Specialflag = false;
            }
            else
            {
                _Labels[42].Specialflag = true;
            }
            // The label shows only while PSD is available; AdjustGraphPara leaves this slot alone.
            if (_SpePara.flag_PSDEnable==false)
            {
                _Labels[42].Visible = false;
            }
            else
            {
                _Labels[42].Visible = true;
            }
            // Label 25 sits next to PA and shows FC when flag_Swp is 1, and FS otherwise.
            if (1 == _SpePara.flag_Swp)
            {
                _Labels[25].Text = "FC";
            }
            else
            {
                _Labels[25].Text = "FS";
            }

            // The UCal, FFT, AM and FM labels are visible only when their own flag is 1.
            if (1 == _SpePara.flag_UnCal)
            {
                _Labels[29].Visible = true;
            }
            else
            {
                _Labels[29].Visible = false;
            }

            if (1 == _SpePara.flag_FFT)
            {
                _Labels[30].Visible = true;
            }
            else
            {
                _Labels[30].Visible = false;
            }

            // Label 28 shows ERef when flag_ExtIn is 1 and ETrg for any other value.
            if (1 == _SpePara.flag_ExtIn)
            {
                _Labels[28].Text = "ERef";
            }
            else
            {
                _Labels[28].Text = "ETrg";
            }

            if (1 == _SpePara.flag_AM)
            {
                _Labels[31].Visible = true;
            }
            else
            {
                _Labels[31].Visible = false;
            }

            if (1 == _SpePara.flag_FM)
            {
                _Labels[32].Visible = true;
            }
            else
            {
                _Labels[32].Visible = false;
            }


        }

        /// <summary>
        /// Maps the per-trace settings onto the trace objects, the marker visibility and the legend
        /// letters. A mode of 4 blanks the trace and hides every marker attached to it. For other
        /// modes, the attached markers follow the trace's Visible, which holds whatever it held
        /// before this call, because AdjustGraphPara updates it only later in Print.
        /// </summary>
        private void AdjustTrcPara()
        {
            int i; int j; int k; int l;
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
                if (4 == _TrcPara[i]._TraceMode)
                {
                    _Traces[i].Bland = true;

                    for (j = 0; j < MARKER_NUM; j++)
                    {
                        if (_MkrPara[j]._flag_Trace == i)
                        {
                            _Markers[j].MarkerVisible = false;
                        }

                    }
                }
                else
                {
                    _Traces[i].Bland = false;
                    if (_Traces[i].Visible)
                    {
                        for (k = 0; k < MARKER_NUM; k++)
                        {
                            if (_MkrPara[k]._flag_Trace == i)
                            {
                                _Markers[k].MarkerVisible = true;
                            }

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
                        }
                    }
                }
            }

            // Every marker takes its half-display setting from trace 0 alone, whichever trace the
            // marker belongs to.
            for (int m = 0; m < MARKER_NUM; m++)
            {
                if (1 == _TrcPara[0]._TraceHalf)
                {
                    _Markers[m].HalfDisplay = true;
                }
                else
                {
                    _Markers[m].HalfDisplay = false;
                }
            }

            // Mode values 0 to 4 give W, M, m, V and S, and detector values 0 to 5 give P, N, A,
            // P, S and p. Values outside these ranges keep the previous letter. Rows 13/14, 16/17,
            // 19/20 and 22/23 belong to traces 0 to 3.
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
            {
                _Traces[1].Bland = true;
            }
            else
            {
                _Traces[1].Bland = false;
            }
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
            {
                _Traces[2].Bland = true;
            }
            else
            {
                _Traces[2].Bland = false;
            }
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
            {
                _Traces[3].Bland = true;
            }
            else
            {
                _Traces[3].Bland = false;
            }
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

        }

        /// <summary>
        /// Copies the marker and delta on-flags, then sets each marker's visibility from the trace
        /// it belongs to. A marker is hidden when that trace's mode is 4; otherwise it is shown
        /// only if the trace is Visible. MarkerVisible is overwritten again from GraphPara in
        /// AdjustGraphPara, but DeltaVisible is not.
        /// </summary>
        private void AdjustMkrPara()
        {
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

                if (1 == _MkrPara[i]._flag_DeltaOn)
                {
                    _Markers[i].DeltaOn = true;
                }
                else
                {
                    _Markers[i].DeltaOn = false;
                }

                // _flag_Trace indexes both _TrcPara and _Traces. A value outside 0 to 3 throws,
                // which Print catches and reports as false.
                if (4 == _TrcPara[_MkrPara[i]._flag_Trace]._TraceMode)
                {
                    _Markers[i].MarkerVisible = false;
                    _Markers[i].DeltaVisible = false;
                }
                else if (_Traces[_MkrPara[i]._flag_Trace].Visible)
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
        }

        /// <summary>
        /// Applies the graph settings last, so they override the visibility and Specialflag values
        /// from the earlier steps. Trace and marker visibility come straight from the arrays, which
        /// therefore need at least 4 and 6 entries. Slots 0 to 41 take their flags from the two
        /// label arrays, which need at least 42 entries.
        /// </summary>
        private void AdjustGraphPara()
        {
            for (int i = 0; i < TRACE_NUM; i++)
            {
                _Traces[i].Visible = _SPMGraphPara._TraceVisible[i];
            }

            for (int i = 0; i < MARKER_NUM; i++)
            {
                _Markers[i].MarkerVisible = _SPMGraphPara._MarkerVisible[i];
            }
            for (int i = 0; i < LABEL_NUM-1; i++)
            {
                _Labels[i].Specialflag = _SPMGraphPara._LableSpecialflag[i];
                _Labels[i].Visible = _SPMGraphPara._LableVisible[i];
            }



            // _ActiveTrace indexes both _TrcPara and _TracesData. When that trace averages, label
            // 11 shows its current count; otherwise it shows the plain AvgCnt caption.
            if (1 == _TrcPara[_SPMGraphPara._ActiveTrace]._TraceAvgflag)
            {
                _Labels[11].Text = _TracesData[_SPMGraphPara._ActiveTrace]._AVGConut.ToString();
            }
            else
            {
                _Labels[11].Text = "AvgCnt";
            }

            // Runs after the label loop, so a hidden trace always gets Specialflag true on its
            // legend number, whatever the label array said.
            if (!_Traces[0].Visible)
            {
                _Labels[12].Specialflag = true;
            }
            if (!_Traces[1].Visible)
            {
                _Labels[15].Specialflag = true;
            }
            if (!_Traces[2].Visible)
            {
                _Labels[18].Specialflag = true;
            }
            if (!_Traces[3].Visible)
            {
                _Labels[21].Specialflag = true;
            }

        }
        /// <summary>
        /// Runs every adjustment step and then paints, and the order of the steps matters.
        /// AdjustPara sets label text before AssignRegion reads the labels' TextRect. AssignRegion
        /// sets _ChartRect before traces and markers are scaled into it. AdjustGraphPara comes last
        /// so that its visibility values win. Drawing stops at the first label, trace or marker
        /// whose print returns false, and any exception is caught and returned as false, which can
        /// leave a partly drawn canvas.
        /// </summary>
        public bool Print(Graphics tCanvas, Rectangle tRect)
        {
            try
            {
                AdjustPara();
                AssignRegion(tRect);

                AdjustTrcPara();
                AdjustMkrPara();

                AdjustTrace();
                AdjustMarker();
                AdjustGraphPara();

                Pen tPen;
                // The frame uses a 2-pixel pen; the cell lines below use a 1-pixel pen.
                tPen = new Pen(Color.LightGray, 2);
                tCanvas.DrawRectangle(tPen, _ChartRect);
                tPen.Dispose();

                tPen = new Pen(Color.LightGray);
                // The cell starts one width to the left of the grid, so the first X = Right step
                // lands on _ChartRect.X, and each further step moves one cell right. The inner
                // loop does the same for rows. With 73 by 50 cells and the grid at (67,42), cells
                // are drawn at X 67, 140, up to 724, and at Y 42, 92, up to 492.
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

                // Labels paint before traces and markers, so traces and markers are drawn on top
                // of any label they overlap.
                for (int i = 0; i < LABEL_NUM; i++)
                {
                    if (!_Labels[i].Print(tCanvas))
                    {
                        return false;
                    }
                }

                for (int i = 0; i < TRACE_NUM; i++)
                {
                    // Each trace gets the current instrument settings right before it paints.
                    _Traces[i].SpePara = _SpePara;
                    if (!_Traces[i].OnPaint(tCanvas))
                    {
                        return false;
                    }
                }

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
                return false;
            }
            // Reached only when every label, trace and marker painted without failing.
            return true;
        }
    }
}
