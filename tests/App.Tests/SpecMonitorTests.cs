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
            tMon.StopThread();
            tMon.Dispose();
        }

        /// <summary>
        /// Takes the monitor's comm lock, so no frame is added meanwhile. The monitor thread takes
        /// the lock back at once, so one try can miss it.
        /// </summary>
        static void Hold(cSpecMonitor tMon)
        {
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
            new cSpecMonitor(false, "", ref tSp, ref tSpe, ref tMarkers, tPath, "").Dispose();
            return tSpe;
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
                    WaitFor(() => tSpe.frameCount >= 1, 10);
                    int tFirst = tSpe.frameCount;
                    WaitFor(() => tSpe.frameCount >= tFirst + 2, 10);

                    Hold(tMon);
                    cSPEFramePara tFrame = (cSPEFramePara)tSpe.frame[tSpe.frameCount - 1];
                    Assert.Equal(tSpe.frameCount, tSpe.frame.Count);
                    tMon.ExitMonitorComm();
                    Assert.Equal(0.0, tFrame.measPara.startFreq);
                    Assert.Equal(3.0e9, tFrame.measPara.freqSpan);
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
                    tMon.SaveSPE(tPath);
                    cSPEPara tSaved = tSpe.Clone();
                    tMon.ExitMonitorComm();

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
                    cSPESaveFilePara tPara = new cSPESaveFilePara();
                    tPara.autoSaveFlag = true;
                    tPara.autoSaveType = eSaveType.FrameNumSave;
                    tPara.frameNum = 3;
                    tPara.filePath = tDir;
                    tPara.fileName = "auto";
                    tMon.SaveFilePara = tPara;

                    WaitFor(() => File.Exists(tNames[0]) || File.Exists(tNames[1]), 20);
                    // The monitor starts over once the file is written.
                    WaitFor(() => tSpe.frameCount < 3, 5);
                    cSPEPara tRead = Read(File.Exists(tNames[0]) ? tNames[0] : tNames[1]);
                    Assert.InRange(tRead.frameCount, 3, 4);
                }
                finally
                {
                    Close(tMon);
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
                    tMon.SetMarkState(0, 1);
                    tMon.SetMarkSpecPeak(0);
                    tMon.ExitMonitorComm();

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
