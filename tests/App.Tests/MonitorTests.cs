/*
 * Drives the monitor window and its trace view against the instrument process that StandIn starts,
 * through the menus, dialogs and mouse handlers a user would reach. Private fields are read by
 * reflection to see the monitor's traces, graphs and labels. Until pumps the message loop so form
 * timers and control events keep running while a test waits. WithDialog handles dialogs opened by
 * a blocking call: a form timer finds the dialog and plays the input. The live tests open the
 * window with Open and close it, and some check that closing removes the address from the
 * instrument list.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.N9340B.STK;
using Agilent.N9340B.UserLib;
using Xunit;

namespace App.Tests
{
    public class MonitorTests
    {
        /// <summary>
        /// Binding flags for private instance members, used by Field and by the reflected dialog
        /// fields and handler methods.
        /// </summary>
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly CultureInfo IC = CultureInfo.InvariantCulture;

        /// <summary>
        /// Only fields declared on the object's own runtime type are found, not private fields of a
        /// base class, which is why the save dialog's fields are looked up through
        /// typeof(FileDialog). GetField returns null for an unknown name, so a renamed field fails
        /// here with a NullReferenceException.
        /// </summary>
        static object Field(object tObj, string tName)
        {
            return tObj.GetType().GetField(tName, Hidden).GetValue(tObj);
        }

        /// <summary>
        /// What the monitor of the window holds now, taken the way printing takes it.
        /// </summary>
        static cPrintMonitor Seen(cFrmMonitor tFrm)
        {
            // Each call builds a new cPrintMonitor for Print to fill, so repeated calls inside
            // Until re-read the monitor's current state.
            cPrintMonitor tSeen = new cPrintMonitor();
            ((cMonitor)Field(tFrm, "_Monitor")).Print(ref tSeen);
            return tSeen;
        }

        static void Until(Func<bool> tDone)
        {
            // Polls for up to 15 seconds, with DoEvents and a 20 ms sleep between checks, so form
            // timers and window events can run while waiting.
            DateTime tEnd = DateTime.Now.AddSeconds(15);
            while (!tDone())
            {
                Assert.True(DateTime.Now < tEnd, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs tAct while a timer plays the user on the first open form that tPick accepts, once.
        /// </summary>
        static void WithDialog(Func<Form, bool> tPick, Action<Form> tPlay, Action tAct)
        {
            // tDone stops the timer from playing a second dialog and also tells the caller that
            // one was found. The final assertion fails if tAct returned before any matching form
            // appeared.
            bool tDone = false;
            System.Windows.Forms.Timer tTimer = new System.Windows.Forms.Timer { Interval = 100 };
            // While tAct blocks in a dialog's message loop, that loop still dispatches these ticks
            // on the UI thread, so tPlay can work the dialog's controls directly.
            tTimer.Tick += (o, e) =>
            {
                Form tDlg = Application.OpenForms.Cast<Form>().FirstOrDefault(tPick);
                if (tDlg != null && !tDone)
                {
                    tDone = true;
                    tPlay(tDlg);
                }
            };
            tTimer.Start();
            // The timer is disposed even when tAct throws, so it cannot play a dialog in a later
            // test.
            try { tAct(); } finally { tTimer.Dispose(); }
            Assert.True(tDone);
        }

        /// <summary>
        /// Opens the monitor window as cInstrument does after the instrument list added the address,
        /// and waits until the first full sweep has arrived.
        /// </summary>
        static cFrmMonitor Open(Form tMain, StandIn s)
        {
            // tMain is made an MDI container and shown before the monitor window is created with
            // it as parent, matching the main window that MainTests checks.
            tMain.IsMdiContainer = true;
            tMain.Show();
            // AddIST registers the address so that, after Close, SearchIST can show that it was
            // released.
            cInstrument.AddIST(s.Resource);
            cFrmMonitor tFrm = new cFrmMonitor(tMain, s.Resource);
            tFrm.Show();
            // Index 460 is the last of 461 points, and for the 0 to 3 GHz sweep its X is 3e9. The
            // wait ends once that X is above zero.
            Until(() => ((cTraceDatas[])Field(Field(tFrm, "_Monitor"), "_Traces"))[0]._TraceXData[460] > 0);
            return tFrm;
        }

        static void Menu(Form tFrm, string tText)
        {
            // Only top-level items are searched. Single throws if no item, or more than one, has
            // this text.
            tFrm.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == tText).PerformClick();
        }

        /// <summary>
        /// Find also searches nested controls. Indexing [0] throws if no control has this name.
        /// </summary>
        static void Press(Form tDlg, string tButton)
        {
            ((Button)tDlg.Controls.Find(tButton, true)[0]).PerformClick();
        }

        [Fact]
        public void MonitorExportsInstrumentSettingsAndTraceAndReleasesItOnClose()
        {
            // A unique file name in the temp folder keeps repeated runs from reading an older
            // export.
            string tPath = Path.Combine(Path.GetTempPath(), "mon-" + Guid.NewGuid().ToString("N") + ".CSV");
            using (StandIn s = StandIn.Start())
            using (Form tMain = new Form())
            {
                cFrmMonitor tFrm = Open(tMain, s);
                // The user types the path into the save dialog (Mono's own form) and presses Save.
                WithDialog(f => f.GetType().Name == "DialogForm", f =>
                {
                    // The dialog form keeps its FileDialog in a private owner field. The file name
                    // box and Save button are private fields of FileDialog, so the path is typed
                    // and Save pressed through them.
                    object tSave = Field(f, "owner");
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Hidden).GetValue(tSave)).Text = tPath;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", Hidden).GetValue(tSave)).PerformClick();
                }, () => Menu(tFrm, "&Export CSV"));
                // SearchIST must no longer find the address once the window is closed.
                tFrm.Close();
                Assert.False(cInstrument.SearchIST(s.Resource));
            }

            // The file is read after the using block has stopped the instrument process, so the
            // export must already be complete on disk.
            string[] tRows = File.ReadAllLines(tPath);
            // Center 1.5 GHz with a 3 GHz span is the 0 to 3 GHz sweep.
            Assert.Contains(tRows, r => r.Contains("Center Freq.,1500000000,Span,3000000000,"));
            // The 461 rows after the header hold X in column 0 and Y in column 1. FindIndex gives
            // -1 without a header, which would make the data start at the first row.
            int tHead = Array.FindIndex(tRows, r => r.StartsWith("Trace1 X,Trace1 Y,"));
            string[][] tData = tRows.Skip(tHead + 1).Take(461).Select(r => r.Split(',')).ToArray();
            // The points run from 0 to 3000000000 Hz in steps of 3e9/460, about 6.52 MHz.
            Assert.Equal("0", tData[0][0]);
            Assert.Equal("3000000000", tData[460][0]);
            // The carrier at 1 GHz (-20 dBm) stands far above the noise.
            string[] tPeak = tData.OrderByDescending(r => double.Parse(r[1], IC)).First();
            // The ±7 MHz window is just over one point step, so the peak may fall on a point next
            // to 1 GHz. The -26 to -17 dBm window leaves room around the -20 dBm carrier.
            Assert.InRange(double.Parse(tPeak[0], IC), 1e9 - 7e6, 1e9 + 7e6);
            Assert.InRange(double.Parse(tPeak[1], IC), -26, -17);
        }

        [Fact]
        public void DoubleClickOnCenterLabelSetsInstrumentCenter()
        {
            using (StandIn s = StandIn.Start())
            using (Form tMain = new Form())
            {
                cFrmMonitor tFrm = Open(tMain, s);
                // Label 34 of the first graph is the one this test treats as the center frequency
                // label, whose double click must open cDlgSetCenterFreq.
                object tGraph = ((Array)Field(Field(tFrm, "_Monitor"), "_Graphs")).GetValue(0);
                cMonitorLable tCenter = ((cMonitorLable[])Field(tGraph, "_Labels"))[34];
                // The mouse point is the middle of the label's text box. OnMouseMove is invoked by
                // reflection in place of real mouse input and must select the label before the
                // double click can act on it.
                int tX = tCenter.TextRect.X + tCenter.TextRect.Width / 2;
                int tY = tCenter.TextRect.Y + tCenter.TextRect.Height / 2;
                typeof(Control).GetMethod("OnMouseMove", Hidden).Invoke(tFrm, new object[] { new MouseEventArgs(MouseButtons.None, 0, tX, tY, 0) });
                Assert.True(tCenter.Selected);

                // Entering 500 with MHz gives 500e6 Hz, which Until then waits to see as the
                // monitor's center frequency.
                WithDialog(f => f is cDlgSetCenterFreq, f =>
                {
                    f.Controls["textBox1"].Text = "500";
                    ((ComboBox)f.Controls["comboBox1"]).SelectedItem = "MHz";
                    Press(f, "button1");
                }, () => typeof(Control).GetMethod("OnDoubleClick", Hidden).Invoke(tFrm, new object[] { EventArgs.Empty }));

                Until(() => Seen(tFrm).SpePara.CenterFreq == 500e6);
                tFrm.Close();
            }
        }

        [Fact]
        public void MarkerControlPeakFindsCarrier()
        {
            using (StandIn s = StandIn.Start())
            using (Form tMain = new Form())
            {
                cFrmMonitor tFrm = Open(tMain, s);
                WithDialog(f => f is cDlgMarkerControl, f =>
                {
                    Press(f, "button12");   // Normal: marker 1 on
                    Press(f, "button20");   // Peak
                    f.Close();
                }, () => Menu(tFrm, "&Marker Control..."));

                // Both conditions are polled rather than asserted once, because the monitor may
                // not reflect the button presses at once. The ±7 MHz window allows one point step
                // of about 6.52 MHz.
                Until(() => Seen(tFrm).MkrPara[0]._flag_MarkerOn == 1
                    && Math.Abs(Seen(tFrm).Markers[0]._MakerXValue - 1e9) < 7e6);
                Assert.InRange(Seen(tFrm).Markers[0]._MakerYValue, -26, -17);
                tFrm.Close();
            }
        }

        [Fact]
        public void ClosingPausedMonitorStillReleasesInstrument()
        {
            using (StandIn s = StandIn.Start())
            using (Form tMain = new Form())
            {
                cFrmMonitor tFrm = Open(tMain, s);
                // Pausing first shows that Close releases the instrument even when the monitor is
                // not sweeping.
                Menu(tFrm, "&Pause");
                tFrm.Close();
                Assert.False(cInstrument.SearchIST(s.Resource));
            }
        }

        [Fact]
        public void TraceViewNoiseMarkerUnderVoltageAverageMovesAndTakesDelta()
        {
            // A trace file (notes/monitor.md 2.3): ref -10 dBm at 10 dB/div, 0-3 GHz, RBW 30 kHz,
            // average type 3 (voltage), trace 1 at -80 dBm with -20 dBm at point 153, marker 1 on as
            // a noise marker.
            string tPath = Path.Combine(Path.GetTempPath(), "noise-" + Guid.NewGuid().ToString("N") + ".DAT");
            // The file is first zero-filled to 3328 header bytes plus 461 records of 14 bytes,
            // 9782 bytes in all. Single header fields are then overwritten in place with
            // BinaryWriter's little-endian values.
            using (BinaryWriter b = new BinaryWriter(File.Create(tPath)))
            {
                b.Write(new byte[3328 + 461 * 14]);
                b.Seek(261, SeekOrigin.Begin); b.Write(-10.0);
                b.Seek(293, SeekOrigin.Begin); b.Write(3e9); b.Write(0.0); b.Write(3e9);
                b.Seek(333, SeekOrigin.Begin); b.Write(30e3);
                b.Seek(367, SeekOrigin.Begin); b.Write((byte)3);
                b.Seek(380, SeekOrigin.Begin); b.Write((byte)3);
                for (int i = 1; i < 4; i++)
                {
                    b.Seek(768 + 9 * i, SeekOrigin.Begin); b.Write((byte)4);
                }
                b.Seek(1329, SeekOrigin.Begin); b.Write(new byte[] { 1, 0, 2, 0 });
                b.Seek(3328, SeekOrigin.Begin);
                // Each record is an 8-byte X double, a 4-byte Y float and a 2-byte zero. X runs
                // from 0 to 3e9 in 460 steps, and Y is -80 except -20 at point 153, which is about
                // 997.8 MHz (153 × 3e9/460).
                for (int i = 0; i < 461; i++)
                {
                    b.Write(i * 3e9 / 460); b.Write(i == 153 ? -20f : -80f); b.Write((ushort)0);
                }
            }

            // Any message box that appears while the file loads is closed by the timer, so the
            // constructor cannot block, and its text is kept for the Null assertion.
            string tBox = null;
            System.Windows.Forms.Timer tTimer = new System.Windows.Forms.Timer { Interval = 200 };
            tTimer.Tick += (o, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    tBox = (string)Field(f, "msgbox_text");
                    f.Close();
                }
            };
            tTimer.Start();
            cInstrumentPara tSpePara = null;
            cMarkerData[] tMarkers = null;
            cMarkerPara[] tMkrPara = null;
            // With false and an empty resource, the monitor reads tPath instead of an instrument.
            // All three ref arguments are null before the call and used after it, so the
            // constructor must assign them.
            cMonitor tView = new cMonitor(false, "", ref tSpePara, ref tMarkers, ref tMkrPara, tPath);
            tTimer.Dispose();
            Assert.Null(tBox);

            // Marker Control in the trace view: Peak, then Delta.
            tView.SetMarkertoPeak(1);
            // The Y value is expected between -85 and -70, not at -20, under the noise marker and
            // voltage average that the file sets.
            Assert.Equal(153, tMarkers[0]._MakerX);
            Assert.InRange(tMarkers[0]._MakerYValue, -85, -70);
            // After Delta, the delta reference Y must equal the marker's current Y.
            tView.SetMarkerDelta(1, 1);
            Assert.Equal(tMarkers[0]._MakerY, tMarkers[0]._DeltaY);
            File.Delete(tPath);
        }

        [Fact]
        public void OffsetKeepsLowLinearLevels()
        {
            // 1 nW is -60 dBm and 22.36 uV is -80 dBm at 50 ohm; the offsets lift them by 10 and 20 dB.
            Assert.Equal(1e-8, CDATACOVER.ValueAddOffset(1e-9, EDATAUNIT.W, 10), 15);
            // Power scales by 10^(dB/10) and voltage by 10^(dB/20), so both results are ten times
            // their inputs. The last argument of Assert.Equal is the number of decimal places
            // compared.
            Assert.Equal(2.236e-4, CDATACOVER.ValueAddOffset(2.236e-5, EDATAUNIT.V, 20), 7);
        }

        [Fact]
        public void MonitorWithoutInstrumentSaysSoAndCloses()
        {
            // Nothing is expected to listen on port 1 of the loopback address, so the connection
            // attempt fails.
            string tAddress = "TCPIP0::127.0.0.1::1::SOCKET";
            using (Form tMain = new Form())
            {
                tMain.IsMdiContainer = true;
                tMain.Show();
                cInstrument.AddIST(tAddress);
                cFrmMonitor tFrm = null;
                string tBox = "";
                // The failure message box opens from inside the constructor, so WithDialog wraps
                // the constructor call and not Show.
                WithDialog(f => f.GetType().Name == "MessageBoxForm", f =>
                {
                    tBox = (string)Field(f, "msgbox_text");
                    f.Close();
                }, () => tFrm = new cFrmMonitor(tMain, tAddress));
                tFrm.Show();
                // The window closes itself after the failure, and Until waits for its disposal
                // before the list is checked.
                Until(() => tFrm.IsDisposed);

                Assert.Equal("Fail to connect to instrument!", tBox);
                Assert.False(cInstrument.SearchIST(tAddress));
            }
        }
    }
}
