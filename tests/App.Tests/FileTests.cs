/*
 * Runs cFileHandle's menu operations end to end on real files in a per-test temp folder: opening
 * with a checksum check, saving masks from the limit editor, combining spectrograms, converting
 * limit files both ways and exporting CSV. The constructor shows an MDI parent and creates a
 * cFileHandle with it, and the windows the static entry points open then appear as
 * _Main.MdiChildren. Every call that opens modal dialogs runs inside WithDialogs, which feeds the
 * answers in order and returns the message box captions for asserting. MakeDat, MakeJpg and
 * MakeSpe build the inputs with cFileHandle's own header, checksum and SPE writers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.N9340B.STK;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// File handling through cFileHandle's menu entry points. Their modal dialogs are answered by a
    /// timer (WithDialogs). Run with MONO_IOMAP=all: the output paths are joined with '\'.
    /// </summary>
    public class FileTests : IDisposable
    {
        // Save time 2024-03-23 17:22:14 in the file's BCD form.
        static readonly byte[] _Date = { 0x24, 0x20, 0x03, 0x23, 0x17, 0x22, 0x14 };
        /// <summary>
        /// This is the text that window titles show after the file name for files stamped with
        /// _Date.
        /// </summary>
        const string _DateText = "2024-03-23 17:22:14";

        readonly string _Dir = Path.Combine(Path.GetTempPath(), "filetests" + Guid.NewGuid().ToString("N").Substring(0, 8));
        readonly Form _Main = new Form { IsMdiContainer = true };

        public FileTests()
        {
            Directory.CreateDirectory(_Dir);
            _Main.Show();
            // The instance isn't kept; it is created so that the windows the static calls open end
            // up as children of _Main.
            new cFileHandle(_Main);
        }

        public void Dispose()
        {
            // Child windows are closed before their parent, and then the folder is removed
            // together with the files the tests wrote.
            foreach (Form tForm in _Main.MdiChildren)
                tForm.Close();
            _Main.Close();
            Directory.Delete(_Dir, true);
        }

        /// <summary>
        /// Depth-first walk that yields each control before its children, so WithDialogs and Rows
        /// find controls at any depth.
        /// </summary>
        static IEnumerable<Control> All(Control tParent)
        {
            foreach (Control tChild in tParent.Controls)
            {
                yield return tChild;
                foreach (Control tGrand in All(tChild))
                    yield return tGrand;
            }
        }

        /// <summary>
        /// Runs tAction while a timer answers its modal dialogs in turn: a file dialog gets the
        /// answer as its file name, the folder browser as its folder, a message box presses the
        /// button so named. Dialogs beyond the answers, or left open, are closed. Returns the message box captions.
        /// </summary>
        static List<string> WithDialogs(Action tAction, params string[] tAnswers)
        {
            Queue<string> tQueue = new Queue<string>(tAnswers);
            List<string> tCaptions = new List<string>();
            Form tLast = null;
            int tWaits = 0;
            Timer tTimer = new Timer { Interval = 100 };
            tTimer.Tick += (s, e) =>
            {
                // The newest visible modal form on this thread is taken as the dialog to answer;
                // MDI children aren't modal, so they are skipped.
                Form tDlg = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !f.InvokeRequired);
                if (tDlg == null)
                    return;
                // A dialog still open 5 s after its answer is closed, so a failure cannot hang the run.
                if (tDlg == tLast)
                {
                    // Each tick on the same dialog counts one wait, so 50 ticks at 100 ms give the
                    // 5 s.
                    if (++tWaits > 50)
                        tDlg.Close();
                    return;
                }
                tLast = tDlg;
                tWaits = 0;
                List<Control> tControls = All(tDlg).ToList();
                // The caption is recorded before the answers are checked, so a box closed for lack
                // of an answer is still counted.
                if (tDlg.GetType().Name == "MessageBoxForm")
                    tCaptions.Add(tDlg.Text);
                if (tQueue.Count == 0)
                {
                    tDlg.Close();
                    return;
                }
                string tAnswer = tQueue.Dequeue();
                TreeView tTree = tControls.OfType<TreeView>().FirstOrDefault();
                if (tTree != null)
                {
                    // Mono's folder browser: its tree knows the dialog.
                    FieldInfo tField = tTree.GetType().GetField("parentDialog", BindingFlags.NonPublic | BindingFlags.Instance);
                    ((FolderBrowserDialog)tField.GetValue(tTree)).SelectedPath = tAnswer;
                    // After the folder is set through the private field, the answer becomes the OK
                    // button.
                    tAnswer = "OK";
                }
                // The exact-type check skips ComboBox subclasses; typing the answer into the
                // editable name box and pressing the Open or Save button accepts it.
                ComboBox tName = tControls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (tName != null)
                {
                    tName.Text = tAnswer;
                    tAnswer = tControls.OfType<Button>().Where(b => b.Text.Contains("Open") || b.Text.Contains("Save")).Select(b => b.Text).FirstOrDefault();
                }
                // Clicked after this tick returns, so a box the click opens gets its own tick.
                Button tButton = tControls.OfType<Button>().FirstOrDefault(b => b.Text == tAnswer || b.Text.Replace("&", "") == tAnswer);
                // Stripping '&' lets an answer such as "Yes" match a mnemonic caption; when no
                // button matches, the dialog is closed instead.
                if (tButton == null)
                    tDlg.Close();
                else
                    tDlg.BeginInvoke((MethodInvoker)tButton.PerformClick);
            };
            tTimer.Start();
            try
            {
                tAction();
            }
            finally
            {
                // Disposing the timer stops it whether tAction returns or throws.
                tTimer.Dispose();
            }
            return tCaptions;
        }

        static string Quote(params string[] tPaths)
        {
            // Several files for a multi-select dialog are typed as quoted names separated by
            // spaces, for example "a" "b".
            return string.Join(" ", tPaths.Select(p => "\"" + p + "\""));
        }

        /// <summary>
        /// A trace file: 1 GHz centre, 100 MHz span, trace 1 only, with a -20 dBm peak mid-screen.
        /// </summary>
        string MakeDat(string tName)
        {
            string tPath = Path.Combine(_Dir, tName);
            using (BinaryWriter tBW = new BinaryWriter(File.Create(tPath)))
            {
                tBW.Write(_Date);
                cFileHandle.WriteSign(tBW);
                cFileHandle.WriteFileMark(tBW, eFileType.DAT);
                // Doubles at 8-byte steps from 0x105 follow the DAT layout that DATFileTests.Sys
                // writes: ref level 0 at 0x105, span 1e8 at 0x125, then start 0.95e9 and stop
                // 1.05e9.
                tBW.Seek(0x105, SeekOrigin.Begin);
                foreach (double tValue in new[] { 0, 0, 1e9, 1e6, 1e8, 0.95e9, 1.05e9 })
                    tBW.Write(tValue);
                tBW.Seek(0x16F, SeekOrigin.Begin);
                tBW.Write((byte)3);
                // Mode 4 at the mode bytes for traces 2 to 4 (0x300 + 9 per trace) leaves trace 1
                // as the only one with mode 0.
                foreach (int tPos in new[] { 0x309, 0x312, 0x31B })
                {
                    tBW.Seek(tPos, SeekOrigin.Begin);
                    tBW.Write((byte)4);
                }
                tBW.Seek(0xD00, SeekOrigin.Begin);
                // There are 461 records of 14 bytes (double, float, ushort) from 0xD00, 1e8/460
                // apart starting at 0.95e9; index 230 is 0.95e9 + 230 × 1e8/460 = 1e9, and it
                // holds the -20 level.
                for (int i = 0; i < 461; i++)
                {
                    tBW.Write(0.95e9 + i * 1e8 / 460);
                    tBW.Write(i == 230 ? -20f : -80f);
                    tBW.Write((ushort)0);
                }
            }
            // The checksum is computed after the writer is closed, over the finished file.
            cFileHandle.WriteCheckSum(tPath);
            return tPath;
        }

        string MakeJpg(string tName)
        {
            string tPath = Path.Combine(_Dir, tName);
            using (Bitmap tBmp = new Bitmap(64, 48))
            using (FileStream tFS = File.Create(tPath))
            {
                tBmp.Save(tFS, ImageFormat.Jpeg);
                // The header follows the JPEG data instead of sitting at offset 0; the
                // BinaryWriter isn't disposed, so Flush pushes its bytes into the stream before
                // the using closes it.
                BinaryWriter tBW = new BinaryWriter(tFS);
                tBW.Write(_Date);
                cFileHandle.WriteSign(tBW);
                cFileHandle.WriteFileMark(tBW, eFileType.JPG);
                tBW.Flush();
            }
            cFileHandle.WriteCheckSum(tPath);
            return tPath;
        }

        /// <summary>
        /// A spectrogram with one frame per given measurement time, written by WriteSpeFile.
        /// </summary>
        string MakeSpe(string tName, params double[] tTimes)
        {
            string tPath = Path.Combine(_Dir, tName);
            cSPEPara tSpe = new cSPEPara();
            foreach (double tTime in tTimes)
            {
                cSPEFramePara tFrame = new cSPEFramePara();
                tFrame.measTime = tTime;
                tFrame.measPara.startFreq = 0.95e9;
                tFrame.measPara.freqSpan = 1e8;
                tSpe.frame.Add(tFrame);
                // frameCount is kept equal to the number of frames added.
                tSpe.frameCount++;
            }
            cTracePara[] tTraces = Enumerable.Range(0, 4).Select(i => new cTracePara()).ToArray();
            cFileHandle.WriteSpeFile(tPath, new cInstrumentPara(), tTraces, tSpe);
            return tPath;
        }

        static List<double[]> Rows(Form tEditor)
        {
            DataGridView tGrid = All(tEditor).OfType<DataGridView>().Single();
            return tGrid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => new[] { Convert.ToDouble(r.Cells[0].Value), Convert.ToDouble(r.Cells[1].Value) }).ToList();
        }

        [Fact]
        public void OpenRefusesBadChecksumAndShowsSaveTime()
        {
            string tGood = MakeDat("GOOD.DAT");
            string tBad = MakeDat("BAD.DAT");
            byte[] tBytes = File.ReadAllBytes(tBad);
            // One bit is flipped inside the trace records after the checksum was written, so only
            // the checksum check can tell the two files apart.
            tBytes[0xD10] ^= 1;
            File.WriteAllBytes(tBad, tBytes);
            string tJpg = MakeJpg("SHOT.JPG");

            // Both files go through one open dialog: the bad one raises an "Error" box answered
            // with OK, and the good one opens.
            List<string> tBoxes = WithDialogs(() => cFileHandle.OpenFile(eFileType.DAT), Quote(tGood, tBad), "OK");
            WithDialogs(() => cFileHandle.OpenFile(eFileType.JPG), tJpg);

            Assert.Equal(new[] { "Error" }, tBoxes);
            Assert.False(cFileHandle.SearchFile(tBad));
            // Each title is the name, two spaces and the save time; sorting makes the check
            // independent of the order the windows opened in.
            Assert.Equal(new[] { "GOOD.DAT  " + _DateText, "SHOT.JPG  " + _DateText },
                _Main.MdiChildren.Select(f => f.Text).OrderBy(t => t).ToArray());
            Assert.IsType<cFrmTraceView>(_Main.MdiChildren.Single(f => f.Text.StartsWith("GOOD")));
            Assert.IsType<cFrmPictureView>(_Main.MdiChildren.Single(f => f.Text.StartsWith("SHOT")));
        }

        [Fact]
        public void LimitSavedByEditorReopensWithItsPoints()
        {
            string tPath = Path.Combine(_Dir, "MASK1.LIM");
            cFileHandle.NewFile(eFileType.MSK);
            cFrmMaskEdit tEditor = _Main.MdiChildren.OfType<cFrmMaskEdit>().Single();
            DataGridView tGrid = All(tEditor).OfType<DataGridView>().Single();
            tGrid.Rows.Add(100.0, -20.0);
            tGrid.Rows.Add(200.0, -35.5);
            // The third row has no level.
            tGrid.Rows.Add(300.0);

            // The incomplete row makes Save As show an Error box and write no file.
            Assert.Equal(new[] { "Error" }, WithDialogs(() => cFileHandle.SaveAsFile(tEditor), tPath, "OK"));
            Assert.False(File.Exists(tPath));
            tGrid.Rows.RemoveAt(2);
            WithDialogs(() => cFileHandle.SaveAsFile(tEditor), tPath);
            tEditor.Close();
            // Once the editor is closed, SearchFile no longer reports the path, and the file can
            // be opened again.
            Assert.False(cFileHandle.SearchFile(tPath));
            WithDialogs(() => cFileHandle.OpenFile(eFileType.MSK), tPath);

            cFrmMaskEdit tReopened = _Main.MdiChildren.OfType<cFrmMaskEdit>().Single();
            Assert.StartsWith("Limit Edit - MASK1.LIM", tReopened.Text);
            Assert.Equal(new[] { new[] { 100.0, -20.0 }, new[] { 200.0, -35.5 } }, Rows(tReopened));

            // The same file in W, opened and saved unchanged, keeps its stored dBm.
            tReopened.Close();
            byte[] tBytes = File.ReadAllBytes(tPath);
            // Byte 52 is overwritten with the W unit; the last two bytes, the old checksum, are
            // cut off so WriteCheckSum can append one that matches.
            tBytes[52] = (byte)Agilent.N9340B.UserLib.EDATAUNIT.W;
            File.WriteAllBytes(tPath, tBytes.Take(tBytes.Length - 2).ToArray());
            cFileHandle.WriteCheckSum(tPath);
            WithDialogs(() => cFileHandle.OpenFile(eFileType.MSK), tPath);
            cFileHandle.SaveFile(_Main.MdiChildren.OfType<cFrmMaskEdit>().Single());
            using (BinaryReader tBR = new BinaryReader(File.OpenRead(tPath)))
            {
                // The first stored level is read past 0x100 + 461 × 18 + 2; the next is 20 bytes
                // further on (8 read plus 12 skipped). Both still equal the dBm values saved
                // earlier.
                tBR.BaseStream.Position = 0x100 + 461 * 18 + 2;
                Assert.Equal(-20.0, tBR.ReadDouble(), 9);
                tBR.BaseStream.Position += 12;
                Assert.Equal(-35.5, tBR.ReadDouble(), 9);
            }
        }

        [Fact]
        public void CombineSpeAppendsFramesInTimeOrder()
        {
            string tOld = MakeSpe("OLD.SPE", 1, 2);
            string tNew = MakeSpe("NEW.SPE", 3);
            // OLD.SPE is made an hour older on disk and listed after NEW.SPE in the dialog, yet
            // its frames 1 and 2 must come out before frame 3.
            File.SetLastWriteTime(tOld, DateTime.Now.AddHours(-1));
            string tOut = Path.Combine(_Dir, "ALL.SPE");

            // The answers are the two inputs, the output name, and OK for the closing Information
            // box.
            List<string> tBoxes = WithDialogs(() => cFileHandle.CombineSPEFile(), Quote(tNew, tOld), tOut, "OK");

            Assert.Equal(new[] { "Information" }, tBoxes);
            using (BinaryReader tBR = new BinaryReader(File.OpenRead(tOut)))
            {
                tBR.BaseStream.Position = 0x260;
                // The combined frame count is read as an int at 0x260.
                int tCount = tBR.ReadInt32();
                // Frames without the pad byte: 3 doubles, u16 year, 5 bytes, 461 floats.
                double[] tTimes = Enumerable.Range(0, tCount).Select(i =>
                {
                    // Frames are stepped at 1875 bytes, one byte less than the padded 1876 of
                    // DATFileTests.
                    tBR.BaseStream.Position = 0x400 + i * 1875;
                    return tBR.ReadDouble();
                }).ToArray();
                Assert.Equal(new[] { 1.0, 2.0, 3.0 }, tTimes);
            }
        }

        [Fact]
        public void EsaLimitConvertedToInstrumentAndBackKeepsSegments()
        {
            // Each data line is tab-separated frequency and level pairs, and the round trip must
            // return these exact strings.
            string[] tData = { "100.000000\t-20.00\t200.000000\t-30.00", "200.000000\t-30.00\t300.000000\t-30.00" };
            string tSource = Path.Combine(_Dir, "ESA1.LIM");
            File.WriteAllText(tSource, "[DESCRIPTION]\r\ntest\r\n[HEADER]\r\nFrequency Interpolation=LIN\r\n" +
                "Amplitude Interpolation=LOG\r\nDomain=FREQ\r\nMode=FIXED\r\n[DATA]\r\n" + string.Join("\r\n", tData));
            string tInst = Directory.CreateDirectory(Path.Combine(_Dir, "inst")).FullName;
            string tBack = Directory.CreateDirectory(Path.Combine(_Dir, "back")).FullName;

            // ESA1.LIM is converted into the inst folder, and that result is converted back into
            // the back folder.
            WithDialogs(() => cFileHandle.ConvertToN9340Lim(), tSource, tInst);
            List<string> tBoxes = WithDialogs(() => cFileHandle.ConvertToESALim(), Path.Combine(tInst, "ESA1.LIM"), tBack, "OK");

            Assert.Equal(new[] { "OK!" }, tBoxes);
            string[] tLines = File.ReadAllLines(Path.Combine(tBack, "ESA1.LIM"));
            Assert.Equal(tData, tLines.SkipWhile(l => l != "[DATA]").Skip(1).ToArray());

            // Relative points are offsets in MHz from the 1500 MHz centre.
            string tRelative = Path.Combine(_Dir, "ESA2.LIM");
            File.WriteAllText(tRelative, "[DESCRIPTION]\r\ntest\r\n[HEADER]\r\nFrequency Interpolation=LIN\r\n" +
                "Amplitude Interpolation=LOG\r\nDomain=FREQ\r\nMode=RELATIVE\r\n[DATA]\r\n-100.000000\t-50.00\t100.000000\t-50.00");
            WithDialogs(() => cFileHandle.ConvertToN9340Lim(), tRelative, tInst);
            using (BinaryReader tReader = new BinaryReader(File.OpenRead(Path.Combine(tInst, "ESA2.LIM"))))
            {
                tReader.BaseStream.Position = 26;
                // The two doubles from offset 26 average to 1500e6, the centre that the symmetric
                // -100 and +100 MHz points were placed around.
                Assert.Equal(1500e6, (tReader.ReadDouble() + tReader.ReadDouble()) / 2);
            }
        }

        [Fact]
        public void ExportCsvWritesIntoChosenFolder()
        {
            string tDat = MakeDat("T1.DAT");
            string tOut = Directory.CreateDirectory(Path.Combine(_Dir, "csv")).FullName;

            // After the file and the output folder, "No" answers the Notice box and "OK" answers
            // the Information box.
            List<string> tBoxes = WithDialogs(() => cFileHandle.ConvertDATs2CSVs(), tDat, tOut, "No", "OK");

            // The captions are compared exactly, including the full-width mark.
            Assert.Equal(new[] { "Notice", "Information！" }, tBoxes);
            string tCsv = File.ReadAllText(Path.Combine(tOut, "T1.CSV"));
            Assert.Contains("-20", tCsv);

            // An eye diagram with all of its 100 rows of 41 bytes, through the demod filter.
            string tEye = Path.Combine(_Dir, "EYE.AKE");
            // The eye file is built by hand: the date, the sign, the AKE mark in ten ASCII bytes,
            // then at 0x400 an int of 4100 (100 × 41) followed by that many zero bytes.
            using (BinaryWriter tBW = new BinaryWriter(File.Create(tEye)))
            {
                tBW.Write(_Date);
                cFileHandle.WriteSign(tBW);
                tBW.Write(System.Text.Encoding.ASCII.GetBytes("AKE\0\0\0\0\0\0\0"));
                tBW.Seek(0x400, SeekOrigin.Begin);
                tBW.Write(100 * 41);
                tBW.Write(new byte[100 * 41]);
            }
            cFileHandle.WriteCheckSum(tEye);
            // oldFileType is a private static that the file dialog follows; DEM lets the .AKE file
            // be picked. It is set to 1 afterwards because the static outlives this test.
            FieldInfo tFilter = typeof(cFileHandle).GetField("oldFileType", BindingFlags.NonPublic | BindingFlags.Static);
            tFilter.SetValue(null, (int)eFileType.DEM);
            // This time "Yes" answers the Notice box.
            tBoxes = WithDialogs(() => cFileHandle.ConvertDATs2CSVs(), tEye, tOut, "Yes", "OK");
            tFilter.SetValue(null, 1);

            Assert.Equal(new[] { "Notice", "Information！" }, tBoxes);
            Assert.Contains("ASK Error", File.ReadAllText(Path.Combine(tOut, "EYE.CSV")));
        }
    }
}
