/*
 * Reads binary instrument save files into the parameter objects and buffers held as fields, writes
 * that state out as comma-separated text, and converts limit-mask data between a binary layout and
 * a tab-delimited text layout. ReadDataFromFile opens the file and picks readers by file type and,
 * for DEM files, by extension. Each reader seeks to a fixed byte offset (256, 512, 768, 1024, 1280
 * or 3328) and reads little-endian fields in a set order. ExportDataCSV is meant to follow a
 * successful read: it rebuilds a shared static DataTable through the Store helpers, which append
 * rows through a row index and a column cursor, then writes every cell followed by a comma. The
 * four limit methods share _N9340LimPara, so a read in one layout can be followed by a write in
 * the other.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Data;
using Agilent.N9340B.UserLib;
using System.Drawing;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// One instance holds the state of one loaded file: the read methods fill the fields below, and
    /// the Store methods and limit writers only read them back, so an export reflects whatever the
    /// most recent reads left behind.
    /// </summary>
    public class cDATFile
    {
        /// <summary>
        /// Compared with the first ushort of the spectrogram frame block; when it matches, that
        /// ushort is consumed and every frame then carries one extra byte after its seconds field.
        /// </summary>
        private const short PATCH_FAILEDFLAG = 1234;
        /// <summary>
        /// Number of points in a DEM wave record; it sizes _OridataArray and _YpointArray, so an
        /// AFSK symbol count above it cannot be stored.
        /// </summary>
        private const int _DEMDISPPOINTX = 400;
        /// <summary>
        /// _EYEMAXTRACENUM bounds the rows of _EyeData, and _EYEMAXPOINTNUM is the byte length of
        /// one eye trace, used to split the stored byte total into traces.
        /// </summary>
        private const int _EYEMAXTRACENUM = 100;
        private const int _EYEMAXPOINTNUM = 41; 
        /// <summary>
        /// Length of both power-meter buffers; readPowParaDataFromFile reads exactly this many
        /// doubles into each, and StorePowData scans at most this many.
        /// </summary>
        private const int _POWPOINTBUFSIZE = 400;
        /// <summary>
        /// Slot counts for traces and markers. The export code addresses traces 0 to 3 by literal
        /// index, so it relies on there being four traces.
        /// </summary>
        private const int _TRACEN_NUM = 4;
        private const int _MARKER_NUM = 6;

        /// <summary>
        /// Trace data and trace settings are parallel arrays indexed by trace number; the
        /// constructor fills every slot, so the readers never meet a null entry.
        /// </summary>
        cTraceDatas[] _Traces = new cTraceDatas[_TRACEN_NUM];
        cTracePara[] _TrcPara = new cTracePara[_TRACEN_NUM];
        /// <summary>
        /// Marker values and marker flags, likewise parallel by marker number and filled together
        /// by readSysParaFromFile.
        /// </summary>
        cMarkerData[] _Markers = new cMarkerData[_MARKER_NUM];
        cMarkerPara[] _MkrPara = new cMarkerPara[_MARKER_NUM];
        /// <summary>
        /// Sweep settings read by readSysParaFromFile or derived by readSEMDataFromFile; trace X
        /// values and the OBW fallback bandwidth are computed from its Span and StartFreq, so it
        /// has to be filled before those steps run.
        /// </summary>
        cInstrumentPara _SpePara = new cInstrumentPara();
        /// <summary>
        /// One parameter object per measurement type; readMeasParaFromFile fills only the one
        /// matching the file type, and the rest keep their constructed values.
        /// </summary>
        cChannelPowerPara _ChpPara = new cChannelPowerPara();
        cACPRPara _AcprPara = new cACPRPara();
        cOBWPara _ObwPara = new cOBWPara();
        cFSMPara _FsmPara = new cFSMPara();
        cSEMPara _SemPara = new cSEMPara();
        cSPEPara _SpectrogramPara = new cSPEPara();
        cTGNPara _TGPara = new cTGNPara();

        /// <summary>
        /// Set from the file extension in ReadDataFromFile. It steers both readDEMDataFromFile and
        /// the DEM export, and it keeps its previous value when the extension matches none of the
        /// listed cases.
        /// </summary>
        eDEMFileType _DemFileType;
        eAFSKType _AFSKType;
        eAFMType _AFMType;

        /// <summary>
        /// Demodulation settings and results, filled from offset 512 by readDEMParaFromFile; the
        /// AFSK object also supplies S_U16MeasLength, which bounds the symbol data.
        /// </summary>
        cAFMPara _AFMPara = new cAFMPara();
        cAFSKPara _AFSKPara = new cAFSKPara();
        /// <summary>
        /// Power-meter settings read from CRT files; StorePowPara prints them.
        /// </summary>
        cPowPara _PowPara = new cPowPara();

        /// <summary>
        /// DEM sample buffers: AFM files fill both with 400 pairs, AFSK wave and error files fill
        /// only _YpointArray, and symbol files fill the first S_U16MeasLength entries of
        /// _OridataArray.
        /// </summary>
        float[] _OridataArray = new float[_DEMDISPPOINTX];
        ushort[] _YpointArray = new ushort[_DEMDISPPOINTX];
        /// <summary>
        /// Eye-diagram bytes, one row per trace; only the first _EyeTraceCount rows come from the
        /// most recent eye read.
        /// </summary>
        byte[,] _EyeData = new byte[_EYEMAXTRACENUM, _EYEMAXPOINTNUM];
        int _EyeTraceCount;
        /// <summary>
        /// Power-meter samples and their times, read in full from CRT files; StorePowData stops at
        /// the first sample equal to -1000.
        /// </summary>
        double[] _PowPointBuf = new double[_POWPOINTBUFSIZE];
        double[] _PowTimeBuf = new double[_POWPOINTBUFSIZE];

        /// <summary>
        /// Path passed to ReadDataFromFile, printed in the "File:" row of every export header.
        /// </summary>
        string OriginalFileName;

        /// <summary>
        /// Limit-mask state shared by the four limit methods; readN9340Lim and readESALim add
        /// points to its MSKPointList without clearing it first.
        /// </summary>
        cN9340LimPara _N9340LimPara = new cN9340LimPara();

        /// <summary>
        /// The export state is static, so every instance shares it. tDT collects rows, tIndex is
        /// the last row added (-1 when empty), tColIndex is the next column for the addItem and
        /// addData helpers, and ColumnsCount is the table width. ExportDataCSV resets tDT and
        /// tIndex before each export.
        /// </summary>
        private static DataTable tDT;
        private static int tIndex;
        private static int tColIndex = 0;
        private static int ColumnsCount = 0;

        /// <summary>
        /// Creates every trace and marker object and marks all four traces BLANK. A file type whose
        /// reader never sets the trace modes (SEM sets only trace 0) therefore leaves the other
        /// traces unread and empty in the export.
        /// </summary>
        public cDATFile()
        {
            for (int i = 0; i < _TRACEN_NUM; i++)
            {
                _TrcPara[i] = new cTracePara();
                _TrcPara[i]._TraceMode = (byte)eTraceModes.BLANK;
                _Traces[i] = new cTraceDatas();
            }

            for (int i = 0; i < _MARKER_NUM; i++)
            {
                _MkrPara[i] = new cMarkerPara();
                _Markers[i] = new cMarkerData();
            }
        }

        /// <summary>
        /// Picks the layout reader from _fileType, and for DEM files also from the file extension,
        /// in any case. Any exception from open or read is reported to the user and turned into a
        /// false result.
        /// </summary>
        public bool ReadDataFromFile(String tFilePath, eFileType _fileType)
        {
            BinaryReader tBR = null;
            String[] tPathParts;
            try
            {
                // FileShare.None makes any other attempt to open the file fail while it is being
                // read. The path is upper-cased and split on '.', so the last part is the
                // extension, matched without regard to case; a path with no dot yields the whole
                // path as that part.
                tBR = new BinaryReader(new FileStream(tFilePath, FileMode.Open, FileAccess.Read, FileShare.None));
                tPathParts = tFilePath.ToUpper().Split('.');
                // Stored before any reading, so it is set even when the read later fails.
                OriginalFileName = tFilePath;

                // The readers run in a fixed order because each seeks to its own absolute offset
                // and later steps use earlier results: trace or DEM data reading depends on trace
                // modes, Span and AFSK lengths loaded by the parameter readers.
                if (_fileType == eFileType.SEM)
                {
                    readSEMDataFromFile(tBR);
                }
                else if (_fileType == eFileType.DEM)
                {
                    // AMD and FMD use the AFM parameter layout; every other DEM extension, listed
                    // below or not, is read with the AFSK layout.
                    if (tPathParts[tPathParts.Length - 1] == "AMD" || tPathParts[tPathParts.Length - 1] == "FMD")
                    {
                        readDEMParaFromFile(eDEMFileType.AFM, tBR);
                    }
                    else
                    {
                        readDEMParaFromFile(eDEMFileType.AFSK, tBR);
                    }                
                }
                else if (_fileType == eFileType.CRT)
                {
                    // Power-meter files hold settings and sample buffers only, so the method
                    // closes the reader and returns here instead of reaching the trace reader
                    // below.
                    readPowParaDataFromFile(tBR);
                    tBR.Close();
                    return true;
                }
                else 
                {
                    // readSysParaFromFile has to come first: readMeasParaFromFile's OBW fallback
                    // uses the Span it loads, and readTraceDataFromFile uses the trace modes and
                    // frequencies it sets.
                    readSysParaFromFile(tBR, _fileType);
                    readMeasParaFromFile(tBR, _fileType);
                }

                if (_fileType == eFileType.DEM)
                {
                    // The extension picks both the data layout and the modulation type. Example:
                    // "RUN.FKE" splits to a last part of FKE, giving AFSK_EYE with FSK. An
                    // extension not listed leaves _DemFileType and both type fields as they were
                    // before this call.
                    switch (tPathParts[tPathParts.Length - 1])
                    {
                        case "AMD":
                            _AFMType = eAFMType.AM;
                            _DemFileType = eDEMFileType.AFM;
                            break;
                        case "FMD":
                            _AFMType = eAFMType.FM;
                            _DemFileType = eDEMFileType.AFM;
                            break;
                        case "AKD":
                            _DemFileType = eDEMFileType.AFSK_WAVE;
                            _AFSKType = eAFSKType.ASK;
                            break;
                        case "FKD":
                            _DemFileType = eDEMFileType.AFSK_WAVE;
                            _AFSKType = eAFSKType.FSK;
                            break;
                        case "AKY":
                            _DemFileType = eDEMFileType.AFSK_SYMBOL;
                            _AFSKType = eAFSKType.ASK;
                            break;
                        case "FKY":
                            _DemFileType = eDEMFileType.AFSK_SYMBOL;
                            _AFSKType = eAFSKType.FSK;
                            break;
                        case "AKE":
                            _DemFileType = eDEMFileType.AFSK_EYE;
                            _AFSKType = eAFSKType.ASK;
                            break;
                        case "FKE":
                            _DemFileType = eDEMFileType.AFSK_EYE;
                            _AFSKType = eAFSKType.FSK;
                            break;
                        case "AKR":
                            _DemFileType = eDEMFileType.AFSK_ERROR;
                            _AFSKType = eAFSKType.ASK;
                            break;
                        case "FKR":
                            _DemFileType = eDEMFileType.AFSK_ERROR;
                            _AFSKType = eAFSKType.FSK;
                            break;
                    }
                    readDEMDataFromFile(_DemFileType, tBR);
                }
                else
                {
                    // Every type that is neither DEM nor CRT, SEM included, reads trace points
                    // next.
                    readTraceDataFromFile(tBR, _fileType);
                }


                tBR.Close();
            }
            catch (Exception ex)
            {
                // Any exception ends up here, including end-of-stream from a short file and an
                // index error from a length stored in the file. The reader is closed, two message
                // boxes are shown and false is returned; fields filled before the failure keep
                // their new values.
                if (tBR != null)
                {
                    tBR.Close();
                }
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                MessageBox.Show("Open file fault,check again please.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the spectrum emission mask layout from offset 256: a 51-byte reference-channel
        /// block (five flag bytes, one ushort, five doubles, one float), one 66-byte block per
        /// offset band, then an optional key. It also derives the sweep span, so the trace reader
        /// that follows in ReadDataFromFile can compute X values.
        /// </summary>
        void readSEMDataFromFile(BinaryReader tBR)
        {
            tBR.BaseStream.Position = 256;
            _SemPara.avgFlag = tBR.ReadByte();
            _SemPara.swpTimeFlag = tBR.ReadByte();
            _SemPara.rbwFlag = tBR.ReadByte();
            _SemPara.totalPwrFlag = tBR.ReadByte();
            _SemPara.measType = tBR.ReadByte();
            _SemPara.avgNum = tBR.ReadUInt16();
            _SemPara.chanCf = tBR.ReadDouble();
            _SemPara.intBw = tBR.ReadDouble();
            _SemPara.spanBw = tBR.ReadDouble(); 
            _SemPara.sweTime = tBR.ReadDouble();
            _SemPara.rbw = tBR.ReadDouble(); 
            _SemPara.totalPwr = tBR.ReadSingle();

            // Offset blocks are read back to back, one per eOffBand value below TOTAL; each block
            // is eight flag bytes, a ushort, four doubles and six floats, and the offset array has
            // to hold that many entries.
            for (int n = 0; n < (int)eOffBand.TOTAL; n++)
            {
                _SemPara.offset[n].startFreqFlag = tBR.ReadByte();
                _SemPara.offset[n].swpTimeFlag = tBR.ReadByte();
                _SemPara.offset[n].rbwFlag = tBR.ReadByte();
                _SemPara.offset[n].absStopFlag = tBR.ReadByte();
                _SemPara.offset[n].relStopFlag = tBR.ReadByte();
                _SemPara.offset[n].failMask = tBR.ReadByte();
                _SemPara.offset[n].failPassLower = tBR.ReadByte();
                _SemPara.offset[n].failPassUpper = tBR.ReadByte();
                _SemPara.offset[n].measBw = tBR.ReadUInt16();
                _SemPara.offset[n].startFreq = tBR.ReadDouble();
                _SemPara.offset[n].stopFreq = tBR.ReadDouble();
                _SemPara.offset[n].swpTime = tBR.ReadDouble();
                _SemPara.offset[n].rbw = tBR.ReadDouble();
                _SemPara.offset[n].totalPwrLower = tBR.ReadSingle();
                _SemPara.offset[n].totalPwrUpper = tBR.ReadSingle();
                _SemPara.offset[n].absStart = tBR.ReadSingle();
                _SemPara.offset[n].absStop = tBR.ReadSingle();
                _SemPara.offset[n].relStart = tBR.ReadSingle();
                _SemPara.offset[n].relStop = tBR.ReadSingle();
            }

            // When the ushort after the offset blocks equals 0x1476, stored peak frequencies
            // follow, two doubles per band; otherwise they are estimated below. The key is
            // consumed either way, with no step back, because nothing else is read after it.
            _SemPara.key = tBR.ReadUInt16();
            if (_SemPara.key == 0x1476)
            {
                for (int n = 0; n < (int)eOffBand.TOTAL; n++)
                {
                    _SemPara.offset[n].peakFreqLower = tBR.ReadDouble();
                    _SemPara.offset[n].peakFreqUpper = tBR.ReadDouble(); 
                }
            }
            else
            {
                for (int n = 0; n < (int)eOffBand.TOTAL; n++)
                {
                    // The fallback puts each peak at the middle of the band on each side of the
                    // carrier. Example: chanCf 1000 MHz, start 1 MHz and stop 3 MHz give lower
                    // 1000 - 1 - 1 = 998 MHz and upper 1000 + 1 + 1 = 1002 MHz.
                    _SemPara.offset[n].peakFreqLower = _SemPara.chanCf - _SemPara.offset[n].startFreq - (_SemPara.offset[n].stopFreq - _SemPara.offset[n].startFreq) / 2.0;
                    _SemPara.offset[n].peakFreqUpper = _SemPara.chanCf + _SemPara.offset[n].startFreq + (_SemPara.offset[n].stopFreq - _SemPara.offset[n].startFreq) / 2.0;
                }
            }

            // Trace 0 gets mode 1, while traces 1 to 3 keep the mode set in the constructor,
            // because readSysParaFromFile is not called for SEM files.
            _TrcPara[0]._TraceMode = 1;
            // Finds the largest stop offset over all bands, starting from band 0.
            double tmaxStopFreq = _SemPara.offset[0].stopFreq;
            for (int n = 1; n < (int)eOffBand.TOTAL; n++)
            {
                if (_SemPara.offset[n].stopFreq > tmaxStopFreq)
                {
                    tmaxStopFreq = _SemPara.offset[n].stopFreq;
                }
            }

            // The span has to cover the widest offset on both sides of the carrier and is never
            // less than the channel span. Example: largest stopFreq 3 MHz and spanBw 5 MHz give
            // Span = max(6, 5) = 6 MHz, StartFreq = chanCf - 3 MHz and EndFreq = chanCf + 3 MHz.
            _SpePara.Span = Math.Max(2.0*tmaxStopFreq, _SemPara.spanBw);
            _SpePara.StartFreq = _SemPara.chanCf - _SpePara.Span / 2;
            _SpePara.EndFreq = _SpePara.StartFreq + _SpePara.Span;
        }

        /// <summary>
        /// Reads the demodulation settings from offset 512. The AFM and AFSK layouts differ in both
        /// fields and order, and each case reads a fixed number of bytes with no version key;
        /// settings (S_) come before results (R_). An eDEMFileType other than AFM or AFSK reads
        /// nothing.
        /// </summary>
        void readDEMParaFromFile(eDEMFileType tDEMType, BinaryReader tBR)
        {
            tBR.BaseStream.Position = 512;
            switch (tDEMType)
            {
                case eDEMFileType.AFM:
                    // The AFM block is 16 flag bytes, ten setting floats, two doubles, one result
                    // byte and eighteen result floats, 145 bytes in all.
                    _AFMPara.S_U8IFBWFlag = tBR.ReadByte();
                    _AFMPara.S_U8EqLPFFlag = tBR.ReadByte();
                    _AFMPara.S_U8AveFlag = tBR.ReadByte();
                    _AFMPara.S_U8AveNum = tBR.ReadByte();
                    _AFMPara.S_U8Avecnt = tBR.ReadByte();
                    _AFMPara.S_U8ResultTypeFlag = tBR.ReadByte();
                    _AFMPara.S_U8XAutoScaleFlag = tBR.ReadByte();
                    _AFMPara.S_U8XRefPosition = tBR.ReadByte();
                 
                    _AFMPara.S_U8YRefPosition = tBR.ReadByte();
                    _AFMPara.S_U8Detector = tBR.ReadByte();
                    _AFMPara.S_U8PeakHoldFlag = tBR.ReadByte();
                    _AFMPara.S_U8LimitFlag = tBR.ReadByte();
                    _AFMPara.S_U8SingContFlag = tBR.ReadByte();
                    _AFMPara.S_U8AutoCarrFreqFlag = tBR.ReadByte();
                    _AFMPara.S_U8EqLPF = tBR.ReadByte();
                    _AFMPara.S_U8VCOcode = tBR.ReadByte();

                    _AFMPara.S_FTIFBW = tBR.ReadSingle();
                    _AFMPara.S_FTYRefValue = tBR.ReadSingle();
                    _AFMPara.S_FTYScaleDiv = tBR.ReadSingle();
                    _AFMPara.S_FTExtGain = tBR.ReadSingle();
                    _AFMPara.S_FTXScaleDiv = tBR.ReadSingle();
                    _AFMPara.S_FTXRefValue = tBR.ReadSingle();

                    _AFMPara.S_FTLmCarrPow = tBR.ReadSingle();
                    _AFMPara.S_FTLmDFUp = tBR.ReadSingle();
                    _AFMPara.S_FTLmDFLow = tBR.ReadSingle();
                    _AFMPara.S_FTLmCarrFreqOff = tBR.ReadSingle();
                    _AFMPara.S_DBcarrfreq = tBR.ReadDouble();
                    _AFMPara.S_DBCarrFreqStep = tBR.ReadDouble();

                    _AFMPara.R_U8AutoEqLPF = tBR.ReadByte();
                    _AFMPara.R_FTCarrPow = tBR.ReadSingle();
                    _AFMPara.R_FTCarrPowMax = tBR.ReadSingle();
                    _AFMPara.R_FTCarrPowMin = tBR.ReadSingle();
                    _AFMPara.R_FTDepthDevi = tBR.ReadSingle();
                    _AFMPara.R_FTDepthDeviMax = tBR.ReadSingle();
                    _AFMPara.R_FTDepthDeviMin = tBR.ReadSingle();
                    _AFMPara.R_FTModRate = tBR.ReadSingle();
                    _AFMPara.R_FTModRateMax = tBR.ReadSingle();
                    _AFMPara.R_FTModRateMin = tBR.ReadSingle();
                    _AFMPara.R_FTSINAD = tBR.ReadSingle();
                    _AFMPara.R_FTSINADMax = tBR.ReadSingle();
                    _AFMPara.R_FTSINADMin = tBR.ReadSingle();
                    _AFMPara.R_FTCarrFreqOff = tBR.ReadSingle();
                    _AFMPara.R_FTCarrFreqOffMax = tBR.ReadSingle();
                    _AFMPara.R_FTCarrFreqOffMin = tBR.ReadSingle();
                    _AFMPara.R_FTAutoIFBW = tBR.ReadSingle();
                    _AFMPara.R_FTAutoXScaleDIV = tBR.ReadSingle();
                    _AFMPara.R_FTMaxXaxis = tBR.ReadSingle();
                    break;
                case eDEMFileType.AFSK:
                    // The AFSK block is 18 flag bytes, a ushort measurement length, 13 setting
                    // floats, two doubles and 25 result floats, 188 bytes in all. S_U16MeasLength
                    // later sets how many symbol floats readDEMDataFromFile reads and StoreDEMData
                    // prints.
                    _AFSKPara.S_U8ViewDispFlag = tBR.ReadByte();
                    _AFSKPara.S_U8MeasFilter = tBR.ReadByte();
                    _AFSKPara.S_U8RefFilter = tBR.ReadByte();
                    _AFSKPara.S_U8FiltSymbol = tBR.ReadByte();
                    _AFSKPara.S_U8AveFlag = tBR.ReadByte();
                    _AFSKPara.S_U8AveNum = tBR.ReadByte();
                    _AFSKPara.S_U8Avecnt = tBR.ReadByte();
                    _AFSKPara.S_U8XAutoScaleFlag = tBR.ReadByte();
                    _AFSKPara.S_U8YRefPosition = tBR.ReadByte();
                    _AFSKPara.S_U8XRefPosition = tBR.ReadByte();
                    _AFSKPara.S_U8LimitFlag = tBR.ReadByte();
                    _AFSKPara.S_U8SingContFlag = tBR.ReadByte();
                    _AFSKPara.S_U8AutoCarrFreqFlag = tBR.ReadByte();
                    _AFSKPara.S_U8TriggerFlag = tBR.ReadByte();
                    _AFSKPara.S_U8TrigDelayFlag = tBR.ReadByte();
                    _AFSKPara.S_U8TrigSlop = tBR.ReadByte();
                    _AFSKPara.S_U8YAutoScaleFlag = tBR.ReadByte();
                    _AFSKPara.S_U8VCOcode = tBR.ReadByte();
                    _AFSKPara.S_U16MeasLength = tBR.ReadUInt16();
                    _AFSKPara.S_FTXRefValue = tBR.ReadSingle();
                    _AFSKPara.S_FTXScaleDiv = tBR.ReadSingle();
                    _AFSKPara.S_FTSymbolRate = tBR.ReadSingle();
                    _AFSKPara.S_FTAlphaBbT = tBR.ReadSingle();
                    _AFSKPara.S_FTYRefValue = tBR.ReadSingle();
                    _AFSKPara.S_FTYScaleDiv = tBR.ReadSingle();
                    _AFSKPara.S_FTExtGain = tBR.ReadSingle();
                    _AFSKPara.S_FTLmCarrPow = tBR.ReadSingle();
                    _AFSKPara.S_FTLmDFUp = tBR.ReadSingle();
                    _AFSKPara.S_FTLmDFLow = tBR.ReadSingle();
                    _AFSKPara.S_FTLmCarrFreqOff = tBR.ReadSingle();
                    _AFSKPara.S_FTTrigLevel = tBR.ReadSingle();
                    _AFSKPara.S_FTTrigDelay = tBR.ReadSingle();
                    _AFSKPara.S_DBcarrfreq = tBR.ReadDouble();
                    _AFSKPara.S_DBCarrFreqStep = tBR.ReadDouble();
                    _AFSKPara.R_FTCarrPow = tBR.ReadSingle();
                    _AFSKPara.R_FTCarrPowMax = tBR.ReadSingle();
                    _AFSKPara.R_FTCarrPowMin = tBR.ReadSingle();
                    _AFSKPara.R_FTCarrFreqOff = tBR.ReadSingle();
                    _AFSKPara.R_FTCarrFreqOffMax = tBR.ReadSingle();
                    _AFSKPara.R_FTCarrFreqOffMin = tBR.ReadSingle();
                    _AFSKPara.R_FTASKError = tBR.ReadSingle();
                    _AFSKPara.R_FTASKErrorMax = tBR.ReadSingle();
                    _AFSKPara.R_FTASKErrorMin = tBR.ReadSingle();
                    _AFSKPara.R_FTASKDepth = tBR.ReadSingle();
                    _AFSKPara.R_FTASKDepthMax = tBR.ReadSingle();
                    _AFSKPara.R_FTASKDepthMin = tBR.ReadSingle();
                    _AFSKPara.R_FTASKIndex = tBR.ReadSingle();
                    _AFSKPara.R_FTASKIndexMax = tBR.ReadSingle();
                    _AFSKPara.R_FTASKIndexMin = tBR.ReadSingle();
                    _AFSKPara.R_FTFSKDevi = tBR.ReadSingle();
                    _AFSKPara.R_FTFSKDeviMax = tBR.ReadSingle();
                    _AFSKPara.R_FTFSKDeviMin = tBR.ReadSingle();
                    _AFSKPara.R_FTFSKError = tBR.ReadSingle();
                    _AFSKPara.R_FTFSKErrorMax = tBR.ReadSingle();
                    _AFSKPara.R_FTFSKErrorMin = tBR.ReadSingle();
                    _AFSKPara.R_FTFSKMagErr = tBR.ReadSingle();
                    _AFSKPara.R_FTFSKMagErrMax = tBR.ReadSingle();
                    _AFSKPara.R_FTFSKMagErrMin = tBR.ReadSingle();
                    _AFSKPara.R_FTYScaleDiv = tBR.ReadSingle();
                    break;
            }
        }

        /// <summary>
        /// Reads power-meter settings from offset 512 (three floats, a double, four floats,
        /// nineteen ushort flags, a double and one more ushort, 84 bytes), then both 400-entry
        /// buffers back to back: all samples first, then all times, 3200 bytes each.
        /// </summary>
        void readPowParaDataFromFile(BinaryReader tBR)
        {
            tBR.BaseStream.Position = 512;
            _PowPara.RefCalFac = tBR.ReadSingle();
            _PowPara.Top = tBR.ReadSingle();
            _PowPara.Bottom = tBR.ReadSingle();
            _PowPara.Frequency = tBR.ReadDouble();
            _PowPara.UpperLimit = tBR.ReadSingle();
            _PowPara.LowerLimit = tBR.ReadSingle();
            _PowPara.Rel = tBR.ReadSingle();
            _PowPara.Offset = tBR.ReadSingle();
            _PowPara.AutoZeroFlag = tBR.ReadUInt16();
            _PowPara.AutoCalFlag = tBR.ReadUInt16();
            _PowPara.DispAutoRangeFlag = tBR.ReadUInt16();
            _PowPara.PowerAutoRangeFlag = tBR.ReadUInt16();
            _PowPara.PowerRangeFlag = tBR.ReadUInt16();
            _PowPara.LimitFlag = tBR.ReadUInt16();
            _PowPara.LimitFailFlag = tBR.ReadUInt16();
            _PowPara.LimitBeepFlag = tBR.ReadUInt16();
            _PowPara.RelFlag = tBR.ReadUInt16();
            _PowPara.OffsetFlag = tBR.ReadUInt16();
            _PowPara.AverageFlag = tBR.ReadUInt16();
            _PowPara.AutoAvgCntFlag = tBR.ReadUInt16();
            _PowPara.StepDetectFlag = tBR.ReadUInt16();
            _PowPara.ConnectFlag = tBR.ReadUInt16();
            _PowPara.Resolution = tBR.ReadUInt16();
            _PowPara.AvgCnt = tBR.ReadUInt16();
            _PowPara.LimitFailCnt = tBR.ReadUInt16();
            _PowPara.DisplayMode = tBR.ReadUInt16();
            _PowPara.EditingType = tBR.ReadUInt16();
            _PowPara.MeasInterval = tBR.ReadDouble();
            _PowPara.ZeroTypeFlag = tBR.ReadUInt16();
            
            // Both loops always read every entry, so the file has to hold 6400 bytes after the
            // settings; a shorter file throws, and ReadDataFromFile then returns false.
            for (int i = 0; i < _POWPOINTBUFSIZE; i++)
            {
                _PowPointBuf[i] = tBR.ReadDouble();
            }
            for (int i = 0; i < _POWPOINTBUFSIZE; i++)
            {
                _PowTimeBuf[i] = tBR.ReadDouble();
            }
        }

        /// <summary>
        /// Reads the sweep, trace and marker settings that every type other than SEM, DEM and CRT
        /// carries: a system block from offset 256, four 9-byte trace records from 768 and six
        /// 55-byte marker records from 1280. Gaps are passed over by moving the stream position, so
        /// each field's offset is the sum of the reads and skips before it.
        /// </summary>
        void readSysParaFromFile(BinaryReader tBR, eFileType _fileType)
        {
            tBR.BaseStream.Position = 256;
            // Only one half setting is stored; all four traces get the same value.
            _TrcPara[0]._TraceHalf = tBR.ReadByte();
            _TrcPara[1]._TraceHalf = _TrcPara[0]._TraceHalf;
            _TrcPara[2]._TraceHalf = _TrcPara[0]._TraceHalf;
            _TrcPara[3]._TraceHalf = _TrcPara[0]._TraceHalf;

            // DAT files have one more pad byte here than the other types, so RefLevel starts at
            // byte 261 in DAT files and at 260 in the rest.
            if (_fileType == eFileType.DAT)
            {
                tBR.BaseStream.Position += 4;
            }
            else
            {
                tBR.BaseStream.Position += 3;
            }
            _SpePara.RefLevel = tBR.ReadDouble();
            _SpePara.RefOffset = tBR.ReadDouble();
            _SpePara.CenterFreq = tBR.ReadDouble();
            _SpePara.CenterFreqStep = tBR.ReadDouble();
            _SpePara.Span = tBR.ReadDouble();
            _SpePara.StartFreq = tBR.ReadDouble();
            _SpePara.EndFreq = tBR.ReadDouble();

            // This skip and the ones below pass over bytes this reader does not use; changing any
            // read width shifts every later field in the block.
            tBR.BaseStream.Position += 8;

            _SpePara.VBW = tBR.ReadDouble();
            _SpePara.RBW = tBR.ReadDouble();
            _SpePara.SwpTime = tBR.ReadDouble();
            _SpePara.VBWrbm = tBR.ReadDouble();

            tBR.BaseStream.Position += 8;

            _SpePara.flag_Atten = tBR.ReadByte();
            _SpePara.flag_PreAmp = tBR.ReadByte();
            _SpePara.flag_Scale = tBR.ReadByte();
            _SpePara.flag_ScaleType = tBR.ReadByte();
            _SpePara.value_Atten = tBR.ReadByte();

            tBR.BaseStream.Position += 2;

            _SpePara.flag_RBW = tBR.ReadByte();
            _SpePara.flag_VBW = tBR.ReadByte();
            _SpePara.flag_BW = tBR.ReadByte();

            tBR.BaseStream.Position += 1;

            _SpePara.flag_SwpTime = tBR.ReadByte();
            _SpePara.flag_Swp = tBR.ReadByte();
            _SpePara.flag_FastSwp = tBR.ReadByte();

            tBR.BaseStream.Position += 1;

            _SpePara.flag_Average = tBR.ReadByte();
            _SpePara.flag_AM = tBR.ReadByte();
            _SpePara.flag_FM = tBR.ReadByte();
            _SpePara.flag_ExtIn = tBR.ReadByte();

            tBR.BaseStream.Position += 3;

            _SpePara.Span0_ETrg = tBR.ReadByte();
            _SpePara.Span0_Mode = tBR.ReadByte();
            _SpePara.Span0_VtrgX = tBR.ReadUInt16();
            _SpePara.Span0_VtrgValue = tBR.ReadDouble();
            // After a 36-byte skip, up to three optional sections follow, each announced by a
            // ushort equal to 0x1476. When a key is absent the position steps back two bytes, so
            // the next check reads those same bytes; with no keys at all the position ends where
            // the first check began.
            tBR.BaseStream.Position += 36;

            ushort tmpKey1 = tBR.ReadUInt16();
            if (tmpKey1 == 0x1476)
            {
                // The first optional section is 8 bytes that this reader skips.
                tBR.BaseStream.Position += 8;
            }
            else
            {
                tBR.BaseStream.Position -= 2;
            }
            ushort tmpKey2 = tBR.ReadUInt16();
            if (tmpKey2 == 0x1476)
            {
                // The second optional section is a single byte, also skipped.
                tBR.BaseStream.Position += 1;
            }
            else
            {
                tBR.BaseStream.Position -= 2;
            }

            ushort tmpKeyPSD = tBR.ReadUInt16();
            if (tmpKeyPSD == 0x1476)
            {
                // flag_PSDEnable records whether the PSD flag came from the file; when it is
                // false, flag_PSD keeps its prior value, which StoreBasicInf still prints.
                _SpePara.flag_PSD = tBR.ReadByte();
                _SpePara.flag_PSDEnable = true;
            }
            else
            {
                tBR.BaseStream.Position -= 2;
                _SpePara.flag_PSDEnable = false;
            }

            // Trace0 
            tBR.BaseStream.Position = 768;
            // Each trace record is 9 bytes: mode, detector, detector flag, a ushort video average
            // value, a ushort average count kept on the trace data object, an average flag and one
            // pad byte, so trace n starts at 768 + 9n.
            for (int n = 0; n < _TRACEN_NUM; n++)
            {
                _TrcPara[n]._TraceMode = tBR.ReadByte();
                _TrcPara[n]._TraceDte = tBR.ReadByte();
                _TrcPara[n]._TraceDteflag = tBR.ReadByte();
                _TrcPara[n]._TraceVideoAvgValue = tBR.ReadUInt16();
                _Traces[n]._AVGConut = tBR.ReadUInt16();
                _TrcPara[n]._TraceAvgflag= tBR.ReadByte();
                tBR.BaseStream.Position += 1;
            }

            // Marker
            tBR.BaseStream.Position = 1280;
            // Each marker record is 55 bytes: four groups of ushort, two pad bytes and a double
            // for X, Y, delta X and delta Y, then one pad byte, four flag bytes and two more pad
            // bytes. Marker n starts at 1280 + 55n, so marker 5 starts at 1555.
            for (int n = 0; n < _MARKER_NUM; n++)
            {
                _Markers[n]._MakerX = tBR.ReadUInt16();
                tBR.BaseStream.Position += 2;
                _Markers[n]._MakerXValue = tBR.ReadDouble();
                _Markers[n]._MakerY = tBR.ReadUInt16();
                tBR.BaseStream.Position += 2;
                _Markers[n]._MakerYValue = tBR.ReadDouble();
                _Markers[n]._DeltaX = tBR.ReadUInt16();
                tBR.BaseStream.Position += 2;
                _Markers[n]._DeltaXValue = tBR.ReadDouble();
                _Markers[n]._DeltaY = tBR.ReadUInt16();
                tBR.BaseStream.Position += 2;
                _Markers[n]._DeltaYValue = tBR.ReadDouble();

                tBR.BaseStream.Position += 1;
                _MkrPara[n]._flag_MarkerOn = tBR.ReadByte();
                _MkrPara[n]._flag_DeltaOn = tBR.ReadByte();
                _MkrPara[n]._flag_Mode = tBR.ReadByte();
                _MkrPara[n]._flag_Trace = tBR.ReadByte();
                tBR.BaseStream.Position += 2;
            }
        }

        /// <summary>
        /// Reads the measurement-specific block at offset 512 into the parameter object for
        /// _fileType; DAT and any type not listed read nothing here. It runs after
        /// readSysParaFromFile, whose Span the OBW case needs.
        /// </summary>
        void readMeasParaFromFile(BinaryReader tBR, eFileType _fileType)
        {
            tBR.BaseStream.Position = 512;
            switch (_fileType)
            {
                // Channel power: two ushort positions, then bandwidth, power and density as
                // doubles.
                case eFileType.CHP:
                    _ChpPara.IBWx1 = tBR.ReadUInt16();
                    _ChpPara.IBWx2 = tBR.ReadUInt16();
                    _ChpPara.IBW = tBR.ReadDouble();
                    _ChpPara.power = tBR.ReadDouble();
                    _ChpPara.density = tBR.ReadDouble();
                    break;
                // ACPR: six ushort positions followed by six doubles, the last three being the
                // powers StoreMeasInf subtracts.
                case eFileType.ACP:
                    _AcprPara.x1 = tBR.ReadUInt16();
                    _AcprPara.x2 = tBR.ReadUInt16();
                    _AcprPara.xl1 = tBR.ReadUInt16();
                    _AcprPara.xl2 = tBR.ReadUInt16();
                    _AcprPara.xu1 = tBR.ReadUInt16();
                    _AcprPara.xu2 = tBR.ReadUInt16();
                    _AcprPara.main = tBR.ReadDouble();
                    _AcprPara.adjacent = tBR.ReadDouble();
                    _AcprPara.offset = tBR.ReadDouble();
                    _AcprPara.lowerpower = tBR.ReadDouble();
                    _AcprPara.upperpower = tBR.ReadDouble();
                    _AcprPara.mainpower = tBR.ReadDouble();
                    break;
                case eFileType.OBW:
                    _ObwPara.x1 = tBR.ReadUInt16();
                    _ObwPara.x2 = tBR.ReadUInt16();
                    _ObwPara.method = tBR.ReadByte();
                    _ObwPara.percent = tBR.ReadSingle();
                    _ObwPara.dbc = tBR.ReadSingle();
                    _ObwPara.key = tBR.ReadUInt16();
                    // A key of 0x1476 after the dBc value means stored bandwidth and centroid
                    // doubles follow. Without it, bw is estimated from the two X positions scaled
                    // by Span/460: x1 100, x2 192 and Span 4.6 MHz give 92 × 10 kHz = 920 kHz, and
                    // bcentroid is set to -10, which StoreMeasInf prints as "--".
                    if (_ObwPara.key == 0x1476)
                    {
                        _ObwPara.bw = tBR.ReadDouble();
                        _ObwPara.bcentroid = tBR.ReadDouble();
                    }
                    else
                    {
                        _ObwPara.bw = (_ObwPara.x2 - _ObwPara.x1) * _SpePara.Span / 460.0;
                        _ObwPara.bcentroid = -10.0;
                    }
                    break;
                case eFileType.FSM:
                    // Fixed-width byte arrays of 50 and 80 bytes hold the antenna file name and
                    // path; StoreMeasInf decodes the whole name array as ASCII, trailing bytes
                    // included.
                    _FsmPara.limitSwitch = tBR.ReadByte();
                    _FsmPara.limitBeep = tBR.ReadByte();
                    _FsmPara.upperLimit = tBR.ReadDouble();
                    _FsmPara.upperLimity = tBR.ReadUInt16();
                    _FsmPara.upperLimitOld = tBR.ReadDouble();
                    _FsmPara.upperLimitOldy = tBR.ReadUInt16();
                    _FsmPara.lowerLimit = tBR.ReadDouble();
                    _FsmPara.lowerLimity = tBR.ReadUInt16();
                    _FsmPara.lowerLimitOld = tBR.ReadDouble();
                    _FsmPara.lowerLimitOldy = tBR.ReadUInt16();
                    _FsmPara.antennaPoint = tBR.ReadUInt16();
                    _FsmPara.antStartFreq = tBR.ReadDouble();
                    _FsmPara.antStopFreq = tBR.ReadDouble();
                    _FsmPara.antFileName = tBR.ReadBytes(50);
                    _FsmPara.antFilePath = tBR.ReadBytes(80);
                    break;
                case eFileType.SPE:
                    _SpectrogramPara.runningLFlag = tBR.ReadByte();
                    _SpectrogramPara.UGIntervalFlag = tBR.ReadByte();
                    _SpectrogramPara.UGInterval = tBR.ReadDouble();
                    _SpectrogramPara.frameSkip = tBR.ReadUInt16();
                    _SpectrogramPara.paletteType = tBR.ReadByte();
                    _SpectrogramPara.detectorType = tBR.ReadByte();
                    _SpectrogramPara.averageFlag = tBR.ReadByte();
                    _SpectrogramPara.averageNum = tBR.ReadUInt16();
                    _SpectrogramPara.averageCount = tBR.ReadUInt16();
                    // Skips 75 bytes, then reads frameCount as a 16-bit value; when that equals
                    // 0x1476 the real count follows as a 32-bit value, otherwise the 16-bit value
                    // is the count itself.
                    tBR.BaseStream.Position += 75;
                    _SpectrogramPara.frameCount = tBR.ReadInt16();
                    if (_SpectrogramPara.frameCount == 0x1476)
                    {
                        _SpectrogramPara.frameCount = tBR.ReadInt32();
                    }
                    break;
                case eFileType.TGN:
                    // Tracking generator: four flag bytes, a ushort position and five doubles.
                    _TGPara.outputflag = tBR.ReadByte();
                    _TGPara.normflag = tBR.ReadByte();
                    _TGPara.savetrace = tBR.ReadByte();
                    _TGPara.reftraceflag = tBR.ReadByte();
                    _TGPara.normposnypoint = tBR.ReadUInt16();
                    _TGPara.normposnoridata = tBR.ReadDouble();
                    _TGPara.ampt = tBR.ReadDouble();
                    _TGPara.amptstep = tBR.ReadDouble();
                    _TGPara.amptoffset = tBR.ReadDouble();
                    _TGPara.normlvl = tBR.ReadDouble();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Loads points for every trace whose mode is not BLANK, so it depends on the modes set by
        /// readSysParaFromFile or readSEMDataFromFile. Blank traces take no space in the file: the
        /// next non-blank trace's points follow directly.
        /// </summary>
        void readTraceDataFromFile(BinaryReader tBR, eFileType _fileType)
        {
            if (_fileType == eFileType.DAT)
            {
                // DAT files store each point as 14 bytes (double X, float Y, ushort screen
                // position) from offset 3328; with traces 0 and 2 active, trace 2's points begin
                // 14 × _DATA_NUM bytes after 3328.
                tBR.BaseStream.Position = 3328;
                for (int n = 0; n < _TRACEN_NUM; n++)
                {
                    if ((byte)eTraceModes.BLANK != _TrcPara[n]._TraceMode)
                    {
                        for (int i = 0; i < cTraceDatas._DATA_NUM; i++)
                        {
                            _Traces[n]._TraceXData[i] = tBR.ReadDouble();
                            _Traces[n]._TraceYData[i] = tBR.ReadSingle();
                            _Traces[n]._TraceXY[i] = tBR.ReadUInt16();
                        }
                    }
                }
            }
            else
            {
                // Other types start at 1024 and store 6 bytes per point (ushort position, then
                // float Y), with X rebuilt from the sweep settings; spectrogram files branch off
                // to their frame reader before that.
                tBR.BaseStream.Position = 1024;

                if (_fileType == eFileType.SPE)
                {
                    readSPEFrameDataFromFile(tBR);
                    return;
                }

                for (int n = 0; n < _TRACEN_NUM; n++)
                {
                    if ((byte)eTraceModes.BLANK != _TrcPara[n]._TraceMode)
                    {
                        for (int i = 0; i < cTraceDatas._DATA_NUM; i++)
                        {
                            // X steps evenly from StartFreq in Span/460 increments, so point 460
                            // would land on StartFreq + Span; the line after the loop sets it to
                            // EndFreq directly. Example: StartFreq 1 GHz and Span 460 MHz give 1
                            // MHz steps. The arrays have to hold at least 461 entries for that
                            // write.
                            _Traces[n]._TraceXData[i] = _SpePara.StartFreq + i * _SpePara.Span / 460.0;
                            _Traces[n]._TraceXY[i] = tBR.ReadUInt16();
                            _Traces[n]._TraceYData[i] = tBR.ReadSingle();
                        }
                        _Traces[n]._TraceXData[460] = _SpePara.EndFreq;
                    }
                }
            }
        }

        /// <summary>
        /// Reads DEM samples from offset 1024 in the layout picked by tFileType. AFM stores 400
        /// (ushort, float) pairs of 6 bytes; AFSK wave and error store 400 ushorts; symbol data is
        /// S_U16MeasLength floats, so the AFSK parameter read has to run first.
        /// </summary>
        void readDEMDataFromFile(eDEMFileType tFileType, BinaryReader tBR)
        {
            tBR.BaseStream.Position = 1024;
            switch (tFileType)
            {
                case eDEMFileType.AFM:
                    for (int i = 0; i < _DEMDISPPOINTX; i++)
                    {
                        _YpointArray[i] = tBR.ReadUInt16();
                        _OridataArray[i] = tBR.ReadSingle();
                    }
                    break;
                case eDEMFileType.AFSK_WAVE:
                case eDEMFileType.AFSK_ERROR:
                    for (int i = 0; i < _DEMDISPPOINTX; i++)
                    {
                        _YpointArray[i] = tBR.ReadUInt16();
                    }
                    break;
                case eDEMFileType.AFSK_SYMBOL:
                    // The symbol count comes from the file; a value above 400 runs past
                    // _OridataArray and throws, which ReadDataFromFile reports as a failed open.
                    for (int i = 0; i < _AFSKPara.S_U16MeasLength; i++)
                    {
                        _OridataArray[i] = tBR.ReadSingle();
                    }
                    break;
                case eDEMFileType.AFSK_EYE:
                    // The eye block starts with an Int32 byte total, and the trace count is that
                    // total divided by 41 with the remainder dropped. Example: 4100 gives 100
                    // traces, and 4120 also gives 100 with 20 bytes left unread. A total worth
                    // more than 100 traces throws on the _EyeData index.
                    int totBytes = tBR.ReadInt32();
                    _EyeTraceCount = totBytes / _EYEMAXPOINTNUM;
                    for (int j = 0; j < _EyeTraceCount; j++)
                    {
                        for (int k = 0; k < _EYEMAXPOINTNUM; k++)
                        {
                            _EyeData[j, k] = tBR.ReadByte();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the spectrogram frame list from the current position, offset 1024, reading the
        /// frameCount frames set by readMeasParaFromFile. Each frame is three doubles (relative
        /// time, start frequency, span), a 7-byte timestamp, an optional pad byte and _DATA_NUM
        /// floats.
        /// </summary>
        void readSPEFrameDataFromFile(BinaryReader tBR)
        {
            // Clearing first keeps a second read on the same instance from adding frames to those
            // of the previous file.
            _SpectrogramPara.frame.Clear();

            // When the first ushort is not the flag, the position steps back two bytes so that it
            // becomes the start of the first frame.
            ushort tKey = tBR.ReadUInt16();
            if (tKey != PATCH_FAILEDFLAG)
            {
                tBR.BaseStream.Position -= 2;
            }

            for (int i = 0; i < _SpectrogramPara.frameCount; i++)
            {
                cSPEFramePara tmpFramePara = new cSPEFramePara();
                tmpFramePara.measTime = tBR.ReadDouble();
                tmpFramePara.measPara.startFreq = tBR.ReadDouble();
                tmpFramePara.measPara.freqSpan = tBR.ReadDouble();
                //读时间
                tmpFramePara.absTime.year = tBR.ReadUInt16();
                tmpFramePara.absTime.month = tBR.ReadByte();
                tmpFramePara.absTime.date = tBR.ReadByte();
                tmpFramePara.absTime.hour = tBR.ReadByte();
                tmpFramePara.absTime.minute = tBR.ReadByte();
                tmpFramePara.absTime.second = tBR.ReadByte();
                // Files that begin with the flag carry one pad byte after the seconds field of
                // every frame.
                if (tKey == PATCH_FAILEDFLAG)
                {
                    tBR.BaseStream.Position += 1;
                }

                for (int j = 0; j < cTraceDatas._DATA_NUM; j++)
                {
                    tmpFramePara.measValue[j] = tBR.ReadSingle();
                }

                _SpectrogramPara.frame.Add(tmpFramePara);
            }
        }

        /// <summary>
        /// Rebuilds the export table from the fields loaded by the last ReadDataFromFile and writes
        /// it to CVSFileName. The width is _DATA_NUM columns for spectrogram files, 6 for DEM files
        /// and 8 otherwise; header rows are added only when HeaderFlag is set, followed by the data
        /// rows for the type. Returns false after a message box when the file cannot be created or
        /// written.
        /// </summary>
        public bool ExportDataCSV(String CVSFileName, eFileType _fileType, bool HeaderFlag)
        {
            // Resetting tDT and tIndex here is what lets the static Store helpers start from row
            // 0; tColIndex is reset only by newrow, which the DEM and CRT helpers call before
            // their first item.
            tDT = new DataTable();
            tIndex = -1;
            if (_fileType == eFileType.SPE)
            {
                ColumnsCount = cTraceDatas._DATA_NUM;
            }
            else if (_fileType == eFileType.DEM)
            {
                ColumnsCount = 6;
            }
            else
            {
                ColumnsCount = 8;
            }

            // Columns get default names; the names are never written out, only the cell values.
            for (int j = 0; j < ColumnsCount; j++)
            {
                tDT.Columns.Add();
            }

            // Header order is fixed: file and sweep settings, then measurement settings, then the
            // trace column headings, so the data rows land directly under their headings.
            if (HeaderFlag)
            {
                if (_fileType == eFileType.DEM)
                {
                    StoreDEMPara();
                }
                else if (_fileType == eFileType.CRT)
                {
                    StorePowPara();
                }
                else
                {
                    StoreBasicInf(_fileType);
                    StoreMeasInf(_fileType);
                    StoreTraceHeader(_fileType);
                }
            }

            if (_fileType == eFileType.SPE)
            {
                StoreSPETraceData(HeaderFlag);
            }
            else if (_fileType == eFileType.DEM)
            {
                StoreDEMData();
            }
            else if (_fileType == eFileType.CRT)
            {
                StorePowData();
            }
            else
            {
                StoreSATraceData();
            }

            BinaryWriter tBW;
            try
            {
                // FileMode.Create replaces any existing file; a failure to open shows a message
                // and returns before anything is written.
                tBW = new BinaryWriter(new FileStream(CVSFileName, FileMode.Create, FileAccess.Write, FileShare.Read));
            }
            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            try
            {
                // Each cell is written as ASCII followed by a comma, the last cell included, and
                // each row ends with a bare line feed. Cells never assigned hold DBNull and print
                // as empty text, so a row holding one name and value in a 6-column table reads
                // "a,1,,,,,". Characters outside ASCII come out as '?'.
                for (int i = 0; i < tDT.Rows.Count; i++)
                {
                    for (int j = 0; j < ColumnsCount; j++)
                    {
                        tBW.Write(Encoding.ASCII.GetBytes(tDT.Rows[i][j].ToString()));
                        tBW.Write(Encoding.ASCII.GetBytes(","));
                    }
                    tBW.Write(Encoding.ASCII.GetBytes("\n"));
                }
            }
            catch
            {
                // A write failure closes the writer and returns false; the rows written so far
                // stay in the file.
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                tBW.Close();
                return false;
            }
            tBW.Close();
            return true;
        }

        /// <summary>
        /// Appends the file name row and, except for SEM files, the sweep and trace settings rows,
        /// eight cells each. Most flags print Auto for 0 and Manual for any other value; coded
        /// values such as scale, averaging, trace mode and detector go through switch tables, and a
        /// code missing from a table leaves its cell empty.
        /// </summary>
        void StoreBasicInf(eFileType _fileType)
        {
            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "File:";
            tDT.Rows[tIndex][1] = OriginalFileName;
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";
            if (_fileType == eFileType.SEM)
            {
                return;
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "System Parameter: ";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Ref Level";
            // Ref Level passes through ReturnPSDValue, like the trace Y values, while the other
            // settings print unconverted.
            tDT.Rows[tIndex][1] = _SpePara.ReturnPSDValue(_SpePara.RefLevel).ToString("0.00");
            tDT.Rows[tIndex][2] = "Ref Offset";
            tDT.Rows[tIndex][3] = _SpePara.RefOffset.ToString();
            tDT.Rows[tIndex][4] = "Center Freq.";
            tDT.Rows[tIndex][5] = _SpePara.CenterFreq.ToString();
            tDT.Rows[tIndex][6] = "Span";
            tDT.Rows[tIndex][7] = _SpePara.Span.ToString();

            // Two rows are added and only the second is filled, leaving a blank line between
            // setting rows; the same pattern repeats below.
            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Start Freq.";
            tDT.Rows[tIndex][1] = _SpePara.StartFreq.ToString();
            tDT.Rows[tIndex][2] = "Stop Freq.";
            tDT.Rows[tIndex][3] = _SpePara.EndFreq.ToString();
            tDT.Rows[tIndex][4] = "VBW";
            tDT.Rows[tIndex][5] = _SpePara.VBW.ToString();
            tDT.Rows[tIndex][6] = "VBW Flag";
            if (_SpePara.flag_VBW == 0)
            {
                tDT.Rows[tIndex][7] = "Auto";
            }
            else
            {
                tDT.Rows[tIndex][7] = "Manual";
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "RBW";
            tDT.Rows[tIndex][1] = _SpePara.RBW.ToString();
            tDT.Rows[tIndex][2] = "RBW Flag";
            if (_SpePara.flag_RBW == 0)
            {
                tDT.Rows[tIndex][3] = "Auto";
            }
            else
            {
                tDT.Rows[tIndex][3] = "Manual";
            }
            tDT.Rows[tIndex][4] = "VBW/RBW";
            tDT.Rows[tIndex][5] = _SpePara.VBWrbm.ToString();
            tDT.Rows[tIndex][6] = "VBW/RBW Flag";
            if (_SpePara.flag_BW == 0)
            {
                tDT.Rows[tIndex][7] = "Auto";
            }
            else
            {
                tDT.Rows[tIndex][7] = "Manual";
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Sweep Time";
            tDT.Rows[tIndex][1] = _SpePara.SwpTime.ToString();
            tDT.Rows[tIndex][2] = "Sweep Time Flag";
            if (_SpePara.flag_SwpTime == 0)
            {
                tDT.Rows[tIndex][3] = "Auto";
            }
            else
            {
                tDT.Rows[tIndex][3] = "Manual";
            }
            tDT.Rows[tIndex][4] = "Attenuation";
            tDT.Rows[tIndex][5] = _SpePara.value_Atten.ToString();
            tDT.Rows[tIndex][6] = "Attenuation Flag";
            if (_SpePara.flag_Atten == 0)
            {
                tDT.Rows[tIndex][7] = "Auto";
            }
            else
            {
                tDT.Rows[tIndex][7] = "Manual";
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Scale DIV";
            // Scale codes 0 to 3 map to 1, 2, 5 and 10 per division, the same table writeN9340Lim
            // applies in reverse when it stores a scale division.
            switch (_SpePara.flag_Scale)
            {
                case 0:
                    tDT.Rows[tIndex][1] = "1";
                    break;
                case 1:
                    tDT.Rows[tIndex][1] = "2";
                    break;
                case 2:
                    tDT.Rows[tIndex][1] = "5";
                    break;
                case 3:
                    tDT.Rows[tIndex][1] = "10";
                    break;
            }
            tDT.Rows[tIndex][2] = "Scale Type";
            if (_SpePara.flag_ScaleType == 0)
            {
                tDT.Rows[tIndex][3] = "LOG";
            }
            else
            {
                tDT.Rows[tIndex][3] = "LIN";
            }
            tDT.Rows[tIndex][4] = "Sweep Mode";
            if (_SpePara.flag_FastSwp == 0)
            {
                tDT.Rows[tIndex][5] = "Normal";
            }
            else
            {
                tDT.Rows[tIndex][5] = "Fast";
            }
            tDT.Rows[tIndex][6] = "Preamp";
            if (_SpePara.flag_PreAmp == 0)
            {
                tDT.Rows[tIndex][7] = "Off";
            }
            else
            {
                tDT.Rows[tIndex][7] = "On";
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "PSD Mode";
            if (_SpePara.flag_PSD == 0)
            {
                tDT.Rows[tIndex][1] = "Off";
            }
            else
            {
                tDT.Rows[tIndex][1] = "On";
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Sweep Type";
            if (_SpePara.flag_Swp == 0)
            {
                tDT.Rows[tIndex][1] = "Single";
            }
            else
            {
                tDT.Rows[tIndex][1] = "Continue";
            }
            tDT.Rows[tIndex][2] = "Average Type";
            switch (_SpePara.flag_Average)
            {
                case 0:
                    tDT.Rows[tIndex][3] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][3] = "Log Power";
                    break;
                case 2:
                    tDT.Rows[tIndex][3] = "Power";
                    break;
                case 3:
                    tDT.Rows[tIndex][3] = "Voltage";
                    break;
            }
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Trace Parameter:";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Trace1";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "Trace2";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "Trace3";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "Trace4";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Mode";
            // Trace modes 0 to 4 map to names and detectors 0 to 5 below; the four switches differ
            // only in which trace they read and which column they fill, trace n going to column 2n
            // + 1.
            switch (_TrcPara[0]._TraceMode)
            {
                case 0:
                    tDT.Rows[tIndex][1] = "Clear Write";
                    break;
                case 1:
                    tDT.Rows[tIndex][1] = "Max Hold";
                    break;
                case 2:
                    tDT.Rows[tIndex][1] = "Min Hold";
                    break;
                case 3:
                    tDT.Rows[tIndex][1] = "View";
                    break;
                case 4:
                    tDT.Rows[tIndex][1] = "Blank";
                    break;
            }
            tDT.Rows[tIndex][2] = "Mode";
            switch (_TrcPara[1]._TraceMode)
            {
                case 0:
                    tDT.Rows[tIndex][3] = "Clear Write";
                    break;
                case 1:
                    tDT.Rows[tIndex][3] = "Max Hold";
                    break;
                case 2:
                    tDT.Rows[tIndex][3] = "Min Hold";
                    break;
                case 3:
                    tDT.Rows[tIndex][3] = "View";
                    break;
                case 4:
                    tDT.Rows[tIndex][3] = "Blank";
                    break;
            }
            tDT.Rows[tIndex][4] = "Mode";
            switch (_TrcPara[2]._TraceMode)
            {
                case 0:
                    tDT.Rows[tIndex][5] = "Clear Write";
                    break;
                case 1:
                    tDT.Rows[tIndex][5] = "Max Hold";
                    break;
                case 2:
                    tDT.Rows[tIndex][5] = "Min Hold";
                    break;
                case 3:
                    tDT.Rows[tIndex][5] = "View";
                    break;
                case 4:
                    tDT.Rows[tIndex][5] = "Blank";
                    break;
            }
            tDT.Rows[tIndex][6] = "Mode";
            switch (_TrcPara[3]._TraceMode)
            {
                case 0:
                    tDT.Rows[tIndex][7] = "Clear Write";
                    break;
                case 1:
                    tDT.Rows[tIndex][7] = "Max Hold";
                    break;
                case 2:
                    tDT.Rows[tIndex][7] = "Min Hold";
                    break;
                case 3:
                    tDT.Rows[tIndex][7] = "View";
                    break;
                case 4:
                    tDT.Rows[tIndex][7] = "Blank";
                    break;
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Detector";
            switch (_TrcPara[0]._TraceDte)
            {
                case 0:
                    tDT.Rows[tIndex][1] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][1] = "Normal";
                    break;
                case 2:
                    tDT.Rows[tIndex][1] = "Average";
                    break;
                case 3:
                    tDT.Rows[tIndex][1] = "Pos Peak";
                    break;
                case 4:
                    tDT.Rows[tIndex][1] = "Sample";
                    break;
                case 5:
                    tDT.Rows[tIndex][1] = "Neg Peak";
                    break;
            }
            tDT.Rows[tIndex][2] = "Detector";
            switch (_TrcPara[1]._TraceDte)
            {
                case 0:
                    tDT.Rows[tIndex][3] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][3] = "Normal";
                    break;
                case 2:
                    tDT.Rows[tIndex][3] = "Average";
                    break;
                case 3:
                    tDT.Rows[tIndex][3] = "Pos Peak";
                    break;
                case 4:
                    tDT.Rows[tIndex][3] = "Sample";
                    break;
                case 5:
                    tDT.Rows[tIndex][3] = "Neg Peak";
                    break;
            }
            tDT.Rows[tIndex][4] = "Detector";
            switch (_TrcPara[2]._TraceDte)
            {
                case 0:
                    tDT.Rows[tIndex][5] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][5] = "Normal";
                    break;
                case 2:
                    tDT.Rows[tIndex][5] = "Average";
                    break;
                case 3:
                    tDT.Rows[tIndex][5] = "Pos Peak";
                    break;
                case 4:
                    tDT.Rows[tIndex][5] = "Sample";
                    break;
                case 5:
                    tDT.Rows[tIndex][5] = "Neg Peak";
                    break;
            }
            tDT.Rows[tIndex][6] = "Detector";
            switch (_TrcPara[3]._TraceDte)
            {
                case 0:
                    tDT.Rows[tIndex][7] = "Auto";
                    break;
                case 1:
                    tDT.Rows[tIndex][7] = "Normal";
                    break;
                case 2:
                    tDT.Rows[tIndex][7] = "Average";
                    break;
                case 3:
                    tDT.Rows[tIndex][7] = "Pos Peak";
                    break;
                case 4:
                    tDT.Rows[tIndex][7] = "Sample";
                    break;
                case 5:
                    tDT.Rows[tIndex][7] = "Neg Peak";
                    break;
            }
        }

        /// <summary>
        /// Adds the "Trace Data:" heading and the X/Y column labels that match the layout of
        /// StoreSATraceData; spectrogram files get their own heading in StoreSPETraceData instead.
        /// </summary>
        void StoreTraceHeader(eFileType _fileType)
        {
            if (_fileType == eFileType.SPE)
            {
                return;
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Trace Data:";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Trace1 X";
            tDT.Rows[tIndex][1] = "Trace1 Y";
            tDT.Rows[tIndex][2] = "Trace2 X";
            tDT.Rows[tIndex][3] = "Trace2 Y";
            tDT.Rows[tIndex][4] = "Trace3 X";
            tDT.Rows[tIndex][5] = "Trace3 Y";
            tDT.Rows[tIndex][6] = "Trace4 X";
            tDT.Rows[tIndex][7] = "Trace4 Y";
        }

        /// <summary>
        /// Writes one row per trace point, _DATA_NUM rows, with X and Y of trace n in columns 2n
        /// and 2n + 1. X prints rounded to whole units, and Y passes through ReturnPSDValue and
        /// prints with four decimals; blank traces get empty cells so the columns stay aligned.
        /// </summary>
        void StoreSATraceData()
        {
            for (int i = 0; i < cTraceDatas._DATA_NUM; i++)
            {
                tDT.Rows.Add(tDT.NewRow()); // new row
                tIndex++;
                if ((byte)eTraceModes.BLANK == _TrcPara[0]._TraceMode)
                {
                    tDT.Rows[tIndex][0] = "";
                    tDT.Rows[tIndex][1] = "";
                }
                else
                {
                    tDT.Rows[tIndex][0] = _Traces[0]._TraceXData[i].ToString("0");
                    tDT.Rows[tIndex][1] = _SpePara.ReturnPSDValue(_Traces[0]._TraceYData[i]).ToString("0.0000");
                }
                if ((byte)eTraceModes.BLANK == _TrcPara[1]._TraceMode)
                {
                    tDT.Rows[tIndex][2] = "";
                    tDT.Rows[tIndex][3] = "";
                }
                else
                {
                    tDT.Rows[tIndex][2] = _Traces[1]._TraceXData[i].ToString("0");
                    tDT.Rows[tIndex][3] = _SpePara.ReturnPSDValue(_Traces[1]._TraceYData[i]).ToString("0.0000");
                }
                if ((byte)eTraceModes.BLANK == _TrcPara[2]._TraceMode)
                {
                    tDT.Rows[tIndex][4] = "";
                    tDT.Rows[tIndex][5] = "";
                }
                else
                {
                    tDT.Rows[tIndex][4] = _Traces[2]._TraceXData[i].ToString("0");
                    tDT.Rows[tIndex][5] = _SpePara.ReturnPSDValue(_Traces[2]._TraceYData[i]).ToString("0.0000");
                }
                if ((byte)eTraceModes.BLANK == _TrcPara[3]._TraceMode)
                {
                    tDT.Rows[tIndex][6] = "";
                    tDT.Rows[tIndex][7] = "";
                }
                else
                {
                    tDT.Rows[tIndex][6] = _Traces[3]._TraceXData[i].ToString("0");
                    tDT.Rows[tIndex][7] = _SpePara.ReturnPSDValue(_Traces[3]._TraceYData[i]).ToString("0.0000");
                }
            }
        }

        /// <summary>
        /// Writes spectrogram frames, each as an optional header row and one row of _DATA_NUM
        /// amplitudes. The header row fills cells up to index 10, so it relies on the table having
        /// at least 11 columns.
        /// </summary>
        void StoreSPETraceData(bool HeaderFlag)
        {
            if (HeaderFlag)
            {
                tDT.Rows.Add(tDT.NewRow()); // new row
                tIndex++;
                tDT.Rows[tIndex][0] = "";
                tDT.Rows[tIndex][1] = "";
                tDT.Rows[tIndex][2] = "";
                tDT.Rows[tIndex][3] = "";
                tDT.Rows[tIndex][4] = "";
                tDT.Rows[tIndex][5] = "";
                tDT.Rows[tIndex][6] = "";
                tDT.Rows[tIndex][7] = "";

                tDT.Rows.Add(tDT.NewRow()); // new row
                tIndex++;
                tDT.Rows[tIndex][0] = "Spectrogram Data:";
                tDT.Rows[tIndex][1] = "";
                tDT.Rows[tIndex][2] = "";
                tDT.Rows[tIndex][3] = "";
                tDT.Rows[tIndex][4] = "";
                tDT.Rows[tIndex][5] = "";
                tDT.Rows[tIndex][6] = "";
                tDT.Rows[tIndex][7] = "";
            }


            // A progress window sized to frameCount is shown during the loop and advanced once per
            // frame.
            ExportProgress pgbar = new ExportProgress();
            pgbar.SetProgressBar(_SpectrogramPara.frameCount);
            pgbar.Show();

            for (int i = 0; i < _SpectrogramPara.frameCount; i++)
            {
                if (HeaderFlag)
                {
                    tDT.Rows.Add(tDT.NewRow()); // new row
                    tIndex++;
                    tDT.Rows[tIndex][0] = "Frame Num:";
                    tDT.Rows[tIndex][1] = "#" + (i + 1).ToString();
                    tDT.Rows[tIndex][2] = "Measured Time";
                    // Time fields are joined as hour:minute:second month.date.year, each formatted
                    // with the hexadecimal specifier "x".
                    tDT.Rows[tIndex][3] = ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.hour.ToString("x") + ":"
                                        + ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.minute.ToString("x") + ":"
                                        + ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.second.ToString("x") + " "
                                        + ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.month.ToString("x") + "."
                                        + ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.date.ToString("x") + "."
                                        + ((cSPEFramePara)_SpectrogramPara.frame[i]).absTime.year.ToString("x");
                    tDT.Rows[tIndex][4] = "Relative Meaured Time:";
                    tDT.Rows[tIndex][5] = ((cSPEFramePara)_SpectrogramPara.frame[i]).measTime.ToString("0.000");
                    tDT.Rows[tIndex][6] = "Start Frequency:";
                    tDT.Rows[tIndex][7] = ((cSPEFramePara)_SpectrogramPara.frame[i]).measPara.startFreq.ToString("0");
                    tDT.Rows[tIndex][8] = "Stop Frequency:";
                    // The stop frequency is not stored per frame; it is start frequency plus span.
                    tDT.Rows[tIndex][9] = (((cSPEFramePara)_SpectrogramPara.frame[i]).measPara.startFreq + ((cSPEFramePara)_SpectrogramPara.frame[i]).measPara.freqSpan).ToString("0");
                    tDT.Rows[tIndex][10] = "Amplitude Data:(Below)";
                }

                tDT.Rows.Add(tDT.NewRow()); // new row
                tIndex++;
                for (int j = 0; j < cTraceDatas._DATA_NUM; j++)
                {
                    // Amplitudes go through ReturnPSDValue and print with two decimals, one frame
                    // per row in the file.
                    tDT.Rows[tIndex][j] = _SpePara.ReturnPSDValue(((cSPEFramePara)_SpectrogramPara.frame[i]).measValue[j]).ToString("0.00");
                }

                pgbar.ProgressGo();
            }

            pgbar.Close();
        }

        /// <summary>
        /// Adds a "Meas Parameters:" section for every type but DAT, which has no measurement
        /// block. Types not listed in the switch get only the two heading rows; SEM, spectrogram
        /// and tracking generator files hand off to their own helpers.
        /// </summary>
        void StoreMeasInf(eFileType _fileType)
        {
            if (_fileType == eFileType.DAT)
            {
                return;
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Meas Parameters:";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            String tempStr;
            switch (_fileType)
            {
                case eFileType.CHP:
                    tDT.Rows.Add(tDT.NewRow()); // new row
                    tIndex++;
                    tDT.Rows[tIndex][0] = "Int BW";
                    tDT.Rows[tIndex][1] = _ChpPara.IBW.ToString("0");
                    tDT.Rows[tIndex][2] = "";
                    tDT.Rows[tIndex][3] = "Channel Power";
                    tDT.Rows[tIndex][4] = _ChpPara.power.ToString("0.00");
                    tDT.Rows[tIndex][5] = "";
                    tDT.Rows[tIndex][6] = "Power Spectral Density";
                    tDT.Rows[tIndex][7] = _ChpPara.density.ToString("0.00");
                    break;
                case eFileType.ACP:
                    tDT.Rows.Add(tDT.NewRow()); // new row
                    tIndex++;
                    tDT.Rows[tIndex][0] = "Main Channel";
                    tDT.Rows[tIndex][1] = _AcprPara.main.ToString("0");
                    tDT.Rows[tIndex][2] = "";
                    tDT.Rows[tIndex][3] = "Adj Channel";
                    tDT.Rows[tIndex][4] = _AcprPara.adjacent.ToString("0");
                    tDT.Rows[tIndex][5] = "";
                    tDT.Rows[tIndex][6] = "Channel Space";
                    tDT.Rows[tIndex][7] = _AcprPara.offset.ToString("0");

                    tDT.Rows.Add(tDT.NewRow()); // new row
                    tIndex++;
                    tDT.Rows[tIndex][0] = "Main Channel Power";
                    tDT.Rows[tIndex][1] = _AcprPara.mainpower.ToString("0.00");
                    tDT.Rows[tIndex][2] = "";
                    tDT.Rows[tIndex][3] = "Lower Channel Power";
                    tDT.Rows[tIndex][4] = _AcprPara.lowerpower.ToString("0.00");
                    tDT.Rows[tIndex][5] = "";
                    tDT.Rows[tIndex][6] = "Upper Channel Power";
                    tDT.Rows[tIndex][7] = _AcprPara.upperpower.ToString("0.00");

                    tDT.Rows.Add(tDT.NewRow()); // new row
                    tIndex++;
                    tDT.Rows[tIndex][0] = "";
                    tDT.Rows[tIndex][1] = "";
                    tDT.Rows[tIndex][2] = "";
                    tDT.Rows[tIndex][3] = "Lower ACPR";
                    // ACPR values are derived here as side-channel power minus main power.
                    // Example: lower -45.2 and main -10.0 print as -35.20.
                    tDT.Rows[tIndex][4] = (_AcprPara.lowerpower - _AcprPara.mainpower).ToString("0.00");
                    tDT.Rows[tIndex][5] = "";
                    tDT.Rows[tIndex][6] = "Upper ACPR";
                    tDT.Rows[tIndex][7] = (_AcprPara.upperpower - _AcprPara.mainpower).ToString("0.00");
                    break;
                case eFileType.OBW:
                    tDT.Rows.Add(tDT.NewRow()); // new row
                    tIndex++;
                    tDT.Rows[tIndex][0] = "Method";
                    if (_ObwPara.method == 0)
                    {
                        tDT.Rows[tIndex][1] = "Percent";
                    }
                    else
                    {
                        tDT.Rows[tIndex][1] = "dBc";
                    }
                    tDT.Rows[tIndex][2] = "";
                    tDT.Rows[tIndex][3] = "Percent(%)";
                    tDT.Rows[tIndex][4] = _ObwPara.percent.ToString("0.00");
                    tDT.Rows[tIndex][5] = "";
                    tDT.Rows[tIndex][6] = "dBc";
                    tDT.Rows[tIndex][7] = _ObwPara.dbc.ToString("0.00");

                    tDT.Rows.Add(tDT.NewRow()); // new row
                    tIndex++;
                    tDT.Rows[tIndex][0] = "";
                    tDT.Rows[tIndex][1] = "";
                    tDT.Rows[tIndex][2] = "";
                    tDT.Rows[tIndex][3] = "Occupied Bandwidth";
                    // Negative bandwidth or centroid values print as "--", which covers the -10
                    // centroid set by the OBW fallback in readMeasParaFromFile.
                    if (_ObwPara.bw < 0)
                    {
                        tDT.Rows[tIndex][4] = "--";
                    }
                    else
                    {
                        tDT.Rows[tIndex][4] = _ObwPara.bw.ToString("0");
                    }
                    tDT.Rows[tIndex][5] = "";
                    tDT.Rows[tIndex][6] = "Bandwidth Centroid";
                    if (_ObwPara.bcentroid < 0)
                    {
                        tDT.Rows[tIndex][7] = "--";
                    }
                    else
                    {
                        tDT.Rows[tIndex][7] = _ObwPara.bcentroid.ToString("0");
                    }
                    break;
                case eFileType.FSM:
                    tDT.Rows.Add(tDT.NewRow()); // new row
                    tIndex++;
                    tDT.Rows[tIndex][0] = "Antenna File Name:";
                    // The fixed 50-byte name array is decoded whole and ".ANT" is appended to the
                    // result.
                    tempStr = Encoding.ASCII.GetString(_FsmPara.antFileName);
                    tempStr += ".ANT";
                    tDT.Rows[tIndex][1] = tempStr;
                    tDT.Rows[tIndex][2] = "";
                    tDT.Rows[tIndex][3] = "";
                    tDT.Rows[tIndex][4] = "";
                    tDT.Rows[tIndex][5] = "";
                    tDT.Rows[tIndex][6] = "";
                    tDT.Rows[tIndex][7] = "";

                    tDT.Rows.Add(tDT.NewRow()); // new row
                    tIndex++;
                    tDT.Rows[tIndex][0] = "Antenna Points";
                    tDT.Rows[tIndex][1] = _FsmPara.antennaPoint.ToString("0");
                    tDT.Rows[tIndex][2] = "";
                    tDT.Rows[tIndex][3] = "Antenna Start Freq";
                    tDT.Rows[tIndex][4] = _FsmPara.antStartFreq.ToString("0");
                    tDT.Rows[tIndex][5] = "";
                    tDT.Rows[tIndex][6] = "Antenna Stop Freq";
                    tDT.Rows[tIndex][7] = _FsmPara.antStopFreq.ToString("0");
                    break;
                case eFileType.SEM:
                    StoreSEMMeasInf();
                    break;
                case eFileType.SPE:
                    StoreSpecMeasInf();
                    break;
                case eFileType.TGN:
                    StoreTGMeasInf();
                    break;
            }

        }

        /// <summary>
        /// Writes the reference channel settings, then a table with one column per offset band.
        /// This method is reached through StoreMeasInf, after StoreBasicInf has returned early for
        /// SEM, so the SEM header holds only the file row and these sections.
        /// </summary>
        void StoreSEMMeasInf()
        {
            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Ref Channel Parameter:";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Chan Int Bw";
            tDT.Rows[tIndex][1] = _SemPara.intBw.ToString("0");
            tDT.Rows[tIndex][2] = "Chan Span";
            tDT.Rows[tIndex][3] = _SemPara.spanBw.ToString("0");
            tDT.Rows[tIndex][4] = "Center Freq";
            tDT.Rows[tIndex][5] = _SemPara.chanCf.ToString("0");
            tDT.Rows[tIndex][6] = "Meas Type";
            if (_SemPara.measType == 0)
            {
                tDT.Rows[tIndex][7] = "Total Pwr Ref";
            }
            else
            {
                tDT.Rows[tIndex][7] = "PSD Ref";
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Sweep Time";
            tDT.Rows[tIndex][1] = _SemPara.sweTime.ToString("0.000000");
            tDT.Rows[tIndex][2] = "Sweep Time Mode";
            if (_SemPara.swpTimeFlag == 0)
            {
                tDT.Rows[tIndex][3] = "Auto";
            }
            else
            {
                tDT.Rows[tIndex][3] = "Man";
            }
            tDT.Rows[tIndex][4] = "Res BW";
            tDT.Rows[tIndex][5] = _SemPara.rbw.ToString("0");
            tDT.Rows[tIndex][6] = "Res BW Mode";
            if (_SemPara.rbwFlag == 0)
            {
                tDT.Rows[tIndex][7] = "Auto";
            }
            else
            {
                tDT.Rows[tIndex][7] = "Man";
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Avg Number";
            tDT.Rows[tIndex][1] = _SemPara.avgNum.ToString("0");
            tDT.Rows[tIndex][2] = "Avg State";
            if (_SemPara.avgFlag == 0)
            {
                tDT.Rows[tIndex][3] = "OFF";
            }
            else
            {
                tDT.Rows[tIndex][3] = "ON";
            }
            tDT.Rows[tIndex][4] = "Total Pwr Ref";
            tDT.Rows[tIndex][5] = _SemPara.totalPwr.ToString("0.00");
            tDT.Rows[tIndex][6] = "Total Pwr Ref Mode";
            if (_SemPara.totalPwrFlag == 0)
            {
                tDT.Rows[tIndex][7] = "Auto";
            }
            else
            {
                tDT.Rows[tIndex][7] = "Man";
            }


            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Offset Band Parameter:";
            tDT.Rows[tIndex][1] = "";
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "";
            tDT.Rows[tIndex][4] = "";
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "";
            tDT.Rows[tIndex][1] = "Offset A";
            tDT.Rows[tIndex][2] = "Offset B";
            tDT.Rows[tIndex][3] = "Offset C";
            tDT.Rows[tIndex][4] = "Offset D";
            tDT.Rows[tIndex][5] = "Offset E";
            tDT.Rows[tIndex][6] = "";
            tDT.Rows[tIndex][7] = "";
            // Reserves 21 rows first and then fills them column by column: row startOfOffsetItems
            // + k holds item k, and band i goes in column i + 1, so each band reads as a column
            // beside the labels.
            int startOfOffsetItems = tIndex + 1;

            for (int i = 0; i < 21; i++)
            {
                tDT.Rows.Add(tDT.NewRow());
                tIndex++;
            }

            tDT.Rows[startOfOffsetItems][0] = "Offset State";
            tDT.Rows[startOfOffsetItems + 1][0] = "Start Freq";
            tDT.Rows[startOfOffsetItems + 2][0] = "Stop Freq";
            tDT.Rows[startOfOffsetItems + 3][0] = "Sweep Time";
            tDT.Rows[startOfOffsetItems + 4][0] = "Sweep Time Mode";
            tDT.Rows[startOfOffsetItems + 5][0] = "Res BW";
            tDT.Rows[startOfOffsetItems + 6][0] = "Res BW Mode";
            tDT.Rows[startOfOffsetItems + 7][0] = "Meas BW";
            tDT.Rows[startOfOffsetItems + 8][0] = "Abs Start Amplitude";
            tDT.Rows[startOfOffsetItems + 9][0] = "Abs Stop Amplitude";
            tDT.Rows[startOfOffsetItems + 10][0] = "Abs Stop Mode";
            tDT.Rows[startOfOffsetItems + 11][0] = "Rel Start Amplitude";
            tDT.Rows[startOfOffsetItems + 12][0] = "Rel Stop Amplitude";
            tDT.Rows[startOfOffsetItems + 13][0] = "Rel Stop Mode";
            tDT.Rows[startOfOffsetItems + 14][0] = "Fail Mask";
            tDT.Rows[startOfOffsetItems + 15][0] = "Lower Peak Freq";
            tDT.Rows[startOfOffsetItems + 16][0] = "Lower Total Power";
            tDT.Rows[startOfOffsetItems + 17][0] = "Lower Meas Status";
            tDT.Rows[startOfOffsetItems + 18][0] = "Upper Peak Freq";
            tDT.Rows[startOfOffsetItems + 19][0] = "Upper Total Power";
            tDT.Rows[startOfOffsetItems + 20][0] = "Upper Meas Status";

            for (int i = 0; i < (int)eOffBand.TOTAL; i++)
            {
                if (_SemPara.offset[i].startFreqFlag == 0)
                {
                    tDT.Rows[startOfOffsetItems][i + 1] = "OFF";
                }
                else
                {
                    tDT.Rows[startOfOffsetItems][i + 1] = "ON";
                }
                tDT.Rows[startOfOffsetItems + 1][i + 1] = _SemPara.offset[i].startFreq.ToString("0");
                tDT.Rows[startOfOffsetItems + 2][i + 1] = _SemPara.offset[i].stopFreq.ToString("0");
                tDT.Rows[startOfOffsetItems + 3][i + 1] = _SemPara.offset[i].swpTime.ToString("0.000000");
                if (_SemPara.offset[i].swpTimeFlag == 0)
                {
                    tDT.Rows[startOfOffsetItems + 4][i + 1] = "Auto";
                }
                else
                {
                    tDT.Rows[startOfOffsetItems + 4][i + 1] = "Man";
                }
                tDT.Rows[startOfOffsetItems + 5][i + 1] = _SemPara.offset[i].rbw.ToString("0");
                if (_SemPara.offset[i].rbwFlag == 0)
                {
                    tDT.Rows[startOfOffsetItems + 6][i + 1] = "Auto";
                }
                else
                {
                    tDT.Rows[startOfOffsetItems + 6][i + 1] = "Man";
                }
                tDT.Rows[startOfOffsetItems + 7][i + 1] = _SemPara.offset[i].measBw.ToString("0");
                tDT.Rows[startOfOffsetItems + 8][i + 1] = _SemPara.offset[i].absStart.ToString("0.00");
                tDT.Rows[startOfOffsetItems + 9][i + 1] = _SemPara.offset[i].absStop.ToString("0.00");
                if (_SemPara.offset[i].absStopFlag == 0)
                {
                    tDT.Rows[startOfOffsetItems + 10][i + 1] = "Couple";
                }
                else
                {
                    tDT.Rows[startOfOffsetItems + 10][i + 1] = "Man";
                }
                tDT.Rows[startOfOffsetItems + 11][i + 1] = _SemPara.offset[i].relStart.ToString("0.00");
                tDT.Rows[startOfOffsetItems + 12][i + 1] = _SemPara.offset[i].relStop.ToString("0.00");
                if (_SemPara.offset[i].relStopFlag == 0)
                {
                    tDT.Rows[startOfOffsetItems + 13][i + 1] = "Couple";
                }
                else
                {
                    tDT.Rows[startOfOffsetItems + 13][i + 1] = "Man";
                }
                // Fail mask codes 0 to 3 map to the four rule names; any other code leaves the
                // cell empty.
                switch (_SemPara.offset[i].failMask)
                {
                    case 0:
                        tDT.Rows[startOfOffsetItems + 14][i + 1] = "Absolute";
                        break;
                    case 1:
                        tDT.Rows[startOfOffsetItems + 14][i + 1] = "Relative";
                        break;
                    case 2:
                        tDT.Rows[startOfOffsetItems + 14][i + 1] = "Abs AND Rel";
                        break;
                    case 3:
                        tDT.Rows[startOfOffsetItems + 14][i + 1] = "Abs OR Rel";
                        break;
                }
                tDT.Rows[startOfOffsetItems + 15][i + 1] = _SemPara.offset[i].peakFreqLower.ToString("0");
                tDT.Rows[startOfOffsetItems + 16][i + 1] = _SemPara.offset[i].totalPwrLower.ToString("0.00");
                if (_SemPara.offset[i].failPassLower == 0)
                {
                    tDT.Rows[startOfOffsetItems + 17][i + 1] = "PASS";
                }
                else
                {
                    tDT.Rows[startOfOffsetItems + 17][i + 1] = "FAIL";
                }
                tDT.Rows[startOfOffsetItems + 18][i + 1] = _SemPara.offset[i].peakFreqUpper.ToString("0");
                tDT.Rows[startOfOffsetItems + 19][i + 1] = _SemPara.offset[i].totalPwrUpper.ToString("0.00");
                if (_SemPara.offset[i].failPassUpper == 0)
                {
                    tDT.Rows[startOfOffsetItems + 20][i + 1] = "PASS";
                }
                else
                {
                    tDT.Rows[startOfOffsetItems + 20][i + 1] = "FAIL";
                }
            }
        }

        /// <summary>
        /// Prints the spectrogram frame count, update interval and detector and averaging settings
        /// in two rows; detector codes 0 to 4 have names, and other codes leave the cell empty.
        /// </summary>
        void StoreSpecMeasInf()
        {
            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Frame Count";
            tDT.Rows[tIndex][1] = _SpectrogramPara.frameCount.ToString("0");
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "Update Interval State";
            if (_SpectrogramPara.UGIntervalFlag == 0)
            {
                tDT.Rows[tIndex][4] = "OFF";
            }
            else
            {
                tDT.Rows[tIndex][4] = "ON";
            }
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "Update Interval Value";
            tDT.Rows[tIndex][7] = _SpectrogramPara.UGInterval.ToString("0.000") + " s";

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Detector Type";
            switch (_SpectrogramPara.detectorType)
            {
                case 0:
                    tDT.Rows[tIndex][1] = "Normal";
                    break;
                case 1:
                    tDT.Rows[tIndex][1] = "Average";
                    break;
                case 2:
                    tDT.Rows[tIndex][1] = "Pos Peak";
                    break;
                case 3:
                    tDT.Rows[tIndex][1] = "Sample";
                    break;
                case 4:
                    tDT.Rows[tIndex][1] = "Neg Peak";
                    break;
            }
            tDT.Rows[tIndex][2] = "";
            tDT.Rows[tIndex][3] = "Average State";
            if (_SpectrogramPara.averageFlag == 0)
            {
                tDT.Rows[tIndex][4] = "OFF";
            }
            else
            {
                tDT.Rows[tIndex][4] = "ON";
            }
            tDT.Rows[tIndex][5] = "";
            tDT.Rows[tIndex][6] = "Average Number";
            tDT.Rows[tIndex][7] = _SpectrogramPara.averageNum.ToString("0");
        }

        /// <summary>
        /// Prints tracking generator state in two rows; the savetrace flag prints Trace1 for 0 and
        /// Trace4 for any other value.
        /// </summary>
        void StoreTGMeasInf()
        {
            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Output Amplitude State";
            if (_TGPara.outputflag == 0)
            {
                tDT.Rows[tIndex][1] = "OFF";
            }
            else
            {
                tDT.Rows[tIndex][1] = "ON";
            }
            tDT.Rows[tIndex][2] = "Normalize State";
            if (_TGPara.normflag == 0)
            {
                tDT.Rows[tIndex][3] = "OFF";
            }
            else
            {
                tDT.Rows[tIndex][3] = "ON";
            }
            tDT.Rows[tIndex][4] = "Ref Trace";
            if (_TGPara.savetrace == 0)
            {
                tDT.Rows[tIndex][5] = "Trace1";
            }
            else
            {
                tDT.Rows[tIndex][5] = "Trace4";
            }
            tDT.Rows[tIndex][6] = "Ref Trace State";
            if (_TGPara.reftraceflag == 0)
            {
                tDT.Rows[tIndex][7] = "BLANK";
            }
            else
            {
                tDT.Rows[tIndex][7] = "VIEW";
            }

            tDT.Rows.Add(tDT.NewRow()); // new row
            tIndex++;
            tDT.Rows[tIndex][0] = "Amplitude";
            // Amplitude shows the stored level plus its offset. Example: ampt -20 and amptoffset 3
            // print as -17.00.
            tDT.Rows[tIndex][1] = (_TGPara.ampt + _TGPara.amptoffset).ToString("0.00");
            tDT.Rows[tIndex][2] = "Amplitude Offset";
            tDT.Rows[tIndex][3] = (_TGPara.amptoffset).ToString("0.00");
            tDT.Rows[tIndex][4] = "Norm Ref Position";
            tDT.Rows[tIndex][5] = _TGPara.normposnypoint.ToString("0");
            tDT.Rows[tIndex][6] = "Norm Ref Level";
            tDT.Rows[tIndex][7] = _TGPara.normlvl.ToString("0.00");
        }

        /// <summary>
        /// Writes the DEM header through the cursor helpers, three name/value pairs per 6-column
        /// row. The AFM or AFSK set of items is chosen by _DemFileType, so it follows the extension
        /// read in ReadDataFromFile.
        /// </summary>
        void StoreDEMPara()
        {
            // The first newrow moves tIndex from -1 to 0 and sets tColIndex to 0, which the
            // addItem helpers need before writing.
            newrow();
            addItem("File:", OriginalFileName);
            newrow();
            newrow();
            addItem("Meas Parameters:", "");

            string[] tEqLPFNames, tAFMPositionNames, tFilterNames, tXPositionNames, tYPositionNames, tTriggerNames, tViewTypeNames;
            switch (_DemFileType)
            {
                case eDEMFileType.AFM:
                    newrow();
                    addItem("IFBW State", _AFMPara.S_U8IFBWFlag, "Auto", "Man");
                    addItem("IFBW Value", _AFMPara.S_FTIFBW, "0");
                    addItem("Auto IFBW Value", _AFMPara.R_FTAutoIFBW, "0");
                    addItem("EqLPF State", _AFMPara.S_U8EqLPFFlag, "Auto", "Man");
                    tEqLPFNames = new string[] { "Auto", "Off", "1/6 IFBW", "1/20 IFBW", "1/60 IFBW", "1/200 IFBW", "1/600 IFBW", "1/2000 IFBW" };
                    // The stored code indexes tEqLPFNames; a code of 8 or more leaves the value
                    // cell empty.
                    addItem("Auto EqLPF Value", _AFMPara.R_U8AutoEqLPF, tEqLPFNames);
                    addItem("EqLPF Value", _AFMPara.S_U8EqLPF, tEqLPFNames);
                    addItem("Average State", _AFMPara.S_U8AveFlag);
                    // Passing true picks the overload that prints the byte as a number instead of
                    // mapping it to OFF/ON.
                    addItem("Average Number", _AFMPara.S_U8AveNum, true);
                    addItem("Average Count", _AFMPara.S_U8Avecnt, true);
                    addItem("Result Type", _AFMPara.S_U8ResultTypeFlag, "%", "dB");
                    tAFMPositionNames = new string[] { "Left", "Center", "Right" };
                    addItem("X Ref Position", _AFMPara.S_U8XRefPosition, tAFMPositionNames);
                    addItem("X Ref Value", _AFMPara.S_FTXRefValue, "0.00");
                    addItem("X Auto Scale State", _AFMPara.S_U8XAutoScaleFlag);
                    addItem("X Scale/DIV", _AFMPara.S_FTXScaleDiv, "0.00");
                    addItem("Auto X Scale/DIV", _AFMPara.R_FTAutoXScaleDIV, "0.00");
                    addItem("Y Ref Position", _AFMPara.S_U8YRefPosition, tAFMPositionNames);
                    addItem("Y Ref Value", _AFMPara.S_FTYRefValue, "0.00");
                    addItem("Y Auto Scale State", _AFMPara.S_U8YAutoScaleFlag);
                    addItem("Y Scale/DIV", _AFMPara.S_FTYScaleDiv, "0.00");
                    addItem("Auto Y Scale/DIV", _AFMPara.R_FTYScaleDiv, "0.00");
                    addItem("Y Ext Gain", _AFMPara.S_FTExtGain, "0.00");
                    addItem("Detector", _AFMPara.S_U8Detector, tAFMPositionNames);
                    addItem("Peak Hold State", _AFMPara.S_U8PeakHoldFlag);
                    addItem("Sweep State", _AFMPara.S_U8SingContFlag, "Single", "Cont");
                    addItem("Auto Carrier Frequency State", _AFMPara.S_U8AutoCarrFreqFlag);
                    addItem("Limit State", _AFMPara.S_U8LimitFlag);
                    addItem("Limit Carrier Power", _AFMPara.S_FTLmCarrPow, "0.00");
                    addItem("Limit AM Depth Up", _AFMPara.S_FTLmDFUp, "0.00");
                    addItem("Limit AM Depth Low", _AFMPara.S_FTLmDFLow, "0.00");
                    addItem("Limit Carr Freq offset Upper", _AFMPara.S_FTLmCarrFreqOff, "0.00");
                    addItem("Carrier Frequency", _AFMPara.S_DBcarrfreq, "0.00");
                    addItem("Carrier Frequency Step", _AFMPara.S_DBCarrFreqStep, "0.00");
                    // The trailing newrow closes the last, partly filled row, so the results
                    // section starts on a fresh row.
                    newrow();
                    break;
                case eDEMFileType.AFSK_WAVE:
                case eDEMFileType.AFSK_ERROR:
                case eDEMFileType.AFSK_SYMBOL:
                case eDEMFileType.AFSK_EYE:
                    newrow();
                    tFilterNames = new string[] { "Off", "Root Nyquist", "Nyquist", "Gaussian" };
                    addItem("Meas Filter", _AFSKPara.S_U8MeasFilter, tFilterNames);
                    addItem("Ref Filter", _AFSKPara.S_U8RefFilter, tFilterNames);
                    addItem("Filter Symbols", _AFSKPara.S_U8FiltSymbol, true);
                    addItem("Average State", _AFSKPara.S_U8AveFlag);
                    addItem("Average Number", _AFSKPara.S_U8AveNum, true);
                    addItem("Average Count", _AFSKPara.S_U8Avecnt, true);
                    addItem("X Auto Scale", _AFSKPara.S_U8XAutoScaleFlag);
                    tXPositionNames = new string[] { "Left", "Center", "Right" };
                    addItem("X Ref Position", _AFSKPara.S_U8XRefPosition, tXPositionNames);
                    addItem("X Ref Value", _AFSKPara.S_FTXRefValue, "0");
                    addItem("X Scale/DIV", _AFSKPara.S_FTXScaleDiv, "0");
                    addItem("Y Auto Scale", _AFSKPara.S_U8YAutoScaleFlag);
                    tYPositionNames = new string[] { "Top", "Center", "Bottom" };
                    addItem("Y Ref Position", _AFSKPara.S_U8YRefPosition, tYPositionNames);
                    addItem("Y Ref Value", _AFSKPara.S_FTYRefValue, "0.00");
                    addItem("Y Scale/DIV", _AFSKPara.S_FTYScaleDiv, "0");
                    addItem("Auto Y Scale/DIV", _AFSKPara.R_FTYScaleDiv, "0");
                    addItem("Ext Gain", _AFSKPara.S_FTExtGain, "0.00");
                    addItem("Sweep State", _AFSKPara.S_U8SingContFlag, "Single", "Continuous");
                    addItem("Auto Carrier Frequency", _AFSKPara.S_U8AutoCarrFreqFlag);
                    tTriggerNames = new string[] { "Free Run", "RF Trigger", "EXT Trigger" };
                    addItem("Trigger", _AFSKPara.S_U8TriggerFlag, tTriggerNames);
                    addItem("Trigger Delay State", _AFSKPara.S_U8TrigDelayFlag);
                    addItem("EXT Trigger Slope", _AFSKPara.S_U8TrigSlop, "Rise", "Fall");
                    addItem("RF Trigger Level", _AFSKPara.S_FTTrigLevel, "0.00");
                    addItem("Trigger Delay Value", _AFSKPara.S_FTTrigDelay, "0.000000000");
                    tViewTypeNames = new string[] { "Symbol", "Waveform", "ASK Error", "Eye Diagram" };
                    addItem("View Type", _AFSKPara.S_U8ViewDispFlag, tViewTypeNames);
                    addItem("Meas Length", _AFSKPara.S_U16MeasLength);
                    addItem("Symbol Rate", _AFSKPara.S_FTSymbolRate, "0");
                    addItem("Alpha/Bbt", _AFSKPara.S_FTAlphaBbT, "0.000");
                    addItem("Limit State", _AFSKPara.S_U8LimitFlag);
                    addItem("Limit Carrier Power Upper", _AFSKPara.S_FTLmCarrPow, "0.00");
                    addItem("Limit Depth Upper", _AFSKPara.S_FTLmDFUp, "0.00");
                    addItem("Limit Depth Lower", _AFSKPara.S_FTLmDFLow, "0.00");
                    addItem("Limit Carrier Freq Offset Upper", _AFSKPara.S_FTLmCarrFreqOff, "0");
                    addItem("Carrier Frequency", _AFSKPara.S_DBcarrfreq, "0");
                    addItem("Carrier Frequency Step", _AFSKPara.S_DBCarrFreqStep, "0");
                    newrow();
                    break;
            }
        }

        /// <summary>
        /// Writes the DEM results for the loaded type. AM and FM share the same result fields and
        /// differ only in labels, while ASK and FSK print different fields; symbol files then add
        /// their raw samples.
        /// </summary>
        void StoreDEMData()
        {
            switch (_DemFileType)
            {
                case eDEMFileType.AFM:
                    newrow();
                    addItem("Meas Results:", "");
                    newrow();
                    addItem("Carrier Power", _AFMPara.R_FTCarrPow, "0.00");
                    addItem("Carrier Power Max", _AFMPara.R_FTCarrPowMax, "0.00");
                    addItem("Carrier Power Min", _AFMPara.R_FTCarrPowMin, "0.00");
                    if (_AFMType == eAFMType.AM)
                    {
                        addItem("AM Depth", _AFMPara.R_FTDepthDevi, "0.00");
                        addItem("AM Depth Max", _AFMPara.R_FTDepthDeviMax, "0.00");
                        addItem("AM Depth Min", _AFMPara.R_FTDepthDeviMin, "0.00");
                    }
                    else
                    {
                        addItem("FM Deviation", _AFMPara.R_FTDepthDevi, "0.00");
                        addItem("FM Deviation Max", _AFMPara.R_FTDepthDeviMax, "0.00");
                        addItem("FM Deviation Min", _AFMPara.R_FTDepthDeviMin, "0.00");
                    }

                    addItem("Modulation Rate", _AFMPara.R_FTModRate, "0.00");
                    addItem("Modulation Rate Max", _AFMPara.R_FTModRateMax, "0.00");
                    addItem("Modulation Rate Min", _AFMPara.R_FTModRateMin, "0.00");
                    addItem("SINAD", _AFMPara.R_FTSINAD, "0.00");
                    addItem("SINAD Max", _AFMPara.R_FTSINADMax, "0.00");
                    addItem("SINAD Min", _AFMPara.R_FTSINADMin, "0.00");
                    addItem("Carrier Freq Offset", _AFMPara.R_FTCarrFreqOff, "0.00");
                    addItem("Carrier Freq Offset Max", _AFMPara.R_FTCarrFreqOffMax, "0.00");
                    addItem("Carrier Freq Offset Min", _AFMPara.R_FTCarrFreqOffMin, "0.00");
                    break;
                case eDEMFileType.AFSK_WAVE:
                case eDEMFileType.AFSK_ERROR:
                case eDEMFileType.AFSK_SYMBOL:
                case eDEMFileType.AFSK_EYE:
                    newrow();
                    addItem("Meas Results:", "");
                    newrow();
                    addItem("Carrier Power", _AFSKPara.R_FTCarrPow, "0.00");
                    addItem("Carrier Power Max", _AFSKPara.R_FTCarrPowMax, "0.00");
                    addItem("Carrier Power Min", _AFSKPara.R_FTCarrPowMin, "0.00");
                    addItem("Carrier Frequency Offset", _AFSKPara.R_FTCarrFreqOff, "0.00");
                    addItem("Carrier Frequency Offset Max", _AFSKPara.R_FTCarrFreqOffMax, "0.00");
                    addItem("Carrier Frequency Offset Min", _AFSKPara.R_FTCarrFreqOffMin, "0.00");
                    if (_AFSKType == eAFSKType.ASK)
                    {
                        addItem("ASK Error", _AFSKPara.R_FTASKError, "0.00");
                        addItem("ASK Error Max", _AFSKPara.R_FTASKErrorMax, "0.00");
                        addItem("ASK Error Min", _AFSKPara.R_FTASKErrorMin, "0.00");
                        addItem("ASK Depth", _AFSKPara.R_FTASKDepth, "0.00");
                        addItem("ASK Depth Max", _AFSKPara.R_FTASKDepthMax, "0.00");
                        addItem("ASK Depth Min", _AFSKPara.R_FTASKDepthMin, "0.00");
                        addItem("ASK Index", _AFSKPara.R_FTASKIndex, "0.00");
                        addItem("ASK Index Max", _AFSKPara.R_FTASKIndexMax, "0.00");
                        addItem("ASK Index Min", _AFSKPara.R_FTASKIndexMin, "0.00");
                    }
                    else 
                    {
                        addItem("FSK Deviation", _AFSKPara.R_FTFSKDevi, "0.00");
                        addItem("FSK Deviation Max", _AFSKPara.R_FTFSKDeviMax, "0.00");
                        addItem("FSK Deviation Min", _AFSKPara.R_FTFSKDeviMin, "0.00");
                        addItem("FSK Error", _AFSKPara.R_FTFSKError, "0.00");
                        addItem("FSK Error Max", _AFSKPara.R_FTFSKErrorMax, "0.00");
                        addItem("FSK Error Min", _AFSKPara.R_FTFSKErrorMin, "0.00");
                        addItem("Mag Error", _AFSKPara.R_FTFSKMagErr, "0.00");
                        addItem("Mag Error Max", _AFSKPara.R_FTFSKMagErrMax, "0.00");
                        addItem("Mag Error Min", _AFSKPara.R_FTFSKMagErrMin, "0.00");
                    }
                    break;
            }
            if (_DemFileType == eDEMFileType.AFSK_SYMBOL)
            {
                newrow();
                newrow();
                addItem("Meas Data:", "");
                for (int i = 0; i < _AFSKPara.S_U16MeasLength; i++)
                {
                    // addData(float) calls newrow itself, so each symbol value takes its own row
                    // in column 0.
                    addData(_OridataArray[i], "0");
                }
            }
        }

        /// <summary>
        /// Writes the power-meter header: file row, settings as four name/value pairs per 8-column
        /// row, then the chart heading and the &lt;Time&gt;/&lt;Power&gt; labels for the rows
        /// StorePowData adds.
        /// </summary>
        void StorePowPara()
        {
            newrow();
            addItem("File:", OriginalFileName);
            newrow();
            newrow();
            addItem("Power Meter Parameters:", "");
            newrow();
            // The ushort overload with a bool maps 0 to OFF and 1 to ON; any other value leaves
            // the value cell empty.
            addItem("Relative State", _PowPara.RelFlag, true);
            addItem("Relative Value", _PowPara.Rel, "0.00");
            addItem("Offset State", _PowPara.OffsetFlag, true);
            addItem("Offset Value", _PowPara.Offset, "0.00");
            addItem("Power Auto Range State", _PowPara.PowerAutoRangeFlag, true);
            addItem("Power Range", _PowPara.PowerRangeFlag, "Lower", "Upper");
            addItem("Average State", _PowPara.AverageFlag, true);
            addItem("Average Number State", _PowPara.AutoAvgCntFlag, "Auto", "Man");
            addItem("Average Number", _PowPara.AvgCnt);
            addItem("Step Detect State", _PowPara.StepDetectFlag, true);
            addItem("Measure Interval", _PowPara.MeasInterval, "0.000000");
            addItem("Zero Type", _PowPara.ZeroTypeFlag, "INT", "EXT");
            addItem("Limit State", _PowPara.LimitFlag, true);
            addItem("Upper Limit", _PowPara.UpperLimit, "0.00");
            addItem("Lower Limit", _PowPara.LowerLimit, "0.00");
            addItem("Limit Failed Count", _PowPara.LimitFailCnt);
            newrow();
            newrow();
            addItem("Chart Data:", "");
            newrow();
            addItem("<Time>", "<Power>");
        }

        /// <summary>
        /// Writes one row per sample, time in column 0 and power in column 1, stopping at the first
        /// sample equal to -1000. Example: if entry 3 is -1000, only entries 0 to 2 are written and
        /// later entries are never looked at.
        /// </summary>
        void StorePowData()
        {
            for (int i = 0; i < _POWPOINTBUFSIZE; i++)
            {
                if (_PowPointBuf[i] == -1000)
                {
                    return;
                }
                newrow();
                addData(_PowTimeBuf[i], "0.000");
                addData(_PowPointBuf[i], "0.0000");
            }
        }

        /// <summary>
        /// Adds a row and moves the cursor to its first cell; every helper writes at
        /// tDT.Rows[tIndex], so this must run before the first write of each row.
        /// </summary>
        void newrow()
        {
            tDT.Rows.Add(tDT.NewRow()); // new row
            tColIndex = 0;
            tIndex++;
        }

        void addItem(string tName, byte tFlag)
        {
            addItem(tName, tFlag, "OFF", "ON");
        }

        void addItem(string tName, byte tFlag, string tZeroStr, string tOneStr)
        {
            addItem(tName, tFlag, new String[] { tZeroStr, tOneStr });
        }

        /// <summary>
        /// Writes the name at the cursor and, when tFlag is a valid index, tValues[tFlag] beside
        /// it; an out-of-range code leaves the value cell empty. The cursor then moves two columns
        /// and wraps to a new row at the table width. Example with 6 columns: pairs land in columns
        /// 0-1, 2-3 and 4-5, and the third brings tColIndex to 6, which opens a new row.
        /// </summary>
        void addItem(string tName, byte tFlag, string[] tValues)
        {
            tDT.Rows[tIndex][tColIndex] = tName;
            for (int i = 0; i < tValues.Length; i++)
            {
                if (tFlag == i)
                {
                    tDT.Rows[tIndex][tColIndex + 1] = tValues[i];
                }
            }
            tColIndex += 2;
            if (tColIndex == ColumnsCount)
            {
                newrow();
            }
        }

        void addItem(string tName, ushort tFlag, bool tstateflag)
        {
            addItem(tName, tFlag, "OFF", "ON");
        }

        void addItem(string tName, ushort tFlag, string tZeroStr, string tOneStr)
        {
            addItem(tName, tFlag, new String[] { tZeroStr, tOneStr });
        }

        /// <summary>
        /// The same name-lookup logic for ushort codes, with the same two-column step and wrap at
        /// ColumnsCount.
        /// </summary>
        void addItem(string tName, ushort tFlag, string[] tValues)
        {
            tDT.Rows[tIndex][tColIndex] = tName;
            for (int i = 0; i < tValues.Length; i++)
            {
                if (tFlag == i)
                {
                    tDT.Rows[tIndex][tColIndex + 1] = tValues[i];
                }
            }
            tColIndex += 2;
            if (tColIndex == ColumnsCount)
            {
                newrow();
            }
        }

        /// <summary>
        /// Prints the byte as a decimal number instead of a name, then steps and wraps like the
        /// other addItem overloads.
        /// </summary>
        void addItem(string tName, byte tByteValue, bool valueFlag)
        {
            tDT.Rows[tIndex][tColIndex] = tName;
            tDT.Rows[tIndex][tColIndex + 1] = tByteValue.ToString("0");
            tColIndex += 2;
            if (tColIndex == ColumnsCount)
            {
                newrow();
            }
        }

        /// <summary>
        /// Prints the ushort as a decimal number, with the same step and wrap.
        /// </summary>
        void addItem(string tName, ushort tUint16Value)
        {
            tDT.Rows[tIndex][tColIndex] = tName;
            tDT.Rows[tIndex][tColIndex + 1] = tUint16Value.ToString("0");
            tColIndex += 2;
            if (tColIndex == ColumnsCount)
            {
                newrow();
            }
        }

        /// <summary>
        /// The float and double overloads format the value with the caller's format string, then
        /// step and wrap.
        /// </summary>
        void addItem(string tName, float tFloatValue, string tFormatStr)
        {
            tDT.Rows[tIndex][tColIndex] = tName;
            tDT.Rows[tIndex][tColIndex + 1] = tFloatValue.ToString(tFormatStr);
            tColIndex += 2;
            if (tColIndex == ColumnsCount)
            {
                newrow();
            }
        }

        void addItem(string tName, double tDoubleValue, string tFormatStr)
        {
            tDT.Rows[tIndex][tColIndex] = tName;
            tDT.Rows[tIndex][tColIndex + 1] = tDoubleValue.ToString(tFormatStr);
            tColIndex += 2;
            if (tColIndex == ColumnsCount)
            {
                newrow();
            }
        }

        /// <summary>
        /// Places a name and a ready-made value; with an empty value it serves as a section
        /// heading.
        /// </summary>
        void addItem(string tName, string tvalue)
        {
            tDT.Rows[tIndex][tColIndex] = tName;
            tDT.Rows[tIndex][tColIndex + 1] = tvalue;
            tColIndex += 2;
            if (tColIndex == ColumnsCount)
            {
                newrow();
            }
        }

        /// <summary>
        /// Writes one value at the cursor and advances by one column, with no wrap check.
        /// </summary>
        void addData(byte tvalue)
        {
            tDT.Rows[tIndex][tColIndex] = tvalue.ToString("0");
            tColIndex++;
        }
        /// <summary>
        /// Opens a new row and writes the value in column 0 without moving the cursor.
        /// </summary>
        void addData(ushort tvalue)
        {
            newrow();
            tDT.Rows[tIndex][tColIndex] = tvalue.ToString("0");
        }
        /// <summary>
        /// Also opens a new row per value and writes in column 0, which gives one value per line.
        /// </summary>
        void addData(float tvalue, string formatstr)
        {
            newrow();
            {
                tDT.Rows[tIndex][tColIndex] = tvalue.ToString(formatstr);
            }
        }
        /// <summary>
        /// Writes at the cursor and advances one column with no wrap; the caller opens rows, as
        /// StorePowData does before each pair.
        /// </summary>
        void addData(double tvalue, string fomatstr)
        {
            tDT.Rows[tIndex][tColIndex] = tvalue.ToString(fomatstr);
            tColIndex++;
        }

        /// <summary>
        /// Reads a binary limit file into _N9340LimPara: header fields from offset 26, then a fixed
        /// block of _POINT_NUM points from offset 256, then a counted point list. It is the reverse
        /// of writeN9340Lim; any exception closes the file, shows a message box and returns false.
        /// </summary>
        public bool readN9340Lim(string tPath)
        {
            BinaryReader br = null;
            try
            {
                br = new BinaryReader(new FileStream(tPath, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read));
                br.BaseStream.Position = 26;
                // Frequencies are stored in Hz and kept in MHz here. Example: 1.5e9 in the file
                // becomes 1500.
                _N9340LimPara.StartF = br.ReadDouble() * 1E-06;
                _N9340LimPara.StopF = br.ReadDouble() * 1E-06;
                _N9340LimPara.RefLev = br.ReadDouble();
                _N9340LimPara.ScaleType = br.ReadByte();
                // Skips the byte where writeN9340Lim stores the scale-division code.
                br.ReadByte();
                _N9340LimPara.DataUnit = (EDATAUNIT)br.ReadByte();
                // When the key is present, the X type, X mode and offset follow; without it those
                // fields keep their prior values.
                if (0x1476 == br.ReadInt16())
                {
                    _N9340LimPara.XType = br.ReadByte();
                    _N9340LimPara.XMode = br.ReadByte();
                    _N9340LimPara.Offset = br.ReadDouble();
                }
                br.BaseStream.Position = 256;
                // Each fixed point is 18 bytes: amplitude, frequency and a ushort Y position;
                // their X positions are not stored.
                for (int i = 0; i < cN9340LimPara._POINT_NUM; i++)
                {
                    _N9340LimPara.MSKPoints[i]._Amplitude = br.ReadDouble();
                    _N9340LimPara.MSKPoints[i]._Frequency = br.ReadDouble();
                    _N9340LimPara.MSKPoints[i]._Point.Y = br.ReadUInt16();
                }
                // A ushort count precedes the list, and each list point is 20 bytes: amplitude,
                // frequency and ushort X and Y positions. The points are appended to the existing
                // list.
                uint Len = br.ReadUInt16();
                for (int i = 0; i < Len; i++)
                {
                    MSKPoint msk = new MSKPoint();
                    msk._Amplitude = br.ReadDouble();
                    msk._Frequency = br.ReadDouble();
                    msk._Point.X = br.ReadUInt16();
                    msk._Point.Y = br.ReadUInt16();
                    _N9340LimPara.MSKPointList.Add(msk);
                }
                br.Close();
                return true;
            }
            catch
            {
                if (br != null)
                {
                    br.Close();
                }
                MessageBox.Show("Open file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
        }

        /// <summary>
        /// Writes the limit points as a tab-delimited text file: a [DESCRIPTION] and [HEADER]
        /// section built from the scale, domain and mode fields, then a [DATA] section with one
        /// line per segment between consecutive points. readESALim expects the header lines in the
        /// order written here.
        /// </summary>
        public bool writeESALim(string tPath)
        {
            StreamWriter sw;
            try
            {
                sw = new StreamWriter(tPath);
            }
            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            try
            {
                sw.BaseStream.Position = 0;
                sw.Write("[DESCRIPTION]\r\n");
                sw.Write("Exported from N9340 Limit File\r\n");
                sw.Write("[HEADER]\r\n");
                sw.Write("Delimiter=TAB\r\n");
                string tXFormat = "";
                // XType 1 selects the time domain, written in microseconds with no decimals;
                // otherwise frequencies go out in MHz with six decimals.
                if (_N9340LimPara.XType == 1)
                {
                    sw.Write("Time Unit=usec\r\n");
                    tXFormat = "0";
                }
                else
                {
                    sw.Write("Frequency Unit=MHz\r\n");
                    tXFormat = "0.000000";
                }
                sw.Write("Limit Line Name=\r\n");
                sw.Write("Amplitude Unit=dBm\r\n");
                sw.Write("Margin=0.00\r\n");
                sw.Write("Frequency Interpolation=LIN\r\n");
                if (_N9340LimPara.ScaleType == 1)
                {
                    sw.Write("Amplitude Interpolation=LIN\r\n");
                }
                else
                {
                    sw.Write("Amplitude Interpolation=LOG\r\n");
                }
                if (_N9340LimPara.XType == 1)
                {
                    sw.Write("Domain=TIME\r\n");
                }
                else
                {
                    sw.Write("Domain=FREQ\r\n");
                }
                if (_N9340LimPara.XMode == 1)
                {
                    sw.Write("Mode=RELATIVE\r\n");
                }
                else
                {
                    sw.Write("Mode=FIXED\r\n");
                }
                sw.Write("Type=LOWER\r\n");
                sw.Write("\r\n");
                sw.Write("[DATA]\r\n");

                // Midpoint of the stored range, used to turn frequencies into offsets in relative
                // mode. Example: StartF 100 and StopF 200 give 150, so a point at 120 is written
                // as -30.000000.
                double tMidFreq = (_N9340LimPara.StartF + _N9340LimPara.StopF) / 2.0;

                // Each line pairs point i with point i + 1 as x1, amplitude1, x2, amplitude2, so n
                // points give n - 1 lines and a list of zero or one points gives none.
                for (int i = 0; i < _N9340LimPara.MSKPointList.Count - 1; i++)
                {
                    double tX1 = ((MSKPoint)_N9340LimPara.MSKPointList[i])._Frequency;
                    double tX2 = ((MSKPoint)_N9340LimPara.MSKPointList[i + 1])._Frequency;
                    if ((_N9340LimPara.XMode == 1) && (_N9340LimPara.XType == 0))
                    {
                        tX1 -= tMidFreq;
                        tX2 -= tMidFreq;
                    }
                    if (_N9340LimPara.XType == 1)
                    {
                        // Time values are multiplied by 1e6 for output. Example: 0.000025 is
                        // written as 25.
                        tX1 *= 1000000;
                        tX2 *= 1000000;
                    }
                    string str = tX1.ToString(tXFormat) + "\t" +
                        ((MSKPoint)_N9340LimPara.MSKPointList[i])._Amplitude.ToString("0.00") + "\t" +
                        tX2.ToString(tXFormat) + "\t" +
                        ((MSKPoint)_N9340LimPara.MSKPointList[i + 1])._Amplitude.ToString("0.00") + "\r\n";
                    sw.Write(str);
                }
                sw.Close();
                return true;
            }
            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                sw.Close();
                return false;
            }
        }

        /// <summary>
        /// Parses a tab-delimited limit file into _N9340LimPara and then computes a screen position
        /// for each point. Any parse or read exception closes the reader and returns false, with no
        /// message box.
        /// </summary>
        public bool readESALim(string tPath)
        {
            int nloop = 0;
            StreamReader sr;
            try
            {
                sr = new StreamReader(tPath);
            }
            catch
            {
                return false;
            }
            try
            {
                sr.BaseStream.Position = 0;
                // The first line has to be exactly "[DESCRIPTION]", and "[HEADER]" has to follow
                // within the next 11 lines, or false is returned.
                string line = sr.ReadLine();
                if (line != "[DESCRIPTION]")
                {
                    sr.Close();
                    return false;
                }
                while (sr.ReadLine() != "[HEADER]")
                {
                    nloop++;
                    if (nloop > 10)
                    {
                        sr.Close();
                        return false;
                    }
                }
                nloop = 0;
                // Searches for the "Frequency Interpolation" line, giving up after 11 lines.
                // Reaching the end of the file makes ReadLine return null, and the IndexOf call
                // then throws into the catch below.
                while (sr.ReadLine().IndexOf("Frequency Interpolation") < 0)
                {
                    nloop++;
                    if (nloop > 10)
                    {
                        sr.Close();
                        return false;
                    }
                }
                // The next three lines are taken, in this order, as amplitude interpolation,
                // domain and mode. Only the text after the last '=' counts, and anything other
                // than an exact LIN, TIME or RELATIVE takes the other branch.
                line = sr.ReadLine();
                string[] s;
                s = line.Split(new char[] { '=' });
                // LIN selects the linear scale with RefLev 31 and volts as unit; any other value
                // selects the log scale with RefLev 0 and dBm. The Y mapping below uses these
                // reference levels.
                if (s[s.Length - 1] == "LIN")
                {
                    _N9340LimPara.ScaleType = 1;
                    _N9340LimPara.RefLev = 31;
                    _N9340LimPara.DataUnit = EDATAUNIT.V;
                    _N9340LimPara.DefDataUnit = EDATAUNIT.V;
                }
                else
                {
                    _N9340LimPara.ScaleType = 0;
                    _N9340LimPara.RefLev = 0;
                    _N9340LimPara.DataUnit = EDATAUNIT.dBm;
                    _N9340LimPara.DefDataUnit = EDATAUNIT.dBm;
                }
                line = sr.ReadLine();
                s = line.Split(new char[] { '=' });
                if (s[s.Length - 1] == "TIME")
                {
                    _N9340LimPara.XType = 1;
                }
                else
                {
                    _N9340LimPara.XType = 0;
                }
                line = sr.ReadLine();
                s = line.Split(new char[] { '=' });
                if (s[s.Length - 1] == "RELATIVE")
                {
                    _N9340LimPara.XMode = 1;
                }
                else
                {
                    _N9340LimPara.XMode = 0;
                }
                nloop = 0;
                while (sr.ReadLine() != "[DATA]")
                {
                    nloop++;
                    if (nloop > 10)
                    {
                        sr.Close();
                        return false;
                    }
                }
                // Offset is reset and ScaleDiv set to 10, which the log Y mapping below uses as
                // its per-division step.
                _N9340LimPara.Offset = 0;
                _N9340LimPara.ScaleDiv = 10;

                // The first two tab-separated fields of each data line become a point, so each
                // segment contributes its start; s keeps the fields of the last line for the step
                // after the loop.
                while ((line = sr.ReadLine()) != null)
                {
                    s = line.Split(new char[] { '\t' });
                    MSKPoint msk = new MSKPoint();
                    msk._Frequency = Convert.ToDouble(s[0]);
                    if (_N9340LimPara.XType == 1)
                    {
                        msk._Frequency /= 1000000;
                    }
                    else
                    {
                        if (_N9340LimPara.XMode == 1)
                        {
                            // In relative frequency mode 1500 is added to each x value.
                            msk._Frequency += 1500;
                        }
                    }
                    msk._Amplitude = Convert.ToDouble(s[1]);
                    _N9340LimPara.MSKPointList.Add(msk);
                }
                // Adds the end point of the last segment unless it equals that segment's start.
                // Example: a last line "100\t-20\t200\t-30" adds the point (200, -30). With no
                // data lines, s still holds the two parts of the Mode line, so s[2] throws and the
                // method returns false.
                if ((s[0] != s[2]) || (s[1] != s[3]))
                {
                    MSKPoint msk = new MSKPoint();
                    msk._Frequency = Convert.ToDouble(s[2]);
                    if (_N9340LimPara.XType == 1)
                    {
                        msk._Frequency /= 1000000;
                    }
                    else
                    {
                        if (_N9340LimPara.XMode == 1)
                        {
                            msk._Frequency += 1500;
                        }
                    }
                    msk._Amplitude = Convert.ToDouble(s[3]);
                    _N9340LimPara.MSKPointList.Add(msk);
                }
                // StartF and StopF are the x values of the first and last points in list order.
                _N9340LimPara.StartF = ((MSKPoint)_N9340LimPara.MSKPointList[0])._Frequency;
                _N9340LimPara.StopF = ((MSKPoint)_N9340LimPara.MSKPointList[_N9340LimPara.MSKPointList.Count - 1])._Frequency;
                // Equal ends get 0.001 added to StopF, so the X mapping below never divides by
                // zero.
                if (_N9340LimPara.StartF == _N9340LimPara.StopF)
                {
                    _N9340LimPara.StopF += 0.001;
                }

                // Points are mapped onto a 461 by 351 grid at the origin. Example: StartF 100,
                // StopF 200 and a point at 150 give X = 461 × 50 / 100 = 230.
                Rectangle Rect = new Rectangle();
                Rect.Width = 461;
                Rect.Height = 351;
                for (int i = 0; i < _N9340LimPara.MSKPointList.Count; i++)
                {
                    double tFrequency = ((MSKPoint)_N9340LimPara.MSKPointList[i])._Frequency;
                    double ampt = ((MSKPoint)_N9340LimPara.MSKPointList[i])._Amplitude;
                    ((MSKPoint)_N9340LimPara.MSKPointList[i])._Point.X = (int)(Rect.Width * (tFrequency - _N9340LimPara.StartF) / (_N9340LimPara.StopF - _N9340LimPara.StartF));
                    // Log scale: Y = 351 × (ampt - RefLev) / -(ScaleDiv × 10); ampt -20 with
                    // RefLev 0 and ScaleDiv 10 gives 351 × -20 / -100 = 70. Linear scale: Y = 351
                    // × (RefLev - ampt) / RefLev; ampt 15.5 with RefLev 31 gives 175.
                    if (_N9340LimPara.ScaleType == 0)
                    {
                        ((MSKPoint)_N9340LimPara.MSKPointList[i])._Point.Y = (int)(Rect.Height * (ampt - _N9340LimPara.RefLev) / (-(_N9340LimPara.ScaleDiv * 10.0)));
                    }
                    else
                    {
                        ((MSKPoint)_N9340LimPara.MSKPointList[i])._Point.Y = (int)(Rect.Height * (_N9340LimPara.RefLev - ampt) / (_N9340LimPara.RefLev));
                    }

                    // A point outside the grid, X beyond 0 to 461 or Y beyond 0 to 351, is marked
                    // "X", and any other point gets a blank mark.
                    if ((((MSKPoint)_N9340LimPara.MSKPointList[i])._Point.X > Rect.Right) ||
                        (((MSKPoint)_N9340LimPara.MSKPointList[i])._Point.X < Rect.Left) ||
                        (((MSKPoint)_N9340LimPara.MSKPointList[i])._Point.Y > Rect.Bottom) ||
                        (((MSKPoint)_N9340LimPara.MSKPointList[i])._Point.Y < Rect.Top))
                    {
                        ((MSKPoint)_N9340LimPara.MSKPointList[i])._OutGr = "X";
                    }
                    else
                    {
                        ((MSKPoint)_N9340LimPara.MSKPointList[i])._OutGr = " ";
                    }
                }
                sr.Close();
                return true;
            }
            catch
            {
                sr.Close();
                return false;
            }
        }

        /// <summary>
        /// Writes _N9340LimPara in the binary layout that readN9340Lim reads: header marks, fields
        /// from offset 26, the fixed points from 256 and the counted point list, then a checksum
        /// over the finished file.
        /// </summary>
        public bool writeN9340Lim(string tPath)
        {
            BinaryWriter bw;
            try
            {
                bw = new BinaryWriter(new FileStream(tPath, System.IO.FileMode.Create, FileAccess.Write, FileShare.Read));
            }
            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            try
            {
                // The header marks are written through cFileHandle before the stream is moved to
                // offset 26 for the limit fields.
                cFileHandle.WriteSaveDate(bw);
                cFileHandle.WriteSign(bw);
                cFileHandle.WriteFileMark(bw, eFileType.MSK);
                bw.BaseStream.Position = 26;
                // MHz values are scaled back to Hz. Example: StartF 1500 is written as 1.5e9.
                bw.Write(_N9340LimPara.StartF * 1E+06);
                bw.Write(_N9340LimPara.StopF * 1E+06);
                bw.Write(_N9340LimPara.RefLev);
                bw.Write(_N9340LimPara.ScaleType);
                // ScaleDiv values 1, 2, 5 and 10 are stored as codes 0 to 3, the same table
                // StoreBasicInf uses to print the scale.
                if (1 == _N9340LimPara.ScaleDiv)
                {
                    bw.Write((byte)0);
                }
                if (2 == _N9340LimPara.ScaleDiv)
                {
                    bw.Write((byte)1);
                }
                if (5 == _N9340LimPara.ScaleDiv)
                {
                    bw.Write((byte)2);
                }
                if (10 == _N9340LimPara.ScaleDiv)
                {
                    bw.Write((byte)3);
                }
                bw.Write((byte)_N9340LimPara.DataUnit);
                // The key is always written, so readN9340Lim always reads back the X type, X mode
                // and offset that follow it.
                bw.Write((UInt16)0x1476);
                bw.Write(_N9340LimPara.XType);
                bw.Write(_N9340LimPara.XMode);
                bw.Write(_N9340LimPara.Offset);
                bw.BaseStream.Position = 256;
                for (int i = 0; i < cN9340LimPara._POINT_NUM; i++)
                {
                    bw.Write(_N9340LimPara.MSKPoints[i]._Amplitude);
                    bw.Write(_N9340LimPara.MSKPoints[i]._Frequency);
                    bw.Write((UInt16)_N9340LimPara.MSKPoints[i]._Point.Y);
                }
                // The point count is stored as a ushort, followed by 20 bytes per point.
                bw.Write((UInt16)_N9340LimPara.MSKPointList.Count);
                for (int i = 0; i < _N9340LimPara.MSKPointList.Count; i++)
                {
                    bw.Write(((MSKPoint)_N9340LimPara.MSKPointList[i])._Amplitude);
                    bw.Write(((MSKPoint)_N9340LimPara.MSKPointList[i])._Frequency);
                    bw.Write((UInt16)((MSKPoint)_N9340LimPara.MSKPointList[i])._Point.X);
                    bw.Write((UInt16)((MSKPoint)_N9340LimPara.MSKPointList[i])._Point.Y);
                }
                bw.Close();
            }
            catch
            {
                MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                bw.Close();
                return false;
            }

            // The checksum step takes the path rather than the writer, so it runs only after the
            // writer has been closed and every byte is in the file.
            if (!cFileHandle.WriteCheckSum(tPath))
            {
                MessageBox.Show("Write CheckSum fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            return true;
        }
    }
}
