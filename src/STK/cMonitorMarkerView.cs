/*
 * Renders a two-row, three-column panel of six marker readouts onto a Graphics canvas, each
 * readout made of a title label and two value labels. Setting MarkerRect recomputes label
 * positions through AssignRegion. Setting SpePara, MarkersData or MkrPara rebuilds every label's
 * text through AdjustMarker from whichever instrument, marker-data and marker-setting objects are
 * current at that moment. The constructor only stores the three references and creates the
 * eighteen labels; it runs neither AssignRegion nor AdjustMarker, so positions and readout texts
 * stay at their initial state until a setter is called. OnPaint then draws the labels, followed by
 * a dashed grid whose lines use the same thirds-and-halves arithmetic as AssignRegion.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Holds six marker readouts as eighteen labels in a fixed order: marker n (1 to 6) owns labels
    /// 3(n-1), 3(n-1)+1 and 3(n-1)+2 for its title, X value and Y value, and reads _MkrPara[n-1]
    /// and _MarkersData[n-1]. All four properties are write-only, so callers cannot read the stored
    /// state back through this class.
    /// </summary>
    public class cMonitorMarkerView
    {
        // Properties
        public Rectangle MarkerRect
        {
            // The setter stores the rectangle and then calls AssignRegion, which keeps label
            // coordinates in step with the frame OnPaint draws from the same field. This setter is
            // the only place AssignRegion is called.
            set
            {
                _MarkerRect = value;
                // Only positions change here; label texts are left as they are, so moving or
                // resizing the panel does not recompute any readout.
                AssignRegion();
            }
        }

        /// <summary>
        /// Each of the three state setters replaces one input and immediately reruns AdjustMarker
        /// over all six markers, using the other two inputs as they currently stand.
        /// </summary>
        public cInstrumentPara SpePara
        {
            set{
                // The reference is replaced before AdjustMarker runs, so all six marker blocks in
                // that call see the new object together; label texts are plain strings, so later
                // changes inside the object show only after the next setter call.
                _SpePara = value;
                AdjustMarker();
            }
        }
        
        /// <summary>
        /// The array is kept by reference, because arrays are reference types, so the caller and
        /// this view share the same element storage.
        /// </summary>
        public cMarkerData[] MarkersData
        {
            set
            {
                _MarkersData = value;
                // AdjustMarker indexes elements 0 to 5 directly, so an array shorter than
                // MARKER_NUM makes this setter throw IndexOutOfRangeException.
                AdjustMarker();
            }
        }

        /// <summary>
        /// The same length rule applies here: AdjustMarker reads _flag_MarkerOn, _flag_DeltaOn and
        /// _flag_Mode from _MkrPara[0] through _MkrPara[5].
        /// </summary>
        public cMarkerPara[] MkrPara
        {
            set
            {
                _MkrPara = value;
                AdjustMarker();
            }
        }

        // Members
        const int LABEL_NUM = 18;
        /// <summary>
        /// Six markers, each using three consecutive labels, gives the eighteen of LABEL_NUM.
        /// OnPaint loops up to LABEL_NUM, so raising it without creating the extra labels would
        /// leave empty slots for it to dereference.
        /// </summary>
        const int MARKER_NUM = 6;

        /// <summary>
        /// Supplies flag_PSD, Span, CYUnit and the ReturnPSDValue and ReturnLinUnitPSDValue
        /// conversions used by the Y readouts.
        /// </summary>
        cInstrumentPara _SpePara;
        /// <summary>
        /// The constructor fills all eighteen slots; AssignRegion, AdjustMarker and OnPaint all
        /// assume that no slot is null.
        /// </summary>
        cMonitorLable[] _Labels = new cMonitorLable[LABEL_NUM];
        /// <summary>
        /// The constructor replaces this array and the next one with its arguments, so after
        /// construction their length depends on the caller.
        /// </summary>
        cMarkerData[] _MarkersData = new cMarkerData[MARKER_NUM];
        cMarkerPara[] _MkrPara = new cMarkerPara[MARKER_NUM];

        /// <summary>
        /// Starts empty, so until MarkerRect is set, OnPaint draws its dashed grid at the origin
        /// with zero size.
        /// </summary>
        Rectangle _MarkerRect = new Rectangle(0, 0, 0, 0);
            
        // Constructor
        public cMonitorMarkerView(ref cInstrumentPara tSpePara, ref cMarkerData[] tMarkersData, ref cMarkerPara[] tMkrPara)
        {
            // The three inputs are stored without running AdjustMarker, so the labels keep their
            // constructor texts ("Marker1" and so on, or empty) until one of the setters is
            // called. The parameters are never reassigned, so ref only requires the caller to pass
            // assignable variables.
            _SpePara = tSpePara;
            // Arrays are stored by reference, so element changes the caller makes through its own
            // variable are seen the next time AdjustMarker runs.
            _MarkersData = tMarkersData;
            _MkrPara = tMkrPara;

            // Each marker gets an orange title label followed by two white value labels; the
            // second constructor argument equals the array slot the label is stored in.
            _Labels[0] = new cMonitorLable("Marker1", 0, true, false, Color.Orange);
            _Labels[1] = new cMonitorLable("", 1, true, false, Color.White);
            _Labels[2] = new cMonitorLable("", 2, true, false, Color.White);

            _Labels[3] = new cMonitorLable("Marker2", 3, true, false, Color.Orange);
            _Labels[4] = new cMonitorLable("", 4, true, false, Color.White);
            _Labels[5] = new cMonitorLable("", 5, true, false, Color.White);

            _Labels[6] = new cMonitorLable("Marker3", 6, true, false, Color.Orange);
            _Labels[7] = new cMonitorLable("", 7, true, false, Color.White);
            _Labels[8] = new cMonitorLable("", 8, true, false, Color.White);

            _Labels[9] = new cMonitorLable("Marker4", 9, true, false, Color.Orange);
            _Labels[10] = new cMonitorLable("", 10, true, false, Color.White);
            _Labels[11] = new cMonitorLable("", 11, true, false, Color.White);

            _Labels[12] = new cMonitorLable("Marker5", 12, true, false, Color.Orange);
            _Labels[13] = new cMonitorLable("", 13, true, false, Color.White);
            _Labels[14] = new cMonitorLable("", 14, true, true, Color.White);

            _Labels[15] = new cMonitorLable("Marker6", 15, true, false, Color.Orange);
            _Labels[16] = new cMonitorLable("", 16, true, false, Color.White);
            _Labels[17] = new cMonitorLable("", 17, true, false, Color.White);
        }

        // Methods
        private void AssignRegion()
        {
            // Lays the labels out on a grid of three equal-width columns and two rows. Within a
            // cell, the title, X and Y labels sit 5, 90 and 210 pixels right of the cell's left
            // edge and 2 pixels below the cell's top. These offsets are fixed pixel amounts and
            // are not scaled with the width.
            _Labels[0].X = _MarkerRect.Left + 5;
            _Labels[0].Y = _MarkerRect.Top + 2;

            // The 90- and 210-pixel offsets leave 85 pixels for the title text and 120 pixels for
            // the X text before the next label starts.
            _Labels[1].X = _MarkerRect.Left + 90;
            _Labels[1].Y = _MarkerRect.Top + 2;

            _Labels[2].X = _MarkerRect.Left + 210;
            _Labels[2].Y = _MarkerRect.Top + 2;


            _Labels[3].X = _MarkerRect.Left + 5;
            // The bottom row starts at Height / 2 using integer division; with Top 20 and Height
            // 41, these labels land at Y = 20 + 20 + 2 = 42.
            _Labels[3].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 2;

            _Labels[4].X = _MarkerRect.Left + 90;
            _Labels[4].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 2;

            _Labels[5].X = _MarkerRect.Left + 210;
            _Labels[5].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 2;

            // For the middle column with Left 10 and Width 600, the column edge is 10 + 200, which
            // puts labels 6, 7 and 8 at X = 215, 300 and 420.
            _Labels[6].X = _MarkerRect.Left + _MarkerRect.Width / 3 + 5;
            _Labels[6].Y = _MarkerRect.Top + 2;

            _Labels[7].X = _MarkerRect.Left + _MarkerRect.Width / 3 + 90;
            _Labels[7].Y = _MarkerRect.Top + 2;

            _Labels[8].X = _MarkerRect.Left + _MarkerRect.Width / 3 + 210;
            _Labels[8].Y = _MarkerRect.Top + 2;


            _Labels[9].X = _MarkerRect.Left + _MarkerRect.Width / 3 + 5;
            _Labels[9].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 2;

            _Labels[10].X = _MarkerRect.Left + _MarkerRect.Width / 3 + 90;
            _Labels[10].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 2;

            _Labels[11].X = _MarkerRect.Left + _MarkerRect.Width / 3 + 210;
            _Labels[11].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 2;

            // Width * 2 / 3 multiplies before dividing, so for Width 101 the right column starts
            // 67 pixels in rather than 2 * (101 / 3) = 66. OnPaint uses the same expression, so
            // the grid line and the labels stay aligned.
            _Labels[12].X = _MarkerRect.Left + _MarkerRect.Width * 2 / 3 + 5;
            _Labels[12].Y = _MarkerRect.Top + 2;

            _Labels[13].X = _MarkerRect.Left + _MarkerRect.Width * 2 / 3 + 90;
            _Labels[13].Y = _MarkerRect.Top + 2;

            _Labels[14].X = _MarkerRect.Left + _MarkerRect.Width * 2 / 3 + 210;
            _Labels[14].Y = _MarkerRect.Top + 2;


            // Marker 6 occupies the bottom-right cell; with Left 10, Width 600, Top 20 and Height
            // 40, its title sits at (415, 42).
            _Labels[15].X = _MarkerRect.Left + _MarkerRect.Width * 2 / 3 + 5;
            _Labels[15].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 2;

            _Labels[16].X = _MarkerRect.Left + _MarkerRect.Width * 2 / 3 + 90;
            _Labels[16].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 2;

            _Labels[17].X = _MarkerRect.Left + _MarkerRect.Width * 2 / 3 + 210;
            _Labels[17].Y = _MarkerRect.Top + _MarkerRect.Height / 2 + 2;
        }

        /// <summary>
        /// Rebuilds the text of all eighteen labels from the current _SpePara, _MkrPara and
        /// _MarkersData, one marker block after another. For each marker, the off state takes
        /// precedence over everything, and delta takes precedence over the mode. A value that
        /// matches none of the handled cases (a mode other than 0, 1 or 2, or a CYUnit outside dBm,
        /// dBmV, dBuV, V and W) leaves the affected labels with the text from the previous run.
        /// </summary>
        private void AdjustMarker()
        {
            // strPSD is appended only to the mode 0 and mode 1 absolute Y readouts; delta readouts
            // and mode 2 never use it.
            string strPSD = "";
            // Only the value 1 turns the suffix on; any other flag_PSD value leaves it empty.
            if (_SpePara.flag_PSD == 1)
            {
                strPSD = "/Hz";
            }

            // The on and delta flags are compared with 1, so any other integer counts as off or as
            // not in delta respectively.
            if (1 == _MkrPara[0]._flag_MarkerOn)
            {
                // Delta is checked before _flag_Mode, so a marker in delta shows _DeltaXValue and
                // _DeltaYValue whatever its mode.
                if (1 == _MkrPara[0]._flag_DeltaOn)
                {
                    _Labels[0].Text = "Marker1(D):";
                    // A Span of exactly 0 switches the X readout to seconds via DataLevel; any
                    // other span, including a negative one, shows Hz via DataLevelEx.
                    if (0 == _SpePara.Span)
                    {
                        // The seconds-or-Hz choice is remade on every run, so a change of Span
                        // shows only when a setter reruns AdjustMarker.
                        _Labels[1].Text = CDATACOVER.DataLevel(_MarkersData[0]._DeltaXValue) + " s";
                    }
                    else
                    {
                        _Labels[1].Text = CDATACOVER.DataLevelEx(_MarkersData[0]._DeltaXValue) + " Hz";
                    }
                    // dB-based units show the difference in dB with two decimals, so a delta of
                    // 3.456 reads "3.46 dB". V and W use scientific notation with a percent sign,
                    // so 0.01234 becomes "1.234e-02%". Any other CYUnit leaves label 2 unchanged.
                    switch (_SpePara.CYUnit)
                    {
                        case EDATAUNIT.dBm:
                        case EDATAUNIT.dBmV:
                        case EDATAUNIT.dBuV:
                            // ToString with a format pattern uses the current culture, so the
                            // decimal separator follows the thread's culture settings.
                            _Labels[2].Text = _MarkersData[0]._DeltaYValue.ToString("0.00") + " dB";
                            break;
                        case EDATAUNIT.V:
                        case EDATAUNIT.W:
                            // The "%" is appended directly after the exponent, with no space.
                            _Labels[2].Text = _MarkersData[0]._DeltaYValue.ToString("0.000e+00") + "%";
                            break;
                    }
                }
                else
                {
                    // Modes 0, 1 and 2 produce the titles "Marker1:", "Marker1(C):" and
                    // "Marker1(N):"; any other mode value changes none of the three labels.
                    switch (_MkrPara[0]._flag_Mode)
                    {
                        case 0:
                            {
                                _Labels[0].Text = "Marker1:";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[1].Text = CDATACOVER.DataLevel(_MarkersData[0]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[1].Text = CDATACOVER.DataLevelEx(_MarkersData[0]._MakerXValue) + " Hz";
                                }
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        // The value goes through _SpePara.ReturnPSDValue before
                                        // formatting, and the unit text is the enum member's name
                                        // appended with no space. With CYUnit dBm, a returned
                                        // -23.456 and strPSD "/Hz", the label reads
                                        // "-23.46dBm/Hz".
                                        _Labels[2].Text = _SpePara.ReturnPSDValue(_MarkersData[0]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        // For W and V, the raw value is first converted with
                                        // ReturnLinUnitPSDValue for that unit and then formatted
                                        // by DataLevel rather than by a fixed pattern, so
                                        // DataLevel decides the digits shown.
                                        _Labels[2].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[0]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[2].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[0]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 1:
                            {
                                _Labels[0].Text = "Marker1(C):";
                                // Mode 1 always shows the X value in Hz through DataLevelEx,
                                // without the Span check used by delta and by modes 0 and 2.
                                _Labels[1].Text = CDATACOVER.DataLevelEx(_MarkersData[0]._MakerXValue) + " Hz";
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        // Mode 1 formats Y exactly as mode 0 does; only its title
                                        // and the unconditional Hz X readout differ.
                                        _Labels[2].Text = _SpePara.ReturnPSDValue(_MarkersData[0]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[2].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[0]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[2].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[0]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 2:
                            {
                                _Labels[0].Text = "Marker1(N):";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[1].Text = CDATACOVER.DataLevel(_MarkersData[0]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[1].Text = CDATACOVER.DataLevelEx(_MarkersData[0]._MakerXValue) + " Hz";
                                }
                                // Mode 2 ignores CYUnit, flag_PSD and the _SpePara conversions:
                                // the raw _MakerYValue is printed with two decimals and a fixed "
                                // dBm/Hz" suffix, so -150.2 gives "-150.20 dBm/Hz".
                                _Labels[2].Text = _MarkersData[0]._MakerYValue.ToString("0.00") + " dBm/Hz";
                            }
                            break;
                    }
                }
            }
            else
            {
                // An off marker keeps its title with ":OFF" and blanks both value labels, so
                // numbers left from an earlier on state are cleared.
                _Labels[0].Text = "Marker1:OFF";
                _Labels[1].Text = "";
                _Labels[2].Text = "";
            }



            // Marker 2 repeats the marker 1 logic on _MkrPara[1] and _MarkersData[1], writing
            // labels 3, 4 and 5. The six blocks differ only in these indexes and in the title
            // text.
            if (1 == _MkrPara[1]._flag_MarkerOn)
            {
                if (1 == _MkrPara[1]._flag_DeltaOn)
                {
                    _Labels[3].Text = "Marker2(D):";
                    if (0 == _SpePara.Span)
                    {
                        _Labels[4].Text = CDATACOVER.DataLevel(_MarkersData[1]._DeltaXValue) + " s";
                    }
                    else
                    {
                        _Labels[4].Text = CDATACOVER.DataLevelEx(_MarkersData[1]._DeltaXValue) + " Hz";
                    }
                    switch (_SpePara.CYUnit)
                    {
                        case EDATAUNIT.dBm:
                        case EDATAUNIT.dBmV:
                        case EDATAUNIT.dBuV:
                            _Labels[5].Text = _MarkersData[1]._DeltaYValue.ToString("0.00") + " dB";
                            break;
                        case EDATAUNIT.V:
                        case EDATAUNIT.W:
                            _Labels[5].Text = _MarkersData[1]._DeltaYValue.ToString("0.000e+00") + "%";
                            break;
                    }
                }
                else
                {
                    switch (_MkrPara[1]._flag_Mode)
                    {
                        case 0:
                            {
                                _Labels[3].Text = "Marker2:";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[4].Text = CDATACOVER.DataLevel(_MarkersData[1]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[4].Text = CDATACOVER.DataLevelEx(_MarkersData[1]._MakerXValue) + " Hz";
                                }
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[5].Text = _SpePara.ReturnPSDValue(_MarkersData[1]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[5].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[1]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[5].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[1]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 1:
                            {
                                _Labels[3].Text = "Marker2(C):";
                                _Labels[4].Text = CDATACOVER.DataLevelEx(_MarkersData[1]._MakerXValue) + " Hz";
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[5].Text = _SpePara.ReturnPSDValue(_MarkersData[1]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[5].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[1]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[5].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[1]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 2:
                            {
                                _Labels[3].Text = "Marker2(N):";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[4].Text = CDATACOVER.DataLevel(_MarkersData[1]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[4].Text = CDATACOVER.DataLevelEx(_MarkersData[1]._MakerXValue) + " Hz";
                                }
                                _Labels[5].Text = _MarkersData[1]._MakerYValue.ToString("0.00") + " dBm/Hz";
                            }
                            break;
                    }
                }
            }
            else
            {
                _Labels[3].Text = "Marker2:OFF";
                _Labels[4].Text = "";
                _Labels[5].Text = "";
            }



            // Marker 3 block: index 2 and labels 6 to 8, which AssignRegion places in the top row
            // of the middle column.
            if (1 == _MkrPara[2]._flag_MarkerOn)
            {
                if (1 == _MkrPara[2]._flag_DeltaOn)
                {
                    _Labels[6].Text = "Marker3(D):";
                    if (0 == _SpePara.Span)
                    {
                        _Labels[7].Text = CDATACOVER.DataLevel(_MarkersData[2]._DeltaXValue) + " s";
                    }
                    else
                    {
                        _Labels[7].Text = CDATACOVER.DataLevelEx(_MarkersData[2]._DeltaXValue) + " Hz";
                    }
                    switch (_SpePara.CYUnit)
                    {
                        case EDATAUNIT.dBm:
                        case EDATAUNIT.dBmV:
                        case EDATAUNIT.dBuV:
                            _Labels[8].Text = _MarkersData[2]._DeltaYValue.ToString("0.00") + " dB";
                            break;
                        case EDATAUNIT.V:
                        case EDATAUNIT.W:
                            _Labels[8].Text = _MarkersData[2]._DeltaYValue.ToString("0.000e+00") + "%";
                            break;
                    }
                }
                else
                {
                    switch (_MkrPara[2]._flag_Mode)
                    {
                        case 0:
                            {
                                _Labels[6].Text = "Marker3:";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[7].Text = CDATACOVER.DataLevel(_MarkersData[2]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[7].Text = CDATACOVER.DataLevelEx(_MarkersData[2]._MakerXValue) + " Hz";
                                }
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[8].Text = _SpePara.ReturnPSDValue(_MarkersData[2]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[8].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[2]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[8].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[2]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 1:
                            {
                                _Labels[6].Text = "Marker3(C):";
                                _Labels[7].Text = CDATACOVER.DataLevelEx(_MarkersData[2]._MakerXValue) + " Hz";
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[8].Text = _SpePara.ReturnPSDValue(_MarkersData[2]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[8].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[2]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[8].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[2]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 2:
                            {
                                _Labels[6].Text = "Marker3(N):";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[7].Text = CDATACOVER.DataLevel(_MarkersData[2]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[7].Text = CDATACOVER.DataLevelEx(_MarkersData[2]._MakerXValue) + " Hz";
                                }
                                _Labels[8].Text = _MarkersData[2]._MakerYValue.ToString("0.00") + " dBm/Hz";
                            }
                            break;
                    }
                }
            }
            else
            {
                _Labels[6].Text = "Marker3:OFF";
                _Labels[7].Text = "";
                _Labels[8].Text = "";
            }


            // Marker 4 block: index 3 and labels 9 to 11, in the bottom row of the middle column.
            if (1 == _MkrPara[3]._flag_MarkerOn)
            {
                if (1 == _MkrPara[3]._flag_DeltaOn)
                {
                    _Labels[9].Text = "Marker4(D):";
                    if (0 == _SpePara.Span)
                    {
                        _Labels[10].Text = CDATACOVER.DataLevel(_MarkersData[3]._DeltaXValue) + " s";
                    }
                    else
                    {
                        _Labels[10].Text = CDATACOVER.DataLevelEx(_MarkersData[3]._DeltaXValue) + " Hz";
                    }
                    switch (_SpePara.CYUnit)
                    {
                        case EDATAUNIT.dBm:
                        case EDATAUNIT.dBmV:
                        case EDATAUNIT.dBuV:
                            _Labels[11].Text = _MarkersData[3]._DeltaYValue.ToString("0.00") + " dB";
                            break;
                        case EDATAUNIT.V:
                        case EDATAUNIT.W:
                            _Labels[11].Text = _MarkersData[3]._DeltaYValue.ToString("0.000e+00") + "%";
                            break;
                    }
                }
                else
                {
                    switch (_MkrPara[3]._flag_Mode)
                    {
                        case 0:
                            {
                                _Labels[9].Text = "Marker4:";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[10].Text = CDATACOVER.DataLevel(_MarkersData[3]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[10].Text = CDATACOVER.DataLevelEx(_MarkersData[3]._MakerXValue) + " Hz";
                                }
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[11].Text = _SpePara.ReturnPSDValue(_MarkersData[3]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[11].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[3]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[11].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[3]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 1:
                            {
                                _Labels[9].Text = "Marker4(C):";
                                _Labels[10].Text = CDATACOVER.DataLevelEx(_MarkersData[3]._MakerXValue) + " Hz";
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[11].Text = _SpePara.ReturnPSDValue(_MarkersData[3]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[11].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[3]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[11].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[3]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 2:
                            {
                                _Labels[9].Text = "Marker4(N):";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[10].Text = CDATACOVER.DataLevel(_MarkersData[3]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[10].Text = CDATACOVER.DataLevelEx(_MarkersData[3]._MakerXValue) + " Hz";
                                }
                                _Labels[11].Text = _MarkersData[3]._MakerYValue.ToString("0.00") + " dBm/Hz";
                            }
                            break;
                    }
                }
            }
            else
            {
                _Labels[9].Text = "Marker4:OFF";
                _Labels[10].Text = "";
                _Labels[11].Text = "";
            }


            // Marker 5 block: index 4 and labels 12 to 14, in the top row of the right column.
            if (1 == _MkrPara[4]._flag_MarkerOn)
            {
                if (1 == _MkrPara[4]._flag_DeltaOn)
                {
                    _Labels[12].Text = "Marker5(D):";
                    if (0 == _SpePara.Span)
                    {
                        _Labels[13].Text = CDATACOVER.DataLevel(_MarkersData[4]._DeltaXValue) + " s";
                    }
                    else
                    {
                        _Labels[13].Text = CDATACOVER.DataLevelEx(_MarkersData[4]._DeltaXValue) + " Hz";
                    }
                    switch (_SpePara.CYUnit)
                    {
                        case EDATAUNIT.dBm:
                        case EDATAUNIT.dBmV:
                        case EDATAUNIT.dBuV:
                            _Labels[14].Text = _MarkersData[4]._DeltaYValue.ToString("0.00") + " dB";
                            break;
                        case EDATAUNIT.V:
                        case EDATAUNIT.W:
                            _Labels[14].Text = _MarkersData[4]._DeltaYValue.ToString("0.000e+00") + "%";
                            break;
                    }
                }
                else
                {
                    switch (_MkrPara[4]._flag_Mode)
                    {
                        case 0:
                            {
                                _Labels[12].Text = "Marker5:";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[13].Text = CDATACOVER.DataLevel(_MarkersData[4]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[13].Text = CDATACOVER.DataLevelEx(_MarkersData[4]._MakerXValue) + " Hz";
                                }
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[14].Text = _SpePara.ReturnPSDValue(_MarkersData[4]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[14].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[4]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[14].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[4]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 1:
                            {
                                _Labels[12].Text = "Marker5(C):";
                                _Labels[13].Text = CDATACOVER.DataLevelEx(_MarkersData[4]._MakerXValue) + " Hz";
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[14].Text = _SpePara.ReturnPSDValue(_MarkersData[4]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[14].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[4]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[14].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[4]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 2:
                            {
                                _Labels[12].Text = "Marker5(N):";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[13].Text = CDATACOVER.DataLevel(_MarkersData[4]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[13].Text = CDATACOVER.DataLevelEx(_MarkersData[4]._MakerXValue) + " Hz";
                                }
                                _Labels[14].Text = _MarkersData[4]._MakerYValue.ToString("0.00") + " dBm/Hz";
                            }
                            break;
                    }
                }
            }
            else
            {
                _Labels[12].Text = "Marker5:OFF";
                _Labels[13].Text = "";
                _Labels[14].Text = "";
            }


            // Marker 6 block: index 5 and labels 15 to 17, in the bottom row of the right column.
            // Because the blocks run in order, an exception thrown in an earlier block leaves this
            // marker's labels with their previous texts.
            if (1 == _MkrPara[5]._flag_MarkerOn)
            {
                if (1 == _MkrPara[5]._flag_DeltaOn)
                {
                    _Labels[15].Text = "Marker6(D):";
                    if (0 == _SpePara.Span)
                    {
                        _Labels[16].Text = CDATACOVER.DataLevel(_MarkersData[5]._DeltaXValue) + " s";
                    }
                    else
                    {
                        _Labels[16].Text = CDATACOVER.DataLevelEx(_MarkersData[5]._DeltaXValue) + " Hz";
                    }
                    switch (_SpePara.CYUnit)
                    {
                        case EDATAUNIT.dBm:
                        case EDATAUNIT.dBmV:
                        case EDATAUNIT.dBuV:
                            _Labels[17].Text = _MarkersData[5]._DeltaYValue.ToString("0.00") + " dB";
                            break;
                        case EDATAUNIT.V:
                        case EDATAUNIT.W:
                            _Labels[17].Text = _MarkersData[5]._DeltaYValue.ToString("0.000e+00") + "%";
                            break;
                    }
                }
                else
                {
                    switch (_MkrPara[5]._flag_Mode)
                    {
                        case 0:
                            {
                                _Labels[15].Text = "Marker6:";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[16].Text = CDATACOVER.DataLevel(_MarkersData[5]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[16].Text = CDATACOVER.DataLevelEx(_MarkersData[5]._MakerXValue) + " Hz";
                                }
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[17].Text = _SpePara.ReturnPSDValue(_MarkersData[5]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[17].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[5]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[17].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[5]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 1:
                            {
                                _Labels[15].Text = "Marker6(C):";
                                _Labels[16].Text = CDATACOVER.DataLevelEx(_MarkersData[5]._MakerXValue) + " Hz";
                                switch (_SpePara.CYUnit)
                                {
                                    case EDATAUNIT.dBm:
                                    case EDATAUNIT.dBmV:
                                    case EDATAUNIT.dBuV:
                                        _Labels[17].Text = _SpePara.ReturnPSDValue(_MarkersData[5]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.W:
                                        _Labels[17].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[5]._MakerYValue, EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                    case EDATAUNIT.V:
                                        _Labels[17].Text = CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_MarkersData[5]._MakerYValue, EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + strPSD;
                                        break;
                                }
                            }
                            break;
                        case 2:
                            {
                                _Labels[15].Text = "Marker6(N):";
                                if (0 == _SpePara.Span)
                                {
                                    _Labels[16].Text = CDATACOVER.DataLevel(_MarkersData[5]._MakerXValue) + " s";
                                }
                                else
                                {
                                    _Labels[16].Text = CDATACOVER.DataLevelEx(_MarkersData[5]._MakerXValue) + " Hz";
                                }
                                _Labels[17].Text = _MarkersData[5]._MakerYValue.ToString("0.00") + " dBm/Hz";
                            }
                            break;
                    }
                }
            }
            else
            {
                _Labels[15].Text = "Marker6:OFF";
                _Labels[16].Text = "";
                _Labels[17].Text = "";
            }
        }

        /// <summary>
        /// Paints all labels in index order, then overlays a dashed dark-grey frame with a
        /// horizontal midline and two vertical lines at one third and two thirds of the width,
        /// matching the cell edges used by AssignRegion. Returns false as soon as a label reports
        /// failure, leaving the grid and the remaining labels undrawn. It also returns false when
        /// any exception is thrown, so callers see only the boolean.
        /// </summary>
        public bool OnPaint(Graphics tCanvas)
        {
            try
            {
                for (int index = 0; index < LABEL_NUM; index++)
                {
                    // The first failing label stops the loop; labels before it have already been
                    // drawn on the canvas.
                    if (!_Labels[index].OnPaint(tCanvas))
                    {
                        return false;
                    }
                }
                // Color.FromArgb with three arguments gives an opaque colour with red, green and
                // blue each set to 50.
                Pen tPen = new Pen(Color.FromArgb(50, 50, 50));
                tPen.DashStyle = DashStyle.Dash;
                // The frame is drawn after the labels, so wherever a line crosses text, the line
                // is on top.
                tCanvas.DrawRectangle(tPen, _MarkerRect);
                // The midline uses Top + Height / 2 with the same integer division as the
                // bottom-row labels, which sit 2 pixels below it.
                tCanvas.DrawLine(tPen, new Point(_MarkerRect.Left, _MarkerRect.Top + _MarkerRect.Height / 2), new Point(_MarkerRect.Right, _MarkerRect.Top + _MarkerRect.Height / 2));
                // The vertical lines at Width / 3 and Width * 2 / 3 are the column edges the
                // labels are offset from; with Left 10 and Width 600, they fall at X = 210 and
                // 410.
                tCanvas.DrawLine(tPen, new Point(_MarkerRect.Left + _MarkerRect.Width / 3, _MarkerRect.Top), new Point(_MarkerRect.Left + _MarkerRect.Width / 3, _MarkerRect.Bottom));
                tCanvas.DrawLine(tPen, new Point(_MarkerRect.Left + _MarkerRect.Width * 2 / 3, _MarkerRect.Top), new Point(_MarkerRect.Left + _MarkerRect.Width * 2 / 3, _MarkerRect.Bottom));
                // A new pen is created on every call and released here before true is returned.
                tPen.Dispose();
                return true;
            }
            catch
            {
                // Any exception in label painting or grid drawing, including a null label slot,
                // becomes false here.
                return false;
            }
        }
    }
}
