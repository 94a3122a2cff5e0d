/*
 * Exercises the spectrogram monitor cSpecMonitor both live against the instrument process and
 * through saved .SPE files, and draws its waterfall, cSpecMonitorTrace, on plain bitmaps. In live
 * tests the monitor's own thread keeps adding frames to the cSPEPara handed back through ref. The
 * tests wait on frameCount, take the comm lock with Hold before reading or saving frames, and
 * release it with ExitMonitorComm. Read loads a saved file through a monitor in file mode. Each
 * live monitor is stopped and disposed in finally.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Agilent.N9340B.STK;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The live spectrogram monitor against the instrument stand-in. The stand-in sweeps 0..3 GHz
    /// (461 points, 1 MHz RBW) with a -20 dBm carrier at 1 GHz (point 153) and -55 dBm at 2 GHz
    /// (point 307) over a noise floor near -90 dBm.
    /// </summary>
    public class SpecMonitorTests
    {
        /// <summary>
        /// The constructor fills tSpe and tMarkers through ref, and the tests keep reading those
        /// objects while the monitor updates them.
        /// </summary>
        static cSpecMonitor Open(StandIn s, out cSPEPara tSpe, out cSPEMarker[] tMarkers)
        {
            cInstrumentPara tSp = null;
            tSpe = null;
            tMarkers = null;
            cSpecMonitor tMon = new cSpecMonitor(true, s.Resource, ref tSp, ref tSpe, ref tMarkers, "", ":MEAS:SPEC:");
            tMon.ViewType = eSpecViewType.SpecAndTrace;
            tMon.DisplayRect = new Rectangle(0, 0, 1100, 676);
            return tMon;
        }

        static void Close(cSpecMonitor tMon)
        {
            // StopThread comes first, so the monitor thread is no longer running when the monitor
            // is disposed.
            tMon.StopThread();
            tMon.Dispose();
        }

        /// <summary>
        /// Takes the monitor's comm lock, so no frame is added meanwhile. The monitor thread takes
        /// the lock back at once, so one try can miss it.
        /// </summary>
        static void Hold(cSpecMonitor tMon)
        {
            // Tries up to 20 times with no pause, and the assertion fails if every try misses. On
            // success the caller holds the lock and must call ExitMonitorComm.
            int i = 0;
            while (i < 20 && !tMon.TryMonitorComm())
            {
                i++;
            }
            Assert.True(i < 20);
        }

        static void WaitFor(Func<bool> tCondition, int tSeconds)
        {
            Stopwatch tWatch = Stopwatch.StartNew();
            // Polls every 100 ms until tSeconds have passed, then checks once more, so a condition
            // met just at the deadline still passes.
            while (!tCondition() && tWatch.Elapsed.TotalSeconds < tSeconds)
            {
                Thread.Sleep(100);
            }
            Assert.True(tCondition());
        }

        static cSPEPara Read(string tPath)
        {
            cInstrumentPara tSp = null;
            cSPEPara tSpe = null;
            cSPEMarker[] tMarkers = null;
            // With false and an empty resource, the monitor reads tPath. It is disposed at once,
            // and only the cSPEPara it filled is kept.
            new cSpecMonitor(false, "", ref tSp, ref tSpe, ref tMarkers, tPath, "").Dispose();
            return tSpe;
        }

        /// <summary>
        /// A waterfall of plain frames drawn in red, scrolled to its newest frame.
        /// </summary>
        static cSpecMonitorTrace Waterfall(int tFrames, Rectangle tRect)
        {
            // The frames are default cSPEFramePara objects, and frameCount is raised alongside the
            // list so the two agree.
            cSPEPara tSpe = new cSPEPara();
            for (int i = 0; i < tFrames; i++)
            {
                tSpe.frame.Add(new cSPEFramePara());
                tSpe.frameCount++;
            }
            // All 100 colour entries are red, so every painted waterfall cell reads as red
            // whatever its level.
            Color[] tColors = new Color[100];
            for (int i = 0; i < 100; i++)
            {
                tColors[i] = Color.Red;
            }
            cSpecMonitorTrace tTrace = new cSpecMonitorTrace(Color.Yellow, 0);
            tTrace.ColorTable = tColors;
            tTrace.Bland = false;
            tTrace.ViewType = eSpecViewType.SpecOnly;
            // AdjustPointsList lays the frames out with tRect passed for both areas and two
            // default markers. LastDispFrameIndex then points at the newest frame.
            tTrace.AdjustPointsList(tRect, tRect, ref tSpe, new cSPEMarker[] { new cSPEMarker(), new cSPEMarker() });
            tTrace.LastDispFrameIndex = tFrames - 1;
            return tTrace;
        }

        [Fact]
        public void WaterfallWithMoreFramesThanRowsStaysInsideItsArea()
        {
            // 40 frames in an area 20 pixels high gives more frames than rows, so drawing must
            // stay within rows 10 to 29.
            Rectangle tRect = new Rectangle(10, 10, 50, 20);
            cSpecMonitorTrace tTrace = Waterfall(40, tRect);
            using (Bitmap tBmp = new Bitmap(100, 100))
            using (Graphics tCanvas = Graphics.FromImage(tBmp))
            {
                tCanvas.Clear(Color.White);
                // OnPaint reports through its bool result whether painting succeeded.
                Assert.True(tTrace.OnPaint(tCanvas));
                // Red at the top row and at Bottom - 1 (row 29) shows the area is filled to both
                // edges. White at row 9 shows nothing spilled above it.
                Assert.Equal(Color.Red.ToArgb(), tBmp.GetPixel(30, tRect.Top).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), tBmp.GetPixel(30, tRect.Bottom - 1).ToArgb());
                Assert.Equal(Color.White.ToArgb(), tBmp.GetPixel(30, tRect.Top - 1).ToArgb());
            }
        }

        [Fact]
        public void WaterfallPaintsWhileItsFramesAreRebuilt()
        {
            // 300 frames in an area 200 pixels high.
            cSpecMonitorTrace tTrace = Waterfall(300, new Rectangle(10, 10, 460, 200));
            // The monitor thread rebuilds the frame list for each new frame while the window paints.
            Thread tRebuild = new Thread(() =>
            {
                // For two seconds, this loop resets LastDispFrameIndex about every millisecond
                // while the test thread paints every 20 ms.
                Stopwatch tRun = Stopwatch.StartNew();
                while (tRun.Elapsed.TotalSeconds < 2)
                {
                    tTrace.LastDispFrameIndex = 299;
                    Thread.Sleep(1);
                }
            });
            tRebuild.Start();
            bool tPainted = true;
            using (Bitmap tBmp = new Bitmap(500, 250))
            using (Graphics tCanvas = Graphics.FromImage(tBmp))
            {
                // Painting stops at the first false from OnPaint or when the other thread ends,
                // and tPainted keeps the last result.
                while (tRebuild.IsAlive && tPainted)
                {
                    tPainted = tTrace.OnPaint(tCanvas);
                    Thread.Sleep(20);
                }
            }
            tRebuild.Join();
            Assert.True(tPainted);
        }

        [Fact]
        public void FramesGrowWithTheStandInTrace()
        {
            using (StandIn s = StandIn.Start())
            {
                cSPEPara tSpe;
                cSPEMarker[] tMarkers;
                cSpecMonitor tMon = Open(s, out tSpe, out tMarkers);
                try
                {
                    // The first frame may take up to 10 seconds, and two more must follow, so the
                    // monitor is adding frames steadily.
                    WaitFor(() => tSpe.frameCount >= 1, 10);
                    int tFirst = tSpe.frameCount;
                    WaitFor(() => tSpe.frameCount >= tFirst + 2, 10);

                    // No frame is added while the lock is held, so the last index and the list
                    // count agree while they are read.
                    Hold(tMon);
                    cSPEFramePara tFrame = (cSPEFramePara)tSpe.frame[tSpe.frameCount - 1];
                    Assert.Equal(tSpe.frameCount, tSpe.frame.Count);
                    // The lock is released before the value checks, which read only the frame
                    // object taken under it.
                    tMon.ExitMonitorComm();
                    Assert.Equal(0.0, tFrame.measPara.startFreq);
                    Assert.Equal(3.0e9, tFrame.measPara.freqSpan);
                    // The third argument rounds the comparison to one decimal place. Point 50 is
                    // expected in the noise floor.
                    Assert.Equal(-20.0, tFrame.measValue[153], 1);
                    Assert.Equal(-55.0, tFrame.measValue[307], 1);
                    Assert.InRange(tFrame.measValue[50], -100f, -80f);
                }
                finally
                {
                    Close(tMon);
                }
            }
        }

        [Fact]
        public void SavedFileReopensWithTheSameFrames()
        {
            string tPath = Path.Combine(Path.GetTempPath(), "spec-" + Guid.NewGuid().ToString("N") + ".SPE");
            using (StandIn s = StandIn.Start())
            {
                cSPEPara tSpe;
                cSPEMarker[] tMarkers;
                cSpecMonitor tMon = Open(s, out tSpe, out tMarkers);
                try
                {
                    WaitFor(() => tSpe.frameCount >= 3, 10);
                    Hold(tMon);
                    // Saving and cloning both happen under the lock, so the clone holds exactly
                    // the frames that were written.
                    tMon.SaveSPE(tPath);
                    cSPEPara tSaved = tSpe.Clone();
                    tMon.ExitMonitorComm();

                    // Every frame must match in measTime, span and each measValue.
                    cSPEPara tRead = Read(tPath);
                    Assert.Equal(tSaved.frameCount, tRead.frameCount);
                    for (int i = 0; i < tSaved.frameCount; i++)
                    {
                        cSPEFramePara tA = (cSPEFramePara)tSaved.frame[i];
                        cSPEFramePara tB = (cSPEFramePara)tRead.frame[i];
                        Assert.Equal(tA.measTime, tB.measTime);
                        Assert.Equal(tA.measPara.freqSpan, tB.measPara.freqSpan);
                        Assert.Equal(tA.measValue, tB.measValue);
                    }
                }
                finally
                {
                    Close(tMon);
                    File.Delete(tPath);
                }
            }
        }

        [Fact]
        public void AutoSaveByFrameCountWritesItsFile()
        {
            string tDir = Path.Combine(Path.GetTempPath(), "spec-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tDir);
            // The monitor joins folder and name with '\'; without MONO_IOMAP that stays in the name.
            string[] tNames = { Path.Combine(tDir, "auto_0.SPE"), tDir + "\\auto_0.SPE" };
            using (StandIn s = StandIn.Start())
            {
                cSPEPara tSpe;
                cSPEMarker[] tMarkers;
                cSpecMonitor tMon = Open(s, out tSpe, out tMarkers);
                try
                {
                    // The expected name auto_0.SPE is the given name with _0 and the .SPE
                    // extension added.
                    cSPESaveFilePara tPara = new cSPESaveFilePara();
                    tPara.autoSaveFlag = true;
                    tPara.autoSaveType = eSaveType.FrameNumSave;
                    tPara.frameNum = 3;
                    tPara.filePath = tDir;
                    tPara.fileName = "auto";
                    // Assigning SaveFilePara to the running monitor turns auto-save on.
                    tMon.SaveFilePara = tPara;

                    WaitFor(() => File.Exists(tNames[0]) || File.Exists(tNames[1]), 20);
                    // The monitor starts over once the file is written.
                    WaitFor(() => tSpe.frameCount < 3, 5);
                    cSPEPara tRead = Read(File.Exists(tNames[0]) ? tNames[0] : tNames[1]);
                    // The test accepts a saved count of either 3 or 4.
                    Assert.InRange(tRead.frameCount, 3, 4);
                }
                finally
                {
                    Close(tMon);
                    // Only the backslash name is deleted by name here. Directory.Delete with true
                    // removes the folder and any file still inside it.
                    File.Delete(tNames[1]);
                    Directory.Delete(tDir, true);
                }
            }
        }

        [Fact]
        public void MarkerPeakOverAllFramesFindsTheCarrier()
        {
            using (StandIn s = StandIn.Start())
            {
                cSPEPara tSpe;
                cSPEMarker[] tMarkers;
                cSpecMonitor tMon = Open(s, out tSpe, out tMarkers);
                try
                {
                    WaitFor(() => tSpe.frameCount >= 3, 10);
                    Hold(tMon);
                    // Marker 0 is switched on before the peak search over all frames.
                    tMon.SetMarkState(0, 1);
                    tMon.SetMarkSpecPeak(0);
                    tMon.ExitMonitorComm();

                    // The window is one point step, 3e9/460 ≈ 6.52 MHz, on either side of 1 GHz,
                    // because the carrier sits on point 153 at about 997.8 MHz.
                    Assert.InRange(tMarkers[0].freq, 1.0e9 - 3.0e9 / 460, 1.0e9 + 3.0e9 / 460);
                    Assert.Equal(-20.0, tMarkers[0].value, 1);
                }
                finally
                {
                    Close(tMon);
                }
            }
        }
    }
}
