/*
 * Builds small binary instrument files byte by byte, reads each back through cDATFile as a chosen
 * file type, exports it to CSV and checks single cells of the output. A last test checks
 * CARRAYQUEUE ordering. Export zero-fills the file to the given size and writes the common header
 * at offset 0. It then hands the writer to the test's callback, which seeks to absolute offsets
 * through At and Sys, so every byte the callback skips stays zero. After and Below then find
 * values in the CSV, either by a label cell or by the line that heads a table.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Agilent.N9340B.STK;
using Xunit;

namespace App.Tests
{
    public class DATFileTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, and the
        /// Guid keeps repeated or parallel runs from sharing files.
        /// </summary>
        readonly string _Dir = Path.Combine(Path.GetTempPath(), "DATFileTests-" + Guid.NewGuid().ToString("N"));

        public DATFileTests()
        {
            Directory.CreateDirectory(_Dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes the .CSV that Export writes next to each input
            // file.
            Directory.Delete(_Dir, true);
        }

        /// <summary>
        /// Writes a zero-filled file of tSize bytes with the common header (notes/files.md §3.1; the readers
        /// check no checksum), lets tBody fill in the body at absolute offsets, reads it back as tType,
        /// exports it with header information and returns the CSV lines.
        /// </summary>
        string[] Export(string tName, eFileType tType, int tSize, Action<BinaryWriter> tBody)
        {
            string tPath = Path.Combine(_Dir, tName);
            using (BinaryWriter tBW = new BinaryWriter(File.Create(tPath)))
            {
                // Writing tSize zero bytes first fixes the file length and zeroes every field the
                // test leaves unset; the rewind lets the header overwrite the start.
                tBW.Write(new byte[tSize]);
                tBW.Seek(0, SeekOrigin.Begin);
                // The three header writes follow each other from the current position, so their
                // order decides where each lands.
                cFileHandle.WriteSaveDate(tBW);
                cFileHandle.WriteSign(tBW);
                cFileHandle.WriteFileMark(tBW, tType);
                tBody(tBW);
            }
            // The CSV is compared as text, so reading and export run under the invariant culture:
            // "-12.50" keeps its '.', and a comma decimal separator would also break the
            // Split(',') in After.
            CultureInfo tCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                cDATFile tFile = new cDATFile();
                Assert.True(tFile.ReadDataFromFile(tPath, tType));
                Assert.True(tFile.ExportDataCSV(tPath + ".CSV", tType, true));
            }
            finally
            {
                // This is restored in finally so a failed assertion doesn't leave the test thread
                // on the invariant culture.
                Thread.CurrentThread.CurrentCulture = tCulture;
            }
            return File.ReadAllLines(tPath + ".CSV");
        }

        /// <summary>
        /// Returning the writer lets a write be chained onto the seek, as in At(b,
        /// 0xD00).Write(1e9).
        /// </summary>
        static BinaryWriter At(BinaryWriter tBW, int tPos)
        {
            tBW.Seek(tPos, SeekOrigin.Begin);
            return tBW;
        }

        /// <summary>
        /// System block (§3.2; tShift 1 for DAT): ref level, span, start and stop frequency, trace modes.
        /// </summary>
        static void Sys(BinaryWriter tBW, int tShift, double tRef, double tStart, double tSpan, params byte[] tModes)
        {
            // tShift moves the whole block: DAT passes 1, so ref level lands at 0x105 and span at
            // 0x125. Start and stop are written straight after span, 8 bytes apart; for example,
            // start 1e9 and span 4.6e6 give a stop of 1.0046e9.
            At(tBW, 0x104 + tShift).Write(tRef);
            At(tBW, 0x124 + tShift).Write(tSpan);
            tBW.Write(tStart);
            tBW.Write(tStart + tSpan);
            // There is one mode byte per trace, 9 bytes apart from 0x300, in trace order.
            for (int i = 0; i < tModes.Length; i++)
                At(tBW, 0x300 + 9 * i).Write(tModes[i]);
        }

        /// <summary>
        /// The cell right after the first cell equal to tLabel.
        /// </summary>
        static string After(string[] tLines, string tLabel)
        {
            // Contains on the split row is an exact cell match, and First throws when no row has
            // the label, which fails the test; IndexOf then finds that cell in the same row.
            string[] tCells = tLines.Select(l => l.Split(',')).First(c => c.Contains(tLabel));
            return tCells[Array.IndexOf(tCells, tLabel) + 1];
        }

        static string[] Below(string[] tLines, string tStart)
        {
            // Returns every line after the first one starting with tStart, so [0] is the first
            // data row of that table; a missing heading gives an empty array.
            return tLines.SkipWhile(l => !l.StartsWith(tStart)).Skip(1).ToArray();
        }

        [Fact]
        public void DatExportsRefLevelAndSkipsBlankTracesInTheFile()
        {
            // Trace 1 is blank, so the first record at 0xD00 is trace 2's.
            string[] tCsv = Export("T.DAT", eFileType.DAT, 0xD00 + 6454, b =>
            {
                // Only trace 2's mode byte is 0 and the others are 4, so the one record written
                // lands in trace 2's columns below.
                Sys(b, 1, -12.5, 0, 0, 4, 0, 4, 4);
                // A record is a double frequency followed by a float level; only the first record
                // is filled in.
                At(b, 0xD00).Write(1e9);
                b.Write(-20.25f);
            });
            Assert.Equal("-12.50", After(tCsv, "Ref Level"));
            // Traces take X/Y column pairs: two empty cells for trace 1, then trace 2's 1e9 and
            // its level with four decimals.
            Assert.Equal(",,1000000000,-20.2500,,,,,", Below(tCsv, "Trace1 X")[0]);
        }

        [Fact]
        public void ObwWithoutKeyTakesBandwidthFromSpan()
        {
            string[] tCsv = Export("T.OBW", eFileType.OBW, 0x400 + 2766, b =>
            {
                // tShift is 0 here, start is 1e9 and span is 4.6e6, and only trace 1's mode byte
                // is 0.
                Sys(b, 0, -30, 1e9, 4.6e6, 0, 4, 4, 4);
                // Two ushorts and a byte are written in sequence from 0x200, followed by the 99
                // and -26 floats that the Method row reports as 99.00 and -26.00.
                At(b, 0x200).Write((ushort)100);
                b.Write((ushort)330);
                b.Write((byte)1);
                b.Write(99f);
                b.Write(-26f);
                At(b, 0x408).Write(-40.5f);
            });
            Assert.Equal("-30.00", After(tCsv, "Ref Level"));
            Assert.Contains("Method,dBc,,Percent(%),99.00,,dBc,-26.00,", tCsv);
            // With no key, the occupied bandwidth comes from the span: 4.6e6 / 2 = 2300000, and
            // the centroid is shown as "--".
            Assert.Contains(",,,Occupied Bandwidth,2300000,,Bandwidth Centroid,--,", tCsv);
            // Row [1] is the second point: its frequency is start plus one step of span/460 (4.6e6
            // / 460 = 10000), and it carries the -40.5 written at 0x408.
            Assert.Equal("1000010000,-40.5000,,,,,,,", Below(tCsv, "Trace1 X")[1]);
        }

        [Fact]
        public void SemEstimatesPeaksWithoutKeyAndCentresTheTraceOnTheCarrier()
        {
            string[] tCsv = Export("T.SEM", eFileType.SEM, 0x400 + 2766, b =>
            {
                // The carrier goes at 0x107, and the 3.84e6 and 3e6 written after it come back as
                // Chan Int Bw and Chan Span.
                At(b, 0x107).Write(1e9);
                b.Write(3.84e6);
                b.Write(3e6);
                // Two more frequencies, 2e6 and 4e6, are written from 0x13D.
                At(b, 0x133 + 10).Write(2e6);
                b.Write(4e6);
                At(b, 0x402).Write(-50.5f);
            });
            Assert.Contains("Chan Int Bw,3840000,Chan Span,3000000,Center Freq,1000000000,Meas Type,Total Pwr Ref,", tCsv);
            // No peak data is written, yet both peaks come out 3 MHz on either side of the 1 GHz
            // carrier.
            Assert.Equal("997000000", After(tCsv, "Lower Peak Freq"));
            Assert.Equal("1003000000", After(tCsv, "Upper Peak Freq"));
            // The span is twice the widest stop frequency (8 MHz) around the carrier.
            Assert.Equal("996000000,-50.5000,,,,,,,", Below(tCsv, "Trace1 X")[0]);
        }

        [Fact]
        public void SpeExportsEachFrameAndSkipsThePadByteAfterItsTime()
        {
            // 0x04D2 at 0x400: every frame has a pad byte after its time stamp.
            string[] tCsv = Export("T.SPE", eFileType.SPE, 0x402 + 2 * 1876, b =>
            {
                Sys(b, 0, -10, 0, 0);
                // This short is what the export reports as Frame Count.
                At(b, 0x25E).Write((short)2);
                At(b, 0x400).Write((ushort)0x04D2);
                // Each frame is three doubles (relative time, start, span), a u16 year, five time
                // bytes plus the pad byte, and a level, after which 460 floats are skipped: 24 + 2
                // + 6 + 4 + 1840 = 1876 bytes, the per-frame size used for the file length.
                for (int i = 0; i < 2; i++)
                {
                    b.Write(1.5 * i);
                    b.Write(1e9);
                    b.Write(1e6);
                    b.Write((ushort)0x2024);
                    b.Write(new byte[] { 0x03, 0x23, 0x17, 0x22, 0x14, 0 });
                    b.Write(-60.25f - i);
                    // Seeking past the remaining levels leaves them at zero, which appears as 0.00
                    // after the first level.
                    b.Seek(460 * 4, SeekOrigin.Current);
                }
            });
            Assert.Equal("-10.00", After(tCsv, "Ref Level"));
            Assert.Equal("2", After(tCsv, "Frame Count"));
            // Frame #2 is the one written with i = 1: relative time 1.5 and stop 1e9 + 1e6 =
            // 1001000000.
            Assert.StartsWith("Frame Num:,#2,Measured Time,17:22:14 3.23.2024,Relative Meaured Time:,1.500,"
                + "Start Frequency:,1000000000,Stop Frequency:,1001000000,", tCsv.Single(l => l.StartsWith("Frame Num:,#2,")));
            // The first level of frame 2 is -60.25 - 1 = -61.25.
            Assert.StartsWith("-61.25,0.00,", Below(tCsv, "Frame Num:,#2,")[0]);
        }

        [Fact]
        public void AkyExportsAskResultsAndSymbols()
        {
            // The file is 0x400 + 12 bytes long, so it holds exactly the three floats written from
            // 0x400, read and exported as eFileType.DEM.
            string[] tCsv = Export("T.AKY", eFileType.DEM, 0x400 + 12, b =>
            {
                At(b, 0x212).Write((ushort)3);
                At(b, 0x248).Write(433.92e6);
                At(b, 0x258).Write(-7.5f);
                At(b, 0x270).Write(2.5f);
                At(b, 0x400).Write(3f);
                b.Write(1f);
                b.Write(2f);
            });
            Assert.Equal("433920000", After(tCsv, "Carrier Frequency"));
            Assert.Equal("-7.50", After(tCsv, "Carrier Power"));
            Assert.Equal("2.50", After(tCsv, "ASK Error"));
            // Below returns all remaining lines, so the exact array also shows that nothing
            // follows the three symbols.
            Assert.Equal(new[] { "3,,,,,,", "1,,,,,,", "2,,,,,," }, Below(tCsv, "Meas Data:"));
        }

        [Fact]
        public void CrtListsPointsUpToTheEndMark()
        {
            string[] tCsv = Export("T.CRT", eFileType.CRT, 6996, b =>
            {
                At(b, 0x214).Write(5f);
                At(b, 0x24A).Write(0.25);
                // Levels start at 596, and the -1000.0 after the second level marks the end, so
                // only two rows are exported.
                At(b, 596).Write(-3.25);
                b.Write(-4.0);
                b.Write(-1000.0);
                // Times start at 3796, which is 3200 bytes after the levels, and pair up with the
                // levels in order: 0.5 with -3.25 and 1.0 with -4.0.
                At(b, 3796).Write(0.5);
                b.Write(1.0);
            });
            Assert.Equal("5.00", After(tCsv, "Upper Limit"));
            // The Measure Interval double is exported with six decimals, while Upper Limit uses
            // two.
            Assert.Equal("0.250000", After(tCsv, "Measure Interval"));
            Assert.Equal(new[] { "0.500,-3.2500,,,,,,,", "1.000,-4.0000,,,,,,," }, Below(tCsv, "<Time>"));
        }

        [Fact]
        public void QueueKeepsOrderAndDropsWhileNotInsertable()
        {
            // An Insert made while Insertable is false is dropped; Get returns items first in,
            // first out, and null once the queue is empty.
            CARRAYQUEUE tQueue = new CARRAYQUEUE();
            tQueue.Insert("A");
            tQueue.Insertable = false;
            tQueue.Insert("X");
            tQueue.Insertable = true;
            tQueue.Insert("B");
            Assert.Equal("A", tQueue.Get());
            Assert.Equal("B", tQueue.Get());
            Assert.Null(tQueue.Get());
        }
    }
}
