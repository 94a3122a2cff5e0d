/*
 * Prints the spectrum graphs held by a cPrintMonitor through one shared PrintDocument, with a
 * header, footer, theme, optional grid and a marker table laid out by cPrintPage. Before a print
 * or preview dialog opens, AdjustPageSetting resets the page number and date, GetMarkerInf counts
 * the marker lines and AccountPageNum works out the graph slots per page, the graph count and the
 * page count. While a dialog is open, PrintPageEventHandler handles each page: DrawPageLayout
 * draws the frame and the marker box, then DarwGraph fills the slots. _GraphIndex and _PageNumber
 * carry state from one page event to the next and are reset when the job ends.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    public class cPrint
    {
        /// <summary>
        /// Number of marker slots. GetMarkerInf and DrawMarkerinf both loop over exactly this many
        /// entries of the marker arrays.
        /// </summary>
        private const int _MARKER_NUM = 6;
        /// <summary>
        /// Markers per text line in the marker box. It is also the column count, and it is the line
        /// count that selects the two-row layout.
        /// </summary>
        private const int _ONELINEMARK_NUM = 2;
        private PrintDocument _PrintDoc = new PrintDocument();
        private cPrintPage _PrintPage = new cPrintPage();
        /// <summary>
        /// Total pages for the job, set by AccountPageNum. DarwGraph compares _PageNumber against
        /// it to decide whether another page follows.
        /// </summary>
        private int PageCnt = 0;
        /// <summary>
        /// Graph slots on one page, taken from the print grid. Until AccountPageNum runs it stays
        /// zero, and then no graph is drawn.
        /// </summary>
        private int _RectCntPage = 0;
        /// <summary>
        /// Number of graphs the monitor holds, taken from its grid by AccountPageNum.
        /// </summary>
        private int _GraphCnt = 0;
        /// <summary>
        /// Next graph to print. It persists across page events so each page continues where the
        /// previous one stopped.
        /// </summary>
        private int _GraphIndex = 0;
        public ePrintType _PRTType;
        /// <summary>
        /// Bounds of the marker table, recomputed on every DrawMarkerinf call.
        /// </summary>
        private Rectangle _MarkerInfRect = new Rectangle();
        private int _OnMarkerCount = 0;
        /// <summary>
        /// Text lines needed for the active markers, two per line. Zero suppresses the marker box.
        /// </summary>
        private int _MarkerLineCount = 0; 
        /// <summary>
        /// Starts at 1. The page handler increments it while more pages follow, and DarwGraph or
        /// AdjustPageSetting set it back to 1.
        /// </summary>
        private int _PageNumber = 1;//Print Page Number
        public cPrintMonitor _PrtSpectrum = new cPrintMonitor();
        /// <summary>
        /// Snapshots of the monitor's marker and instrument state. GetMarkerInf replaces them, and
        /// DrawMarkerinf reads them.
        /// </summary>
        private cMarkerData[] _Markers = new cMarkerData[_MARKER_NUM];
        private cMarkerPara[] _MkrPara = new cMarkerPara[_MARKER_NUM];
        private cInstrumentPara _SpePara = new cInstrumentPara();
        #region ChildProperty
        public sPrintPageLayout PageLayout
        {
            get
            {
                return _PrintPage.PageLayout;
            }
            set
            {
                _PrintPage.PageLayout = value;
            }
        }
        /// <summary>
        /// The getter returns the document's live DefaultPageSettings. The setter also rebuilds the
        /// layout's page setting, so the layout sees the new bounds and margins.
        /// </summary>
        public PageSettings PageSetting
        {
            get
            {
                return _PrintDoc.DefaultPageSettings;
            }
            set
            {
                _PrintDoc.DefaultPageSettings = value;
                _PrintPage.PageSetting = SetPageSettings();
            }
        }
        public Bitmap PageBMP
        {
            get
            {
                return _PrintPage.PageBMP;
            }

        }        
        #endregion
        #region PrivateFunction
        /// <summary>
        /// Converts the document's default page settings into the layout's own structure. The
        /// margin rectangle starts at the left and top margins, and its size is the page bounds
        /// minus both opposite margins. For example, a page 850 wide with left and right margins of
        /// 100 gives a width of 650.
        /// </summary>
        private sPrintPageSetting SetPageSettings()
        {
            sPrintPageSetting tPPSet = new sPrintPageSetting();
            tPPSet._PageRect = _PrintDoc.DefaultPageSettings.Bounds;
            tPPSet._MarginRect.X = _PrintDoc.DefaultPageSettings.Margins.Left;
            tPPSet._MarginRect.Y = _PrintDoc.DefaultPageSettings.Margins.Top;
            tPPSet._MarginRect.Width = _PrintDoc.DefaultPageSettings.Bounds.Width - _PrintDoc.DefaultPageSettings.Margins.Right - _PrintDoc.DefaultPageSettings.Margins.Left;
            tPPSet._MarginRect.Height = _PrintDoc.DefaultPageSettings.Bounds.Height - _PrintDoc.DefaultPageSettings.Margins.Top - _PrintDoc.DefaultPageSettings.Margins.Bottom;
            tPPSet._Landscape = _PrintDoc.DefaultPageSettings.Landscape;
            return tPPSet;
        }
        /// <summary>
        /// Fills up to _RectCntPage slots, starting at _GraphIndex. Slot index i selects
        /// ContentRect0 to ContentRect3, and a slot index beyond 3 draws nothing but still uses up
        /// a graph index. The method returns true while _PageNumber is below PageCnt. For example,
        /// with 4 graphs and 2 slots, PageCnt is 2: page 1 prints graphs 0 and 1 and returns true,
        /// then page 2 prints graphs 2 and 3, wraps the index and returns false.
        /// </summary>
        private bool DarwGraph(Graphics tCanvas)
        {
            int i;
            try
            {
                for (i = 0; i < _RectCntPage; i++)
                {
                    switch (i)
                    {
                        case 0:
                            _PrtSpectrum.Print(tCanvas, _PrintPage.PageLayout._PageBody._ContentRect0, _GraphIndex);
                            break;
                        case 1:
                            _PrtSpectrum.Print(tCanvas, _PrintPage.PageLayout._PageBody._ContentRect1, _GraphIndex);
                            break;
                        case 2:
                            _PrtSpectrum.Print(tCanvas, _PrintPage.PageLayout._PageBody._ContentRect2, _GraphIndex);
                            break;
                        case 3:
                            _PrtSpectrum.Print(tCanvas, _PrintPage.PageLayout._PageBody._ContentRect3, _GraphIndex);
                            break;
                        default:
                            break;
                    }
                    _GraphIndex++;
                    // After the last graph, the index wraps to 0 so a later job starts again from
                    // the first graph. The break leaves the remaining slots empty, so 3 graphs in
                    // 2 slots leave half of page 2 blank.
                    if (_GraphIndex >= _GraphCnt)
                    {
                        _GraphIndex = 0;
                        break;
                    }
                }
                // The comparison uses the page number before the handler increments it. On the
                // last page the number is reset to 1 for the next job.
                if (_PageNumber >= PageCnt)
                {
                    _PageNumber = 1;
                    return false;
                }
                else
                    return true;
            }
            catch (Exception e)
            {
                // Any drawing error is shown as a warning and ends paging, because the method
                // returns false.
                MessageBox.Show(e.Message,
                    "PageLayout",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
        }
        /// <summary>
        /// Draws the page frame in a fixed order: header line, text and logo, then the theme, the
        /// dashed grid and the footer, and last the marker table. An exception shows a warning and
        /// skips everything after the failing element.
        /// </summary>
        private void DrawPageLayout(Graphics tCanvas)
        {
            try
            {
                SolidBrush tBrush = new SolidBrush(Color.Black);
                Pen tPen;
                if (_PrintPage.PageLayout._PageHeader._flag_Visible)
                {
                    //Header Line
                    tPen = new Pen(Color.Gray, 2);
                    // The 2-unit gray separator is drawn one unit above the bottom edge of the
                    // header rectangle.
                    tCanvas.DrawLine(tPen,
                        _PrintPage.PageLayout._PageHeader._Rect.Left,
                        _PrintPage.PageLayout._PageHeader._Rect.Bottom - 1,
                        _PrintPage.PageLayout._PageHeader._Rect.Right,
                        _PrintPage.PageLayout._PageHeader._Rect.Bottom - 1);
                    tPen.Dispose();

                    if (_PrintPage.PageLayout._PageHeader._flag_Text)//Header Text
                        tCanvas.DrawString(_PrintPage.PageLayout._PageHeader._Text,
                            _PrintPage.PrintFont,
                            tBrush,
                            _PrintPage.PageLayout._PageHeader._TextRect.X,
                            _PrintPage.PageLayout._PageHeader._TextRect.Y);
                    if (_PrintPage.PageLayout._PageHeader._flag_Logo)//Header Logo
                        tCanvas.DrawImage(_PrintPage.PageLayout._PageHeader._LogoIMG, _PrintPage.PageLayout._PageHeader._LogoRect);
                }
                if (_PrintPage.PageLayout._PageBody._flag_Theme)// //Theme of Graphs
                tCanvas.DrawString(_PrintPage.PageLayout._PageBody._Theme,
                        _PrintPage.ThemeFont, 
                        tBrush,
                        _PrintPage.PageLayout._PageBody._ThemeRect.X,
                        _PrintPage.PageLayout._PageBody._ThemeRect.Y + 2);
                if (_PrintPage.PageLayout._PageBody._flag_PrintGrid)
                {
                    // The dashed outline covers all four content rectangles, whatever number of
                    // slots the chosen grid actually uses.
                    tPen = new Pen(Color.Gainsboro);
                    tPen.DashStyle = DashStyle.Dash;
                    tCanvas.DrawRectangle(tPen, _PrintPage.PageLayout._PageBody._ContentRect0);
                    tCanvas.DrawRectangle(tPen, _PrintPage.PageLayout._PageBody._ContentRect1);
                    tCanvas.DrawRectangle(tPen, _PrintPage.PageLayout._PageBody._ContentRect2);
                    tCanvas.DrawRectangle(tPen, _PrintPage.PageLayout._PageBody._ContentRect3);
                    tPen.Dispose();
                }
                if (_PrintPage.PageLayout._PageFooter._flag_Visible)// //Footer - Info
                {
                    //Footer - Info
                    tPen = new Pen(Color.Gray, 2);
                    // The footer separator mirrors the header one and is drawn one unit below the
                    // top edge of the footer rectangle.
                    tCanvas.DrawLine(tPen,
                        _PrintPage.PageLayout._PageFooter._Rect.Left,
                        _PrintPage.PageLayout._PageFooter._Rect.Top + 1,
                        _PrintPage.PageLayout._PageFooter._Rect.Right,
                        _PrintPage.PageLayout._PageFooter._Rect.Top + 1);
                    tPen.Dispose();

                    if (_PrintPage.PageLayout._PageFooter._flag_OperatorName)// //Current login name
                        tCanvas.DrawString(_PrintPage.PageLayout._PageFooter._OperatorName,
                            _PrintPage.PrintFont,
                            tBrush,
                            _PrintPage.PageLayout._PageFooter._OperatorNameRect.X,
                            _PrintPage.PageLayout._PageFooter._OperatorNameRect.Y);
                    if (_PrintPage.PageLayout._PageFooter._flag_PrintDateTime)// //Data/Time of Print
                        tCanvas.DrawString(_PrintPage.PageLayout._PageFooter._PrintDateTime,
                            _PrintPage.PrintFont,
                            tBrush,
                            _PrintPage.PageLayout._PageFooter._PrintDataTimeRect.X,
                            _PrintPage.PageLayout._PageFooter._PrintDataTimeRect.Y);
                    if (_PrintPage.PageLayout._PageFooter._flag_ConfirmSign)// //Signature
                        tCanvas.DrawString(_PrintPage.PageLayout._PageFooter._ConfirmSign,
                            _PrintPage.PrintFont,
                            tBrush,
                            _PrintPage.PageLayout._PageFooter._ConfirmSignRect.X,
                            _PrintPage.PageLayout._PageFooter._ConfirmSignRect.Y);
                    if (_PrintPage.PageLayout._PageFooter._flag_PageNumber)// //Page Number
                    {
                        SizeF tSFSize = new SizeF(0f,0f);
                        tSFSize = tCanvas.MeasureString(_PrintPage.PageLayout._PageFooter._PageNumber, _PrintPage.PrintFont);
                        // Centers the page-number rectangle horizontally in the footer: left +
                        // (footer width - rectangle width) / 2. For example, a footer at left 50
                        // with width 700 and a rectangle 100 wide gives X = 50 + 300 = 350.
                        _PrintPage.PageNumberRectX = _PrintPage.PageLayout._PageFooter._Rect.Left + (_PrintPage.PageLayout._PageFooter._Rect.Width - _PrintPage.PageLayout._PageFooter._PageNumberRect.Width) / 2;
                        tCanvas.DrawString(_PrintPage.PageLayout._PageFooter._PageNumber,
                            _PrintPage.PrintFont,
                            tBrush,
                            _PrintPage.PageLayout._PageFooter._PageNumberRect.X,
                            _PrintPage.PageLayout._PageFooter._PageNumberRect.Y);
                    }
                }
                // The marker table creates and disposes its own font and brush, so the shared
                // brush can be released before it is drawn.
                tBrush.Dispose();
                //MarkerInf
                DrawMarkerinf(tCanvas);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message,
                   "Print",
                   MessageBoxButtons.OK,
                   MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// HasMorePages is cleared first so that a failure in either drawing step ends the job. The
        /// layout is drawn with the current page-number string. That string is then refreshed after
        /// the page, so it holds the next page's label: page 1 prints "- 1 -" and leaves "- 2 -"
        /// behind. On the last page, DarwGraph has already reset the number, so the string returns
        /// to "- 1 -".
        /// </summary>
        private void PrintPageEventHandler(object sender, PrintPageEventArgs e)
        {
            e.HasMorePages = false;
            DrawPageLayout(e.Graphics);//Draw pagelayout.
            if (DarwGraph(e.Graphics))//Draw graph.
            {
                e.HasMorePages = true;
                _PageNumber++;
            }
            _PrintPage.PageNumber = "- " + _PageNumber.ToString() + " -";
        }
        #endregion
        #region PublicFunction
        /// <summary>
        /// Only the PrintDocument is handed over. The layout's own page setting is rebuilt later,
        /// by AdjustPageSetting or the PageSetting setter.
        /// </summary>
        public void ShowPageSetupDialog()
        {
            N9340B.UserLib.CWINFROMPRINT PrintDialog = new N9340B.UserLib.CWINFROMPRINT(_PrintDoc);
            PrintDialog.ShowPageSetupDialog();
        }
        /// <summary>
        /// The current layout and page settings are loaded into the dialog. The layout is copied
        /// back only when the user confirms with OK, and the dialog is disposed on every path,
        /// including failures.
        /// </summary>
        public void ShowPageLayoutDialog()
        {
            cDlgPrintPageLayout DlgPageLayout = new cDlgPrintPageLayout();
            try
            {
                DlgPageLayout.PageLayout = _PrintPage.PageLayout;
                DlgPageLayout.PageSetting = _PrintDoc.DefaultPageSettings;
                if (DlgPageLayout.ShowDialog() == DialogResult.OK)
                {
                    _PrintPage.PageLayout = DlgPageLayout.PageLayout;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message,
                    "PageLayout",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
            finally
            {
                DlgPageLayout.Dispose();
                DlgPageLayout = null;
            }
        }       
        /// <summary>
        /// The page handler is attached only while the dialog runs. Removing it through a new
        /// delegate works because delegates compare equal when their target and method match.
        /// </summary>
        public void ShowPrintDialog()
        {
            N9340B.UserLib.CWINFROMPRINT PrintDialog = new N9340B.UserLib.CWINFROMPRINT(_PrintDoc);
            PrintDialog.OnPrintPage += new PrintPageEventHandler(PrintPageEventHandler);
            PrintDialog.ShowPrintDialog();
            PrintDialog.OnPrintPage -= new PrintPageEventHandler(PrintPageEventHandler);          
        }
        /// <summary>
        /// Prepares a new job: page numbering restarts at 1, the print date and time are stamped,
        /// and the page geometry is rebuilt from the document settings. Call it before a print or
        /// preview dialog.
        /// </summary>
        public void AdjustPageSetting()
        {
            _PageNumber = 1;
            _PrintPage.PageNumber = "- " + _PageNumber.ToString() + " -";
            _PrintPage.PrintDateTime = "Print Date: " + Agilent.N9340B.UserLib.WIN32API.SystemNow();
            _PrintPage.PageSetting = SetPageSettings();
        }
        /// <summary>
        /// Takes fresh marker and instrument snapshots from the monitor. A marker counts as active
        /// when either its marker flag or its delta flag equals 1. The line count is the active
        /// count divided by two, rounded up: 5 active markers need 3 lines and 0 need none.
        /// </summary>
        public void GetMarkerInf()
        {
            _Markers = _PrtSpectrum.Markers;
            _MkrPara = _PrtSpectrum.MkrPara;
            _SpePara = _PrtSpectrum.SpePara;
            _OnMarkerCount = 0;
            for (int i = 0; i < _MARKER_NUM; i++)
            {
                if (_MkrPara[i]._flag_DeltaOn == 1 || _MkrPara[i]._flag_MarkerOn == 1)
                    _OnMarkerCount++;
            }
            // Dividing by 2f keeps the fraction. Integer division would turn 5/2 into 2 and lose
            // the last line.
            double tOnMarkerCount = _OnMarkerCount / 2f;
            _MarkerLineCount = (int)Math.Ceiling(tOnMarkerCount);
            _PrintPage.MarkerLineCount = _MarkerLineCount;
        }
        /// <summary>
        /// Draws a bordered table just below the page body's content rectangle. It has two columns
        /// and 20 units of height per line. Each marker whose marker flag is 1 adds one text entry,
        /// filled left to right and then top to bottom.
        /// </summary>
        public void DrawMarkerinf(Graphics tCanvas)
        {
            if (_MarkerLineCount == 0)
                return;

            _MarkerInfRect.X = _PrintPage.PageLayout._PageBody._ContentRect.X;
            _MarkerInfRect.Y = _PrintPage.PageLayout._PageBody._ContentRect.Bottom + 3;
            _MarkerInfRect.Width = _PrintPage.PageLayout._PageBody._ContentRect.Width;
            // For example, 3 lines give a height of 60.
            _MarkerInfRect.Height = _MarkerLineCount * 20;

            // Text starts 3 units inside the left edge of each column. The columns split at the
            // middle of the box.
            int[] tXArrary = new int[2] 
            {_MarkerInfRect.X + 3, 
            _MarkerInfRect.X + _MarkerInfRect.Width / 2 + 3};

            int[] tYArrary;
            int iY1 = _MarkerInfRect.Y + 3;
            int iY2;
            // Row baselines: with 2 lines, the second row starts at half height, and otherwise
            // rows fall at thirds. For 3 lines of height 60, rows start at Y+3, Y+23 and Y+43. A
            // single line only ever uses the first row, because at most two markers are active.
            if (_ONELINEMARK_NUM == _MarkerLineCount)
                 iY2 = _MarkerInfRect.Y + _MarkerInfRect.Height / 2 + 3;
            else
                iY2 = _MarkerInfRect.Y + _MarkerInfRect.Height / 3 + 3;
            int iY3 = _MarkerInfRect.Y + 2 * _MarkerInfRect.Height / 3 + 3;
            tYArrary = new int[3] { iY1, iY2, iY3 };
            Pen tPen = new Pen(Color.Gray, 2);
            tCanvas.DrawRectangle(tPen, _MarkerInfRect);
            tPen.Width = 1;
            tPen.DashStyle = DashStyle.DashDot;
            // A dash-dot divider always separates the two columns. Horizontal dividers are added
            // only for two or three lines.
            tCanvas.DrawLine(tPen,
                new Point(_MarkerInfRect.X + _MarkerInfRect.Width / 2,_MarkerInfRect.Y),
                new Point(_MarkerInfRect.X + _MarkerInfRect.Width / 2,_MarkerInfRect.Bottom));
            if (_ONELINEMARK_NUM == _MarkerLineCount)
                tCanvas.DrawLine(tPen,
                    new Point(_MarkerInfRect.X, _MarkerInfRect.Y + _MarkerInfRect.Height / 2),
                    new Point(_MarkerInfRect.Right,_MarkerInfRect.Y + _MarkerInfRect.Height / 2));
            else if (3 == _MarkerLineCount)
            {

                tCanvas.DrawLine(tPen,
                    new Point(_MarkerInfRect.X, _MarkerInfRect.Y + (_MarkerInfRect.Height / 3)),
                    new Point(_MarkerInfRect.Right, _MarkerInfRect.Y + (_MarkerInfRect.Height / 3)));
                tCanvas.DrawLine(tPen,
                    new Point(_MarkerInfRect.X, _MarkerInfRect.Y + 2 * (_MarkerInfRect.Height / 3)),
                    new Point(_MarkerInfRect.Right, _MarkerInfRect.Y + 2 * (_MarkerInfRect.Height / 3)));
            }
            tPen.Dispose();
            string mInfo = "";
            int mIndex = 0;
            Font tFont = new Font("Tahoma", 9);
            SolidBrush tBrush = new SolidBrush(Color.Black);
            string tUnit = "";
            // With power spectral density on, "/Hz" is appended to absolute level units. Noise and
            // delta readouts ignore it.
            if (_SpePara.flag_PSD == 1)
                tUnit = "/Hz";
            // mIndex counts only drawn markers. mIndex % 2 picks the column and mIndex / 2 picks
            // the row. For example, with markers 1, 3 and 4 on, they land in row 0 left, row 0
            // right and row 1 left.
            for (int i = 0; i < _MARKER_NUM; i++)
            {
                if (1 == _MkrPara[i]._flag_MarkerOn)
                {
                    //Delta Marker
                    if (1 == _MkrPara[i]._flag_DeltaOn)
                    {
                        mInfo = "Marker" + (i + 1).ToString() + "(D): ";
                        // At zero span the x value is a time shown in seconds. Otherwise it is a
                        // frequency formatted by DataLevelEx and shown in Hz.
                        if (0 == _SpePara.Span)
                            mInfo += N9340B.UserLib.CDATACOVER.DataLevel(_Markers[i]._DeltaXValue) + " s  ";
                        else
                            mInfo += N9340B.UserLib.CDATACOVER.DataLevelEx(_Markers[i]._DeltaXValue) + " Hz  ";
                        // Delta levels are differences. Log units show them in dB with two
                        // decimals, and linear W or V show a scientific value with a percent sign.
                        // Any other unit adds no level text.
                        switch (_SpePara.CYUnit)
                        {
                            case Agilent.N9340B.UserLib.EDATAUNIT.dBm:
                            case Agilent.N9340B.UserLib.EDATAUNIT.dBmV:
                            case Agilent.N9340B.UserLib.EDATAUNIT.dBuV:
                                mInfo += _Markers[i]._DeltaYValue.ToString("0.00") + " dB";
                                break;
                            case Agilent.N9340B.UserLib.EDATAUNIT.W:
                            case Agilent.N9340B.UserLib.EDATAUNIT.V:
                                mInfo += _Markers[i]._DeltaYValue.ToString("0.000e+00") + "%";
                                break;
                        }
                    }
                    else
                    switch (_MkrPara[i]._flag_Mode)
                    {
                        //Normal
                        case 0:
                            mInfo = "Marker" + (i + 1).ToString() + ": ";
                            if (0 == _SpePara.Span)
                                mInfo += N9340B.UserLib.CDATACOVER.DataLevel(_Markers[i]._MakerXValue) + " s  ";
                            else
                                mInfo += N9340B.UserLib.CDATACOVER.DataLevelEx(_Markers[i]._MakerXValue) + " Hz  ";
                            // Log units print the PSD-adjusted value with two decimals. Linear
                            // units first convert to the matching linear value and then scale it
                            // through DataLevel.
                            switch (_SpePara.CYUnit)
                            {
                                case Agilent.N9340B.UserLib.EDATAUNIT.dBm:
                                case Agilent.N9340B.UserLib.EDATAUNIT.dBmV:
                                case Agilent.N9340B.UserLib.EDATAUNIT.dBuV:
                                    mInfo += _SpePara.ReturnPSDValue(_Markers[i]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + tUnit;
                                    break;
                                case Agilent.N9340B.UserLib.EDATAUNIT.W:
                                    mInfo += N9340B.UserLib.CDATACOVER.DataLevel  ( _SpePara.ReturnLinUnitPSDValue(_Markers[i]._MakerYValue, Agilent.N9340B.UserLib.EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + tUnit;
                                    break;
                                case Agilent.N9340B.UserLib.EDATAUNIT.V:
                                    mInfo += N9340B.UserLib.CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_Markers[i]._MakerYValue, Agilent.N9340B.UserLib.EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + tUnit;
                                    break;
                            }
                            break;
                        //Counter
                        case 1:
                            // Counter mode always reports the x value as a frequency, whatever the
                            // span.
                            mInfo = "Marker" + (i + 1).ToString() + "(C): ";
                            mInfo += N9340B.UserLib.CDATACOVER.DataLevelEx (_Markers[i]._MakerXValue) + " Hz  ";
                            switch (_SpePara.CYUnit)
                            {
                                case Agilent.N9340B.UserLib.EDATAUNIT.dBm:
                                case Agilent.N9340B.UserLib.EDATAUNIT.dBmV:
                                case Agilent.N9340B.UserLib.EDATAUNIT.dBuV:
                                    mInfo += _SpePara.ReturnPSDValue(_Markers[i]._MakerYValue).ToString("0.00") + _SpePara.CYUnit.ToString() + tUnit;
                                    break;
                                case Agilent.N9340B.UserLib.EDATAUNIT.W:
                                    mInfo += N9340B.UserLib.CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_Markers[i]._MakerYValue , Agilent.N9340B.UserLib.EDATAUNIT.W)) + _SpePara.CYUnit.ToString() + tUnit;
                                    break;
                                case Agilent.N9340B.UserLib.EDATAUNIT.V:
                                    mInfo += N9340B.UserLib.CDATACOVER.DataLevel(_SpePara.ReturnLinUnitPSDValue(_Markers[i]._MakerYValue, Agilent.N9340B.UserLib.EDATAUNIT.V)) + _SpePara.CYUnit.ToString() + tUnit;
                                    break;
                            }
                            break;
                        //Noise
                        case 2:
                            mInfo = "Marker" + (i + 1).ToString() + "(N): ";
                            if (0 == _SpePara.Span)
                                mInfo += N9340B.UserLib.CDATACOVER.DataLevel(_Markers[i]._MakerXValue) + " s  ";
                            else
                                mInfo += N9340B.UserLib.CDATACOVER.DataLevelEx(_Markers[i]._MakerXValue) + " Hz  ";
                            // Noise mode prints the raw y value with a fixed dBm/Hz unit. It does
                            // not use the selected display unit.
                            mInfo += _Markers[i]._MakerYValue.ToString("0.00") + " dBm/Hz";
                            break;
                    }
                    tCanvas.DrawString(mInfo,
                        tFont,
                        tBrush,
                        new PointF(tXArrary[(mIndex % _ONELINEMARK_NUM)],
                            tYArrary[mIndex / _ONELINEMARK_NUM]));
                    mIndex++;
                }
            }
            tFont.Dispose();
            tBrush.Dispose();
        }
        /// <summary>
        /// The document name is set before the preview is built. The page handler is attached only
        /// while the preview is open, as in ShowPrintDialog.
        /// </summary>
        public void ShowPrintPreviewDialog(string tDocName)
        {
            _PrintDoc.DocumentName = tDocName;
            N9340B.UserLib.CWINFROMPRINT PrintDialog = new N9340B.UserLib.CWINFROMPRINT(_PrintDoc);
            PrintDialog.OnPrintPage += new PrintPageEventHandler(PrintPageEventHandler);            
            PrintDialog.ShowPrintPreviewDialog();
            PrintDialog.OnPrintPage -= new PrintPageEventHandler(PrintPageEventHandler);
            
        }
        #endregion
        /// <summary>
        /// Returns false when the first content slot is narrower than 490 or shorter than 255. It
        /// also returns false when the logo rectangle sits less than 10 from the top or left edge.
        /// Otherwise the layout is accepted.
        /// </summary>
        public bool CheckPageSetting()
        {
            //Space must be enough
            if ((_PrintPage.PageLayout._PageBody._ContentRect0.Width < 490)
                || (_PrintPage.PageLayout._PageBody._ContentRect0.Height < 255))
                return false;
            //Logo must can show
            if ((_PrintPage.PageLayout._PageHeader._LogoRect.Top < 10)
                || (_PrintPage.PageLayout._PageHeader._LogoRect.Left < 10))
                return false;
            return true;
        }

        /// <summary>
        /// Maps the print grid to slots per page and the monitor grid to a graph count. It then
        /// restarts the graph index and sets the page count to graphs divided by slots, rounded up.
        /// For example, 4 graphs in 3 slots leave a remainder of 1, so 4 / 3 + 1 = 2 pages. An
        /// unlisted grid value leaves the previous count in place.
        /// </summary>
        public void AccountPageNum()
        {
            switch (_PrintPage.PageLayout._PageBody._PageGrid)
            {
                case ePrintGrid.FixedSingle:
                    _RectCntPage = 1;
                   break;
                case ePrintGrid.Fixed1C2R:
                    _RectCntPage = 2;
                   break;
                case ePrintGrid.Fixed1C3R:
                    _RectCntPage = 3;
                   break;
                case ePrintGrid.Fixed1C4R:
                    _RectCntPage = 4;
                   break;
                case ePrintGrid.Fixed2C1R:
                    _RectCntPage = 2;
                   break;
                case ePrintGrid.Fixed2C2R:
                    _RectCntPage = 4;
                   break;
            }
            switch (_PrtSpectrum.GraphGrid)
            {
                case eMonitorGrid.FixedSingle:
                    _GraphCnt = 1;
                    break;
                case eMonitorGrid.Fixed1C2R:
                    _GraphCnt = 2;
                    break;
                case eMonitorGrid.Fixed2C1R:
                    _GraphCnt = 2;
                    break;
                case eMonitorGrid.Fixed2C2R:
                    _GraphCnt = 4;
                    break;
            }
            _GraphIndex = 0;
            // All graphs fit on one page, so there is nothing to divide.
            if (_GraphCnt <= _RectCntPage)
            {
                PageCnt = 1;
                return;
            }
            if (0 == (_GraphCnt % _RectCntPage))
                PageCnt = _GraphCnt / _RectCntPage;
            else
                PageCnt = (_GraphCnt / _RectCntPage) + 1;
        }
    }
}
