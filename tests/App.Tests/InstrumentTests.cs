/*
 * Drives cInstrument and its windows against the instrument StandIn.Start provides, addressed by
 * s.Resource; each test stops it through a using. Click plays the user with a timer, reading and
 * closing message boxes and pressing button2 on the instrument list. cInstrument keeps a static
 * record of opened resources: SearchIST queries it, and RemoveIST or closing a window clears it.
 * Open runs ConectInstrument for one handle type on an MDI parent and returns the single child,
 * whose controls are reached by their designer names.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.N9340B.STK;
using Xunit;

namespace App.Tests
{
    public class InstrumentTests
    {
        /// <summary>
        /// Runs tAct while a timer plays the user: it closes a message box (Mono's is a Form; its text is
        /// returned), presses Enter once on the instrument list, and closes the list after a refusal.
        /// </summary>
        static string Click(Action tAct)
        {
            // This stays "" when no message box appears, which the refusal tests compare against.
            string tBox = "";
            bool tEntered = false;
            Timer tTimer = new Timer { Interval = 100 };
            tTimer.Tick += (o, e) =>
            {
                Form[] tForms = Application.OpenForms.Cast<Form>().ToArray();
                Form tMsg = tForms.FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                Form tDlg = tForms.FirstOrDefault(f => f is cDlgInstrumentList);
                // A message box is handled first, so its text is read before anything else is
                // closed.
                if (tMsg != null)
                {
                    // The box text is read through the private msgbox_text field of the message
                    // box form.
                    tBox = (string)tMsg.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tMsg);
                    tMsg.Close();
                }
                else if (tDlg != null && tEntered)
                {
                    tDlg.Close();
                }
                else if (tDlg != null)
                {
                    // tEntered limits Enter to one press; a list still open on a later tick is
                    // closed, which ends ShowDialog after a refusal.
                    tEntered = true;
                    // BeginInvoke runs the click after this tick returns, so a box it raises is
                    // handled on a later tick.
                    tDlg.BeginInvoke((Action)((Button)tDlg.Controls["button2"]).PerformClick);
                }
            };
            tTimer.Start();
            try { tAct(); } finally { tTimer.Dispose(); }
            return tBox;
        }

        /// <summary>
        /// Opens an Instrument menu window on a shown MDI parent, as cFrmMain does, and returns it.
        /// </summary>
        static Form Open(Form tMain, eInstrumentHandleType tType)
        {
            tMain.IsMdiContainer = true;
            tMain.Show();
            Click(() => new cInstrument(tMain).ConectInstrument(tType));
            // Single fails the test when ConectInstrument opened no window or more than one.
            return tMain.MdiChildren.Single();
        }

        static void Press(Form tFrm, string tButton)
        {
            ((Button)tFrm.Controls[tButton]).PerformClick();
        }

        [Fact]
        public void ChosenInstrumentIsRegisteredAndRefusedTwice()
        {
            using (StandIn s = StandIn.Start())
            {
                cDlgInstrumentList tDlg = new cDlgInstrumentList();
                Click(() => tDlg.ShowDialog());
                // The chosen resource ends up in VIDeviceAddress and is now recorded as opened.
                Assert.Equal(s.Resource, tDlg.VIDeviceAddress);
                Assert.True(cInstrument.SearchIST(s.Resource));

                tDlg = new cDlgInstrumentList();
                // Choosing the same instrument again is refused with this text and leaves the
                // address empty.
                Assert.Equal("This instrument has been opened!", Click(() => tDlg.ShowDialog()));
                Assert.Equal("", tDlg.VIDeviceAddress);
                // The record is static, so it is removed here to keep it out of later tests.
                cInstrument.RemoveIST(s.Resource);
            }
        }

        [Fact]
        public void ModelOutsideSeriesIsRefused()
        {
            using (StandIn s = StandIn.Start("--model", "X1000A"))
            {
                cDlgInstrumentList tDlg = new cDlgInstrumentList();
                Assert.Equal("This instrument is not in N9340 Series!", Click(() => tDlg.ShowDialog()));
                Assert.Equal("", tDlg.VIDeviceAddress);
                // A refused model is not recorded.
                Assert.False(cInstrument.SearchIST(s.Resource));
            }
        }

        [Fact]
        public void SCPIDebugShowsQueryReplyAndReleasesInstrumentOnClose()
        {
            using (StandIn s = StandIn.Start())
            using (Form tMain = new Form())
            {
                Form tFrm = Open(tMain, eInstrumentHandleType.SCPIDebug);
                tFrm.Controls["textBox1"].Text = "*IDN?";
                Press(tFrm, "button1");
                // The *IDN? reply shown in textBox2 contains the model.
                Assert.Contains(",N9340", tFrm.Controls["textBox2"].Text);

                tFrm.Close();
                // Closing the window frees the instrument's record.
                Assert.False(cInstrument.SearchIST(s.Resource));
            }
        }

        [Fact]
        public void FileManagerCopiesListedFileByteForByte()
        {
            string tDir = Path.Combine(Path.GetTempPath(), "ins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(tDir, "pc"));
            byte[] tData = new byte[5000];
            // A fixed seed gives the same 5000 bytes on every run.
            new Random(1).NextBytes(tData);
            File.WriteAllBytes(Path.Combine(tDir, "TRACE1.DAT"), tData);

            using (StandIn s = StandIn.Start("--files", tDir))
            using (Form tMain = new Form())
            {
                Form tFrm = Open(tMain, eInstrumentHandleType.FileManager);
                ListBox tList = (ListBox)tFrm.Controls["listBox1"];
                Assert.Contains("TRACE1.DAT", tList.Items.Cast<string>());
                tList.SelectedItem = "TRACE1.DAT";
                tFrm.Controls["textBox1"].Text = Path.Combine(tDir, "pc");
                // button3 copies the selected file into the folder typed in textBox1, and the copy
                // is compared with the source byte for byte.
                Press(tFrm, "button3");
                tFrm.Close();

                Assert.Equal(tData, File.ReadAllBytes(Path.Combine(tDir, "pc", "TRACE1.DAT")));
            }
        }

        [Fact]
        public void UpgradeBlockReachesInstrumentWhole()
        {
            string tFile = Path.GetTempFileName();
            byte[] tData = new byte[100000];
            new Random(2).NextBytes(tData);
            File.WriteAllBytes(tFile, tData);

            // The upgrade data the instrument receives is expected at tFile + ".got".
            using (StandIn s = StandIn.Start("--upgrade-file", tFile + ".got"))
            using (Form tMain = new Form())
            {
                Form tFrm = Open(tMain, eInstrumentHandleType.Upgrade);
                Assert.Equal(s.Resource, tFrm.Controls["comboBox1"].Text);
                tFrm.Controls["textBox1"].Text = tFile;
                Press(tFrm, "button2");
                // label3 reports OK and the byte count, 100000, which is the whole file.
                Assert.Equal("OK,100000", tFrm.Controls["label3"].Text);
                tFrm.Close();
                Assert.Equal(tData, File.ReadAllBytes(tFile + ".got"));
            }
        }
    }
}
