/*
 * Four tests drive cPrint through its own dialogs. Modal dialogs block the test thread, so Windows
 * Forms timers poll the open forms, press OK or close the window, and the pages are caught in
 * memory rather than sent to a printer. PrintJob and PreviewJob add their own handlers to cPrint's
 * private document and remove them after the job, so later jobs on that document start clean.
 * Graph placement is checked by finding the trace colours inside each page cell. The last two
 * tests cover rebuilding a page after an invalid page setting, and a layout file saved and loaded
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.N9340B.STK;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// Print jobs through cPrint's public steps. The Print dialog is confirmed by a timer, which
    /// first swaps the standard controller found on cPrint's document, the printer, for a
    /// PreviewPrintController that catches the pages.
    /// </summary>
    public class PrintTests
    {
        // Trace colours of the printed graphs; graph i shows only trace i, so a cell's colour
        // tells which graph it holds.
        private static readonly Color[] _TraceColors = { Color.DarkGoldenrod, Color.DarkBlue, Color.DarkGreen, Color.Fuchsia };

        /// <summary>
        /// Layout reads cSystem._ApplicatinPath to build the logo path, so the static constructor
        /// sets it before any test runs.
        /// </summary>
        static PrintTests()
        {
            // As the main window sets it: the folder of App.exe, which holds LOGO.
            cSystem._ApplicatinPath = Path.GetDirectoryName(typeof(cPrint).Assembly.Location);
        }

        private static sPrintPageLayout Layout(ePrintGrid tGrid)
        {
            // Header, theme, grid and footer are all switched on, so the printed pages carry every
            // part of the layout. Only the page grid varies between tests.
            sPrintPageLayout t = new sPrintPageLayout();
            t._PageHeader._flag_Visible = t._PageHeader._flag_Logo = t._PageHeader._flag_Text = true;
            t._PageHeader._LogoPath = Path.Combine(cSystem._ApplicatinPath, "LOGO", "Keysight.jpg");
            t._PageHeader._Text = "Header";
            t._PageBody._flag_Theme = t._PageBody._flag_PrintGrid = true;
            t._PageBody._Theme = "Title";
            t._PageBody._PageGrid = tGrid;
            t._PageFooter._flag_Visible = t._PageFooter._flag_OperatorName = t._PageFooter._flag_PrintDateTime = true;
            t._PageFooter._flag_ConfirmSign = t._PageFooter._flag_PageNumber = true;
            t._PageFooter._OperatorName0 = "Operator: ";
            t._PageFooter._OperatorName1 = "Tester";
            t._PageFooter._OperatorName = "Operator: Tester";
            t._PageFooter._ConfirmSign = "Confirm Sign: ";
            t._PageFooter._PrintDateTime = "";
            // The footer text expected on the first page; PrintJob records this field once for
            // each page.
            t._PageFooter._PageNumber = "- 1 -";
            return t;
        }

        /// <summary>
        /// A 2x2 monitor whose graph i shows only trace i, each at its own height so that a graph drawn
        /// over another stays visible; marker 1 is on, for the marker table.
        /// </summary>
        private static cPrint FourGraphsOn1C2R()
        {
            cPrint tPrint = new cPrint();
            tPrint.PageLayout = Layout(ePrintGrid.Fixed1C2R);
            cTraceDatas[] tTraces = new cTraceDatas[4];
            cMonitorGraphPara[] tGraphs = new cMonitorGraphPara[4];
            for (int i = 0; i < 4; i++)
            {
                tTraces[i] = new cTraceDatas();
                // Trace i spans 50+70i to 99+70i, so the four bands never overlap: trace 0 covers
                // 50..99 and trace 1 covers 120..169.
                for (int j = 0; j < 461; j++)
                    tTraces[i]._TraceXY[j] = (ushort)(50 + 70 * i + j % 50);
                tGraphs[i] = new cMonitorGraphPara();
                // Each graph shows only its own trace, so a colour found in a cell tells which
                // graph was drawn there.
                tGraphs[i]._TraceVisible[i] = true;
            }
            // A 2x2 monitor has four graphs, and the page grid has two cells per page, so the job
            // should print two pages.
            tPrint._PrtSpectrum.GraphGrid = eMonitorGrid.Fixed2C2R;
            tPrint._PrtSpectrum.Traces = tTraces;
            tPrint._PrtSpectrum.GraphPara = tGraphs;
            tPrint._PrtSpectrum.MkrPara[0]._flag_MarkerOn = 1;
            // These steps run after the grid, traces and marker are set, so that they see those
            // values.
            tPrint.GetMarkerInf();
            tPrint.AdjustPageSetting();
            tPrint.AccountPageNum();
            return tPrint;
        }

        /// <summary>
        /// Runs File > Print (OK pressed) and returns the pages and the footer text of each page.
        /// </summary>
        private static PreviewPageInfo[] PrintJob(cPrint tPrint, List<string> tFooters)
        {
            PrintDocument tDoc = Document(tPrint);
            // The controller is not set here; the timer swaps it in once the dialog is open. A
            // print controller set before the job starts can be replaced when the dialog is shown.
            PreviewPrintController tController = new PreviewPrintController();
            // Subscribed before cPrint's handler, so it sees the footer of the page about to be drawn.
            PrintPageEventHandler tRecord = (s, e) => tFooters.Add(tPrint.PageLayout._PageFooter._PageNumber);
            // Added before ShowPrintDialog attaches cPrint's handler, so this handler runs first
            // for each page.
            tDoc.PrintPage += tRecord;
            using (Timer tPressOK = new Timer())
            {
                // The 100 ms ticks still fire while ShowPrintDialog blocks, because the modal
                // dialog keeps pumping messages on this thread.
                tPressOK.Interval = 100;
                tPressOK.Tick += (s, e) =>
                {
                    // The open forms are copied first, because clicking OK can open or close forms
                    // while the loop runs.
                    foreach (Form f in new ArrayList(Application.OpenForms))
                        if (f.GetType().Name == "DialogForm" && f.AcceptButton != null)
                        {
                            // A job bound elsewhere keeps its controller, and no page is caught.
                            if (tDoc.PrintController is StandardPrintController)
                                tDoc.PrintController = tController;
                            ((Button)f.AcceptButton).PerformClick();
                        }
                };
                tPressOK.Start();
                tPrint.ShowPrintDialog();
            }
            // Removed so that a later job on the same document adds nothing to this list.
            tDoc.PrintPage -= tRecord;
            // One preview page for each page the job printed.
            return tController.GetPreviewPageInfo();
        }

        private static PrintDocument Document(cPrint tPrint)
        {
            // The private document is the one whose controller and PrintPage event the dialogs
            // use.
            return (PrintDocument)typeof(cPrint).GetField("_PrintDoc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tPrint);
        }

        /// <summary>
        /// Runs Print Preview and closes it once it has drawn its pages (or after 5 s).
        /// </summary>
        private static void PreviewJob(cPrint tPrint)
        {
            // tTicks caps the wait at 50 ticks of 100 ms, which is 5 s, if no page is ever drawn.
            int tDrawn = 0, tTicks = 0;
            PrintPageEventHandler tCount = (s, e) => tDrawn++;
            Document(tPrint).PrintPage += tCount;
            using (Timer tClose = new Timer())
            {
                tClose.Interval = 100;
                tClose.Tick += (s, e) =>
                {
                    // One page is enough: once drawing has begun, the preview can be closed.
                    if (tDrawn > 0 || ++tTicks > 50)
                        foreach (Form f in new ArrayList(Application.OpenForms))
                            if (f is PrintPreviewDialog)
                                f.Close();
                };
                tClose.Start();
                tPrint.ShowPrintPreviewDialog("Preview");
            }
            Document(tPrint).PrintPage -= tCount;
        }

        /// <summary>
        /// Indexes of the trace colours found inside a cell (hue within 15 degrees, clearly
        /// coloured), which are the graphs drawn into it.
        /// </summary>
        private static int[] GraphsIn(Image tPage, Rectangle tCell)
        {
            Bitmap tBmp = (Bitmap)tPage;
            HashSet<int> tFound = new HashSet<int>();
            for (int x = tCell.Left; x < tCell.Right; x++)
                for (int y = tCell.Top; y < tCell.Bottom; y++)
                {
                    Color c = tBmp.GetPixel(x, y);
                    // Grey, pale and paper-white pixels are skipped, so black text and grid lines
                    // match no trace.
                    if (c.GetSaturation() < 0.4f || c.GetBrightness() > 0.9f)
                        continue;
                    for (int i = 0; i < 4; i++)
                    {
                        // Hue wraps at 360, so hues 355 and 5 give d = 350, and Math.Min(350, 10)
                        // = 10 counts as a match.
                        float d = Math.Abs(c.GetHue() - _TraceColors[i].GetHue());
                        if (Math.Min(d, 360 - d) < 15)
                            tFound.Add(i);
                    }
                }
            return tFound.OrderBy(i => i).ToArray();
        }

        private static void AssertTwoPagesOfTwoGraphs(cPrint tPrint, PreviewPageInfo[] tPages, List<string> tFooters)
        {
            // The cell rectangles are those computed by AdjustPageSetting when FourGraphsOn1C2R
            // built the job.
            Rectangle tCell0 = tPrint.PageLayout._PageBody._ContentRect0;
            Rectangle tCell1 = tPrint.PageLayout._PageBody._ContentRect1;
            Assert.Equal(2, tPages.Length);
            // Graphs 0 and 1 must be alone in the two cells of page 1, and graphs 2 and 3 on page
            // 2. A page drawn twice, or drawn out of order, puts extra or wrong colours in a cell.
            Assert.Equal(new[] { 0 }, GraphsIn(tPages[0].Image, tCell0));
            Assert.Equal(new[] { 1 }, GraphsIn(tPages[0].Image, tCell1));
            Assert.Equal(new[] { 2 }, GraphsIn(tPages[1].Image, tCell0));
            Assert.Equal(new[] { 3 }, GraphsIn(tPages[1].Image, tCell1));
            Assert.Equal(new[] { "- 1 -", "- 2 -" }, tFooters);
        }

        [Fact]
        public void FourGraphsOn1C2RPrintOnTwoPagesInOrder()
        {
            cPrint tPrint = FourGraphsOn1C2R();
            List<string> tFooters = new List<string>();
            PreviewPageInfo[] tPages = PrintJob(tPrint, tFooters);
            AssertTwoPagesOfTwoGraphs(tPrint, tPages, tFooters);
        }

        [Fact]
        public void JobAfterPrintAndPreviewDrawsEachPageOnce()
        {
            cPrint tPrint = FourGraphsOn1C2R();
            // Each earlier job is followed by AdjustPageSetting and AccountPageNum, as a fresh job
            // needs. If a handler from an earlier dialog stayed on the document, each page would
            // be drawn again and the footer list would grow.
            PrintJob(tPrint, new List<string>());
            tPrint.AdjustPageSetting();
            tPrint.AccountPageNum();
            PreviewJob(tPrint);
            tPrint.AdjustPageSetting();
            tPrint.AccountPageNum();
            List<string> tFooters = new List<string>();
            PreviewPageInfo[] tPages = PrintJob(tPrint, tFooters);
            AssertTwoPagesOfTwoGraphs(tPrint, tPages, tFooters);
        }

        [Fact]
        public void PageSettingAfterAFailedOneRebuildsThePage()
        {
            cPrintPage tPage = new cPrintPage();
            sPrintPageSetting tA4 = new sPrintPageSetting();
            tA4._PageRect = new Rectangle(0, 0, 827, 1169);
            tA4._MarginRect = new Rectangle(100, 100, 627, 969);
            // Setting an empty page opens a modal message box, so this timer closes it to let the
            // next assignment run.
            using (Timer tClose = new Timer())
            {
                tClose.Interval = 100;
                tClose.Tick += (s, e) =>
                {
                    foreach (Form f in new ArrayList(Application.OpenForms))
                        if (f.GetType().Name == "MessageBoxForm")
                            f.Close();
                };
                tClose.Start();
                // A page of no size: its bitmap cannot be made, and a box says so.
                tPage.PageSetting = new sPrintPageSetting();
                // 827 by 1169 hundredths of an inch is A4, with 1 inch margins.
                tPage.PageSetting = tA4;
            }
            // The earlier failure must not leave the page without a bitmap; it is rebuilt at the
            // new page width.
            Assert.NotNull(tPage.PageBMP);
            Assert.Equal(827, tPage.PageBMP.Width);
        }

        private static string StoredFields(sPrintPageLayout t)
        {
            // These are the fields compared after loading; _PrintDateTime and _PageNumber are not
            // among them.
            return string.Join("|", t._PageHeader._flag_Visible, t._PageHeader._flag_Logo, t._PageHeader._flag_Text, t._PageHeader._LogoPath,
                t._PageBody._flag_Theme, t._PageBody._flag_PrintGrid, t._PageBody._flag_PirntRelatedInfo, t._PageBody._Theme, t._PageBody._PageGrid,
                t._PageFooter._flag_Visible, t._PageFooter._flag_OperatorName, t._PageFooter._flag_PrintDateTime, t._PageFooter._flag_ConfirmSign,
                t._PageFooter._flag_PageNumber, t._PageFooter._OperatorName0, t._PageFooter._OperatorName1, t._PageFooter._OperatorName,
                t._PageFooter._ConfirmSign);
        }

        [Fact]
        public void SavedLayoutLoadsBackWithItsFieldsAndPaper()
        {
            cPrint tPrint = new cPrint();
            sPrintPageLayout tLayout = Layout(ePrintGrid.Fixed2C1R);
            // These three fields differ from what Layout sets, so a default value loaded back
            // cannot pass by chance.
            tLayout._PageBody._flag_PrintGrid = false;
            tLayout._PageFooter._flag_ConfirmSign = false;
            tLayout._PageBody._Theme = "Saved title";
            tPrint.PageLayout = tLayout;
            tPrint.PageSetting.Landscape = true;
            tPrint.PageSetting.Margins.Left = 55;
            string tPath = Path.Combine(Path.GetTempPath(), "PrintTests.lay");
            cFileHandle.SaveLayoutFile(tPath, tPrint);

            // A new cPrint, so landscape and the margin can only come from the file.
            cPrint tLoaded = new cPrint();
            sPrintPageLayout tBack = cFileHandle.LoadLayoutFile(tPath, ref tLoaded);
            // The file is deleted before the asserts, so a failing assert leaves no temporary file
            // behind.
            File.Delete(tPath);
            Assert.Equal(StoredFields(tLayout), StoredFields(tBack));
            Assert.True(tLoaded.PageSetting.Landscape);
            Assert.Equal(55, tLoaded.PageSetting.Margins.Left);
        }
    }
}
