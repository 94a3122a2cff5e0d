/*
 * Stand-in for the handheld spectrum analyzer that the program reaches over LAN as a VISA
 * "TCPIP0::<host>::<port>::SOCKET" resource. These machines have no instrument.
 * It listens on 127.0.0.1 and answers the SCPI the program sends from its own state: settings that
 * the commands change, a trace computed from them (noise floor plus a carrier and its harmonic),
 * markers computed from the trace, the binary frames of notes/monitor.md and notes/spectrogram.md,
 * the spectrogram "ALL?" text reply, the files of a folder for the file manager, and the firmware
 * upgrade block.
 *
 * Usage: mono instrument.exe <port> [--model <model>] [--mode SA|XDSL] [--files <folder>]
 *                                   [--upgrade-file <path>]
 *   <port>          TCP port on 127.0.0.1; 0 picks a free one. The first stdout line is
 *                   "LISTENING <port>" once it accepts connections.
 *   --model         model field of *IDN? (default: the model the program accepts); another one tries
 *                   the out-of-series path.
 *   --mode          instrument mode that INST? reports at start (default SA).
 *   --files         folder whose files :MMEMory:CATalog? lists and :MMEMory:DATA? sends.
 *   --upgrade-file  where the bytes of a received :SYSTem:FIRMware:UPGRade block are written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: instrument.exe <port> [--model M] [--mode SA|XDSL] [--files DIR] [--upgrade-file PATH]");
                return 2;
            }
            cInstrument tInst = new cInstrument();
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--model": tInst._Model = args[i + 1]; break;
                    case "--mode": tInst._Mode = args[i + 1].ToUpperInvariant(); break;
                    case "--files": tInst._FileFolder = args[i + 1]; break;
                    case "--upgrade-file": tInst._UpgradeFile = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            TcpListener tListener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            tListener.Start();
            Console.WriteLine("LISTENING " + ((IPEndPoint)tListener.LocalEndpoint).Port);
            Console.Out.Flush();

            Thread tSweep = new Thread(tInst.SweepLoop);
            tSweep.IsBackground = true;
            tSweep.Start();
            while (true)
            {
                TcpClient tClient = tListener.AcceptTcpClient();
                Thread tConn = new Thread(() => tInst.Serve(tClient));
                tConn.IsBackground = true;
                tConn.Start();
            }
        }
    }

    internal sealed class cTrace
    {
        public byte _Mode;          // 0 write, 1 max hold, 2 min hold, 3 view, 4 blank
        public byte _Detector;      // 0 auto, 1 normal, 2 average, 3 pos peak, 4 sample, 5 neg peak
        public ushort _AvgSet = 100;
        public ushort _AvgCount;
        public byte _AvgOn;
        public double[] _X = new double[cInstrument.POINTS];
        public double[] _Y = new double[cInstrument.POINTS];
        public bool _Fresh = true;
    }

    internal sealed class cMarker
    {
        public byte _On, _Delta, _Mode, _Trace;
        public int _Index = cInstrument.POINTS / 2;
        public int _RefIndex;
        public double _RefX, _RefY;
    }

    internal sealed class cInstrument
    {
        public const int POINTS = 461;
        private const int HEADER = 29;
        private const int INDEX_FUNCODE = 4;     // must equal SCPI._INDEX_FUNCODE
        private const double MAXFREQ = 3.0e9;
        private static readonly CultureInfo IC = CultureInfo.InvariantCulture;
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly double[] CARRIER_FREQ = { 1.0e9, 2.0e9 };
        private static readonly double[] CARRIER_LEVEL = { -20.0, -55.0 };

        public string _Model = "N9340B";
        public string _Mode = "SA";
        public string _FileFolder;
        public string _UpgradeFile;

        private readonly object _Lock = new object();
        private readonly Random _Rand = new Random();
        private string _Meas = "OFF";

        // settings carried by the STATE frame
        private byte _AttenManual, _PreAmp, _Scale = 3, _ScaleType, _AttenValue = 10;
        private byte _RbwManual, _VbwManual, _RatioManual, _SwpTimeManual, _Continuous = 1, _FastSwp;
        private byte _AvgType, _ExtIn, _YLog, _YLin = 3, _Psd;
        private double _RefLevel, _RefOffset, _Center = 1.5e9, _Span = 3.0e9, _Vbw, _Rbw, _SwpTime, _Ratio = 1;

        private readonly cTrace[] _Traces = { new cTrace(), new cTrace(), new cTrace(), new cTrace() };
        private readonly cMarker[] _Markers = { new cMarker(), new cMarker(), new cMarker(), new cMarker(), new cMarker(), new cMarker() };

        // spectrogram measurement
        private int _FrameCounter;
        private bool _SpecRun = true;
        private byte _IntervalOn;
        private double _Interval = 1.0;
        private string _SpecDetector = "POS";
        private byte _SpecAvgOn;
        private int _SpecAvgNum = 10;
        private DateTime _LastFrame = DateTime.MinValue;

        public cInstrument()
        {
            Recalc();
            for (int i = 0; i < 4; i++)
            {
                Sweep(_Traces[i]);
                _Traces[i]._Mode = (byte)(i == 0 ? 0 : 4);
            }
        }

        private double Start { get { return _Center - _Span / 2; } }
        private double Stop { get { return _Center + _Span / 2; } }

        // ---------------------------------------------------------------- sweeping

        /// <summary>
        /// One sweep every sweep time (kept within 0.3..2 s of wall time) while sweeping is
        /// continuous; the spectrogram frame counter steps with it.
        /// </summary>
        public void SweepLoop()
        {
            while (true)
            {
                double tPeriod;
                lock (_Lock)
                {
                    if (_Continuous == 1)
                    {
                        foreach (cTrace t in _Traces)
                        {
                            Sweep(t);
                        }
                        if (_SpecRun && (_IntervalOn == 0 || (DateTime.Now - _LastFrame).TotalSeconds >= _Interval))
                        {
                            _FrameCounter++;
                            _LastFrame = DateTime.Now;
                        }
                    }
                    tPeriod = Math.Min(2.0, Math.Max(0.3, _SwpTime));
                }
                Thread.Sleep((int)(tPeriod * 1000));
            }
        }

        private double Floor()
        {
            return -150.0 + 10 * Math.Log10(_Rbw) + (_AttenValue - 10) - (_PreAmp == 1 ? 15 : 0);
        }

        private double Signal(double f, double bin)
        {
            double tPower = 0;
            for (int c = 0; c < CARRIER_FREQ.Length; c++)
            {
                double d = Math.Max(0, Math.Abs(f - CARRIER_FREQ[c]) - bin / 2) / (_Rbw / 2);
                tPower += Math.Pow(10, (CARRIER_LEVEL[c] - 3.01 * d * d) / 10);
            }
            return tPower;
        }

        private void Sweep(cTrace t)
        {
            if (t._Mode == 3 || t._Mode == 4)
            {
                return;
            }
            double tFloor = Floor();
            double tSigma = 0.3 + 2.0 * Math.Min(1.0, _Vbw / _Rbw);
            double tBin = _Span / (POINTS - 1);
            bool tRestart = t._Fresh;
            if (t._AvgOn == 1 && t._AvgCount < t._AvgSet)
            {
                t._AvgCount++;
            }
            for (int i = 0; i < POINTS; i++)
            {
                double f = _Span == 0 ? _Center : Start + i * tBin;
                // The detector, average type, sweep mode, external input and PSD settings are
                // stored and reported but never used when a point is formed: each point is one
                // noise sample plus the carriers, while a real analyzer forms each point with the
                // selected detector.
                double tNoise = tFloor + tSigma * Gauss();
                double y = 10 * Math.Log10(Math.Pow(10, tNoise / 10) + Signal(f, tBin));
                t._X[i] = _Span == 0 ? i * _SwpTime / (POINTS - 1) : f;
                if (tRestart)
                {
                    t._Y[i] = y;
                }
                else if (t._AvgOn == 1 && t._Mode == 0)
                {
                    t._Y[i] += (y - t._Y[i]) / t._AvgCount;
                }
                else if (t._Mode == 1)
                {
                    t._Y[i] = Math.Max(t._Y[i], y);
                }
                else if (t._Mode == 2)
                {
                    t._Y[i] = Math.Min(t._Y[i], y);
                }
                else
                {
                    t._Y[i] = y;
                }
            }
            t._Fresh = false;
        }

        private double Gauss()
        {
            double u1 = 1.0 - _Rand.NextDouble(), u2 = _Rand.NextDouble();
            return Math.Sqrt(-2 * Math.Log(u1)) * Math.Cos(2 * Math.PI * u2);
        }

        /// <summary>Auto-coupled values and restart of the held traces after a setting changed.</summary>
        private void Recalc()
        {
            _Span = Math.Max(0, Math.Min(MAXFREQ, _Span));
            if (_RbwManual == 0 && _Span > 0)
            {
                double tRbw = 1e6;
                while (tRbw > 30 && tRbw > _Span / 100)
                {
                    tRbw = (tRbw.ToString("E0", IC)[0] == '3') ? tRbw / 3 : tRbw * 0.3;
                }
                _Rbw = Math.Round(tRbw);
            }
            if (_RatioManual == 0)
            {
                _Ratio = 1;
            }
            if (_VbwManual == 0)
            {
                _Vbw = _Rbw * _Ratio;
            }
            if (_SwpTimeManual == 0)
            {
                _SwpTime = Math.Max(0.2, 20 * _Span / (_Rbw * _Rbw));
            }
            if (_AttenManual == 0)
            {
                _AttenValue = (byte)Math.Max(0, Math.Min(50, Math.Ceiling((_RefLevel + 10) / 5) * 5));
            }
            foreach (cTrace t in _Traces)
            {
                t._Fresh = true;
                t._AvgCount = 0;
            }
        }

        // ---------------------------------------------------------------- connection

        public void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    client.NoDelay = true;
                    NetworkStream tNet = client.GetStream();
                    BufferedStream tIn = new BufferedStream(tNet);
                    while (true)
                    {
                        bool tShort;
                        byte[] tMsg = ReadMessage(tNet, tIn, out tShort);
                        if (tMsg == null)
                        {
                            return;
                        }
                        byte[] tReply = tShort ? Latin1.GetBytes("ERROR,block shorter than its length\n") : Handle(tMsg);
                        if (tReply != null)
                        {
                            tNet.Write(tReply, 0, tReply.Length);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// One program message up to its "\n". A definite-length block "#&lt;d&gt;&lt;len&gt;..." in the
        /// arguments is taken whole, whatever bytes it holds; a block that stops arriving for 3 s
        /// sets isShort.
        /// </summary>
        private static byte[] ReadMessage(NetworkStream net, BufferedStream input, out bool isShort)
        {
            List<byte> tMsg = new List<byte>();
            bool tQuoted = false;
            isShort = false;
            while (true)
            {
                int b = input.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                if (b == '\n' && !tQuoted)
                {
                    return tMsg.ToArray();
                }
                if (b == '"')
                {
                    tQuoted = !tQuoted;
                }
                tMsg.Add((byte)b);
                if (b != '#' || tQuoted || !tMsg.Contains((byte)' '))
                {
                    continue;
                }
                int d = input.ReadByte();
                if (d < '1' || d > '9')
                {
                    if (d < 0) return null;
                    tMsg.Add((byte)d);
                    continue;
                }
                tMsg.Add((byte)d);
                string tDigits = "";
                for (int i = 0; i < d - '0'; i++)
                {
                    int c = input.ReadByte();
                    if (c < 0) return null;
                    tMsg.Add((byte)c);
                    tDigits += (char)c;
                }
                int tLen;
                if (!int.TryParse(tDigits, NumberStyles.None, IC, out tLen))
                {
                    continue;
                }
                byte[] tBlock = new byte[tLen];
                int tGot = 0;
                net.ReadTimeout = 3000;
                try
                {
                    while (tGot < tLen)
                    {
                        int n = input.Read(tBlock, tGot, tLen - tGot);
                        if (n <= 0) return null;
                        tGot += n;
                    }
                }
                catch (IOException)
                {
                    if (!net.CanRead) return null;
                    isShort = true;
                }
                net.ReadTimeout = Timeout.Infinite;
                for (int i = 0; i < tGot; i++)
                {
                    tMsg.Add(tBlock[i]);
                }
                if (isShort)
                {
                    return tMsg.ToArray();
                }
            }
        }

        // ---------------------------------------------------------------- command dispatch

        /// <summary>
        /// Whether the header nodes match the pattern nodes. A pattern node matches its short form
        /// (its capitals) or its long form, any case; a trailing '#' takes a numeric suffix
        /// (default 1) into suffix.
        /// </summary>
        private static bool Is(string[] nodes, string pattern, out int suffix)
        {
            string[] p = pattern.Split(':');
            suffix = 1;
            if (p.Length != nodes.Length)
            {
                return false;
            }
            for (int i = 0; i < p.Length; i++)
            {
                string tPat = p[i], tNode = nodes[i].ToUpperInvariant();
                if (tPat.EndsWith("#"))
                {
                    tPat = tPat.TrimEnd('#');
                    int k = tNode.Length;
                    while (k > 0 && char.IsDigit(tNode[k - 1])) k--;
                    if (k < tNode.Length)
                    {
                        suffix = int.Parse(tNode.Substring(k), IC);
                        tNode = tNode.Substring(0, k);
                    }
                }
                string tShort = "";
                foreach (char c in tPat)
                {
                    if (char.IsUpper(c) || c == '*') tShort += c;
                }
                if (tNode != tShort && tNode != tPat.ToUpperInvariant())
                {
                    return false;
                }
            }
            return true;
        }

        private byte[] Handle(byte[] msg)
        {
            string tText = Latin1.GetString(msg).Trim();
            int tSpace = tText.IndexOf(' ');
            string tHeader = tSpace < 0 ? tText : tText.Substring(0, tSpace);
            string tArg = tSpace < 0 ? "" : tText.Substring(tSpace + 1).Trim();
            bool tQuery = tHeader.EndsWith("?");
            List<string> tNodes = new List<string>(tHeader.TrimEnd('?').TrimStart(':').Split(':'));
            int n;

            if (tNodes.Count > 1 && Is(tNodes.GetRange(0, 1).ToArray(), "SENSe", out n))
            {
                tNodes.RemoveAt(0);
            }
            if (Is(tNodes.ToArray(), "SYSTem:FIRMware:UPGRade", out n))
            {
                return Latin1.GetBytes(Upgrade(msg) + "\n");
            }
            string tReply;
            lock (_Lock)
            {
                bool tSpec = false;
                if (tNodes.Count > 2 && Is(tNodes.GetRange(0, 2).ToArray(), "MEASure:SPECtrogram", out n))
                {
                    tNodes.RemoveRange(0, 2);
                    tSpec = true;
                }
                else if (tNodes.Count > 1 && Is(tNodes.GetRange(0, 1).ToArray(), "XDSL", out n))
                {
                    tNodes.RemoveAt(0);
                    tSpec = true;
                }
                string[] h = tNodes.ToArray();
                if (!tQuery && Is(h, "DEBug:REMote", out n))
                {
                    return Frame(tArg);
                }
                if (tQuery && Is(h, "MMEMory:DATA", out n))
                {
                    return FileBlock(tArg);
                }
                tReply = tSpec ? Spectrogram(h, tArg, tQuery) : Command(h, tArg, tQuery);
            }
            return tQuery && tReply != null ? Latin1.GetBytes(tReply + "\n") : null;
        }

        private static bool On(string arg)
        {
            string a = arg.ToUpperInvariant();
            return a == "ON" || a == "1";
        }

        private static string Num(double v)
        {
            return v.ToString("R", IC);
        }

        /// <summary>A number with an optional unit suffix (Hz, kHz, MHz, GHz, s, ms, us, dB).</summary>
        private static double Value(string arg)
        {
            string a = arg.Trim().ToUpperInvariant();
            double tScale = 1;
            string[] tUnits = { "GHZ", "MHZ", "KHZ", "HZ", "MS", "US", "S", "DBM", "DB" };
            double[] tScales = { 1e9, 1e6, 1e3, 1, 1e-3, 1e-6, 1, 1, 1 };
            for (int i = 0; i < tUnits.Length; i++)
            {
                if (a.EndsWith(tUnits[i]))
                {
                    a = a.Substring(0, a.Length - tUnits[i].Length).Trim();
                    tScale = tScales[i];
                    break;
                }
            }
            return double.Parse(a, NumberStyles.Float, IC) * tScale;
        }

        private static int Pick(string arg, params string[] patterns)
        {
            int n;
            for (int i = 0; i < patterns.Length; i++)
            {
                if (Is(new[] { arg }, patterns[i], out n)) return i;
            }
            return -1;
        }

        /// <summary>A setting command or query; returns the query reply, null when there is none.</summary>
        private string Command(string[] h, string arg, bool query)
        {
            int n;
            int tPick;
            const string DISP = "DISPlay:WINDow:TRACe:Y:SCALe:";

            if (Is(h, "*IDN", out n) && query)
            {
                // Only the model field follows --model; the manufacturer, serial number and
                // firmware fields are fixed here, whereas a real instrument fills the four *IDN?
                // fields that IEEE 488.2 defines with its own values.
                return "Stand-in," + _Model + ",SI00000001,A.01.20";
            }
            if (Is(h, "INSTrument", out n) || Is(h, "INSTrument:SELect", out n))
            {
                if (query) return _Mode;
                if (arg != "") _Mode = arg.ToUpperInvariant();
                return null;
            }
            if (Is(h, "INSTrument:MEASure", out n))
            {
                if (query) return _Meas;
                tPick = Pick(arg, "OFF", "SPECtrogram");
                if (tPick >= 0) _Meas = tPick == 0 ? "OFF" : "SPEC";
                return null;
            }
            if (query && Is(h, "MMEMory:CATalog", out n))
            {
                return string.Join(",", FileNames());
            }

            try
            {
                if (Is(h, "FREQuency:CENTer", out n))
                {
                    if (query) return Num(_Center);
                    _Center = Math.Max(0, Value(arg));
                }
                else if (Is(h, "FREQuency:SPAN", out n))
                {
                    if (query) return Num(_Span);
                    _Span = Value(arg);
                }
                else if (Is(h, "FREQuency:STARt", out n))
                {
                    if (query) return Num(Start);
                    double tStop = Stop, tStart = Math.Min(Value(arg), tStop);
                    _Center = (tStart + tStop) / 2;
                    _Span = tStop - tStart;
                }
                else if (Is(h, "FREQuency:STOP", out n))
                {
                    if (query) return Num(Stop);
                    double tStart = Start, tStop = Math.Max(Value(arg), tStart);
                    _Center = (tStart + tStop) / 2;
                    _Span = tStop - tStart;
                }
                else if (Is(h, "BANDwidth", out n) || Is(h, "BANDwidth:RESolution", out n))
                {
                    if (query) return Num(_Rbw);
                    _Rbw = Value(arg);
                    _RbwManual = 1;
                }
                else if (Is(h, "BANDwidth:AUTO", out n) || Is(h, "BANDwidth:RESolution:AUTO", out n))
                {
                    if (query) return _RbwManual == 0 ? "1" : "0";
                    _RbwManual = (byte)(On(arg) ? 0 : 1);
                }
                else if (Is(h, "BANDwidth:VIDeo", out n))
                {
                    if (query) return Num(_Vbw);
                    _Vbw = Value(arg);
                    _VbwManual = 1;
                }
                else if (Is(h, "BANDwidth:VIDeo:AUTO", out n))
                {
                    if (query) return _VbwManual == 0 ? "1" : "0";
                    _VbwManual = (byte)(On(arg) ? 0 : 1);
                }
                else if (Is(h, "BANDwidth:VIDeo:RATio", out n))
                {
                    if (query) return Num(_Ratio);
                    _Ratio = Value(arg);
                    _RatioManual = 1;
                }
                else if (Is(h, "BANDwidth:VIDeo:RATio:AUTO", out n))
                {
                    if (query) return _RatioManual == 0 ? "1" : "0";
                    _RatioManual = (byte)(On(arg) ? 0 : 1);
                }
                else if (Is(h, "SWEep:TIME", out n))
                {
                    if (query) return Num(_SwpTime);
                    _SwpTime = Value(arg);
                    _SwpTimeManual = 1;
                }
                else if (Is(h, "SWEep:TIME:AUTO", out n))
                {
                    if (query) return _SwpTimeManual == 0 ? "1" : "0";
                    _SwpTimeManual = (byte)(On(arg) ? 0 : 1);
                }
                else if (Is(h, DISP + "RLEVel", out n))
                {
                    EDisplayUnit tUnit = Unit();
                    if (query) return Num(FromDbm(_RefLevel + _RefOffset, tUnit));
                    _RefLevel = ToDbm(Value(arg), tUnit) - _RefOffset;
                }
                else if (Is(h, DISP + "RLEVel:OFFSet", out n))
                {
                    if (query) return Num(_RefOffset);
                    _RefOffset = Value(arg);
                }
                else if (Is(h, DISP + "SPACing", out n))
                {
                    if (query) return _ScaleType == 0 ? "LOG" : "LIN";
                    tPick = Pick(arg, "LOGarithmic", "LINear");
                    if (tPick >= 0) _ScaleType = (byte)tPick;
                }
                else if (Is(h, DISP + "PDIVision", out n))
                {
                    int[] tDivs = { 1, 2, 5, 10 };
                    if (query) return tDivs[_Scale].ToString(IC);
                    int tIndex = Array.IndexOf(tDivs, (int)Value(arg));
                    if (tIndex >= 0) _Scale = (byte)tIndex;
                }
                else if (Is(h, "POWer:ATTenuation", out n))
                {
                    if (query) return _AttenValue.ToString(IC);
                    _AttenValue = (byte)Math.Max(0, Math.Min(50, Value(arg)));
                    _AttenManual = 1;
                }
                else if (Is(h, "POWer:ATTenuation:AUTO", out n))
                {
                    if (query) return _AttenManual == 0 ? "1" : "0";
                    _AttenManual = (byte)(On(arg) ? 0 : 1);
                }
                else if (Is(h, "POWer:GAIN", out n))
                {
                    if (query) return _PreAmp.ToString(IC);
                    _PreAmp = (byte)(On(arg) ? 1 : 0);
                }
                else if (Is(h, "UNIT:POWer", out n))
                {
                    if (query) return Unit().ToString().ToUpperInvariant();
                    tPick = Pick(arg, "DBM", "DBMV", "DBUV", "W", "V");
                    if (tPick >= 0 && tPick <= 2) _YLog = (byte)tPick;
                    if (tPick >= 3) _YLin = (byte)tPick;
                }
                else if (Is(h, "AVERage:TYPE", out n))
                {
                    string[] tTypes = { "LOGPower", "POWer", "VOLTage" };
                    if (query) return tTypes[_AvgType].ToUpperInvariant();
                    tPick = Pick(arg, tTypes);
                    if (tPick >= 0) _AvgType = (byte)tPick;
                }
                else if (Is(h, "AVERage:TYPE:AUTO", out n))
                {
                    // Auto averaging picks log power.
                    if (On(arg)) _AvgType = 0;
                }
                else if (Is(h, "AVERage:TRACe#:COUNt", out n) && n >= 1 && n <= 4)
                {
                    if (query) return _Traces[n - 1]._AvgSet.ToString(IC);
                    _Traces[n - 1]._AvgSet = (ushort)Math.Max(1, Math.Min(1000, Value(arg)));
                }
                else if (Is(h, "AVERage:TRACe#:STATe", out n) && n >= 1 && n <= 4)
                {
                    if (query) return _Traces[n - 1]._AvgOn.ToString(IC);
                    _Traces[n - 1]._AvgOn = (byte)(On(arg) ? 1 : 0);
                }
                else if (Is(h, "CALCulate:PSD", out n))
                {
                    if (query) return _Psd.ToString(IC);
                    _Psd = (byte)(On(arg) ? 1 : 0);
                }
                else if (Is(h, "INITiate:CONTinuous", out n))
                {
                    if (query) return _Continuous.ToString(IC);
                    // With continuous sweep off, SweepLoop stops updating the traces, and no
                    // command here starts a single sweep the way :INITiate[:IMMediate] does on a
                    // SCPI instrument.
                    _Continuous = (byte)(On(arg) ? 1 : 0);
                }
                else if (Is(h, "SWEep:MODE", out n))
                {
                    if (query) return _FastSwp == 0 ? "NORM" : "FAST";
                    tPick = Pick(arg, "NORMal", "FAST");
                    if (tPick >= 0) _FastSwp = (byte)tPick;
                }
                else if (Is(h, "INPut:EXTernal", out n))
                {
                    if (query) return _ExtIn == 0 ? "TRIG" : "REF";
                    tPick = Pick(arg, "TRIGger", "REFerence");
                    if (tPick >= 0) _ExtIn = (byte)tPick;
                }
                else if (Is(h, "TRACe#:MODE", out n) && n >= 1 && n <= 4)
                {
                    string[] tModes = { "WRITe", "MAXHold", "MINHold", "VIEW", "BLANk" };
                    if (query) return tModes[_Traces[n - 1]._Mode].ToUpperInvariant();
                    tPick = Pick(arg, tModes);
                    if (tPick >= 0) _Traces[n - 1]._Mode = (byte)tPick;
                }
                else if (Is(h, "TRACe#:DETector", out n) && n >= 1 && n <= 4)
                {
                    string[] tDets = { "AUTO", "NORMal", "AVERage", "POSitive", "SAMPle", "NEGative" };
                    if (query) return tDets[_Traces[n - 1]._Detector].ToUpperInvariant();
                    tPick = Pick(arg, tDets);
                    if (tPick >= 0) _Traces[n - 1]._Detector = (byte)tPick;
                }
                else if (h.Length >= 2 && Is(new[] { h[0], h[1] }, "CALCulate:MARKer#", out n))
                {
                    return query ? null : MarkerCommand(h, n, arg);
                }
                else
                {
                    // Any header not matched here, and any argument that fails to parse below, is
                    // dropped without a reply and without an error queue entry; a SCPI instrument
                    // records such errors for :SYSTem:ERRor? to read, and this stub does not
                    // answer that query.
                    return null;
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
            if (!query)
            {
                Recalc();
            }
            return null;
        }

        /// <summary>Spectrogram parameters, after the ":MEAS:SPEC:" or ":XDSL:" prefix.</summary>
        private string Spectrogram(string[] h, string arg, bool query)
        {
            int n;
            if (query && Is(h, "ALL", out n))
            {
                return _FrameCounter.ToString(IC) + ";" + (_SpecRun ? "RUN" : "PAUS") + ";" + _IntervalOn + ";"
                    + _Interval.ToString("0.000000", IC) + ";" + _SpecDetector + ";" + _SpecAvgOn + ";" + _SpecAvgNum;
            }
            if (query)
            {
                return null;
            }
            try
            {
                if (Is(h, "TRACe#:MODE", out n))
                {
                    return Command(h, arg, false);
                }
                if (Is(h, "STATe", out n))
                {
                    int tPick = Pick(arg, "RUN", "PAUSe");
                    if (tPick >= 0) _SpecRun = tPick == 0;
                }
                else if (Is(h, "INTerval:STATe", out n))
                {
                    _IntervalOn = (byte)(On(arg) ? 1 : 0);
                }
                else if (Is(h, "INTerval", out n))
                {
                    _Interval = Math.Max(0, Value(arg));
                }
                else if (Is(h, "DETector", out n))
                {
                    int tPick = Pick(arg, "NORMal", "AVERage", "POSitive", "SAMPle", "NEGative");
                    if (tPick >= 0) _SpecDetector = new[] { "NORM", "AVER", "POS", "SAMP", "NEG" }[tPick];
                }
                else if (Is(h, "AVERage:STATe", out n))
                {
                    _SpecAvgOn = (byte)(On(arg) ? 1 : 0);
                }
                else if (Is(h, "AVERage:COUNt", out n))
                {
                    _SpecAvgNum = (int)Math.Max(1, Math.Min(1000, Value(arg)));
                }
            }
            catch (FormatException)
            {
            }
            return null;
        }

        // ---------------------------------------------------------------- markers

        private int ToIndex(double freq)
        {
            if (_Span == 0) return POINTS / 2;
            return (int)Math.Max(0, Math.Min(POINTS - 1, Math.Round((freq - Start) / _Span * (POINTS - 1))));
        }

        private int PeakIndex(double[] y)
        {
            int tBest = 0;
            for (int i = 1; i < POINTS; i++)
            {
                if (y[i] > y[tBest]) tBest = i;
            }
            return tBest;
        }

        /// <summary>
        /// The nearest peak beyond from in direction dir: a local maximum at least 10 dB above the
        /// trace's median. -1 when there is none.
        /// </summary>
        private int NextPeak(double[] y, int from, int dir)
        {
            double[] tSorted = (double[])y.Clone();
            Array.Sort(tSorted);
            double tThreshold = tSorted[POINTS / 2] + 10;
            for (int i = from + dir; i > 0 && i < POINTS - 1; i += dir)
            {
                if (y[i] > tThreshold && y[i] >= y[i - 1] && y[i] >= y[i + 1]
                    && Math.Abs(y[i] - y[from]) > 0.5)
                {
                    // climb to the top of this peak
                    while (i + dir > 0 && i + dir < POINTS - 1 && y[i + dir] > y[i]) i += dir;
                    return i;
                }
            }
            return -1;
        }

        private string MarkerCommand(string[] h, int n, string arg)
        {
            string[] tRest = new string[h.Length - 2];
            Array.Copy(h, 2, tRest, 0, tRest.Length);
            int k;
            if (Is(tRest, "AOFF", out k))
            {
                foreach (cMarker m in _Markers)
                {
                    m._On = 0;
                    m._Delta = 0;
                }
                return null;
            }
            if (Is(tRest, "ALL", out k))
            {
                // "Auto": every marker that is on goes to the peak of its trace.
                foreach (cMarker m in _Markers)
                {
                    if (m._On == 1) m._Index = PeakIndex(_Traces[m._Trace]._Y);
                }
                return null;
            }
            if (n < 1 || n > 6)
            {
                return null;
            }
            cMarker tM = _Markers[n - 1];
            cTrace tT = _Traces[tM._Trace];
            if (Is(tRest, "STATe", out k))
            {
                tM._On = (byte)(On(arg) ? 1 : 0);
                if (tM._On == 0) tM._Delta = 0;
            }
            else if (Is(tRest, "MODE", out k))
            {
                int tPick = Pick(arg, "POSition", "DELTa");
                if (tPick == 0) tM._Delta = 0;
                if (tPick == 1)
                {
                    tM._On = 1;
                    tM._Delta = 1;
                    tM._RefIndex = tM._Index;
                    tM._RefX = tT._X[tM._Index];
                    tM._RefY = tT._Y[tM._Index];
                }
            }
            else if (Is(tRest, "MAXimum", out k))
            {
                tM._On = 1;
                int tPick = Pick(arg, "LEFT", "RIGHt");
                int tIndex = tPick < 0 ? PeakIndex(tT._Y) : NextPeak(tT._Y, tM._Index, tPick == 0 ? -1 : 1);
                if (tIndex >= 0) tM._Index = tIndex;
            }
            else if (Is(tRest, "CENTer", out k))
            {
                if (_Span > 0) _Center = tT._X[tM._Index];
                Recalc();
            }
            else if (Is(tRest, "RLEVel", out k))
            {
                _RefLevel = tT._Y[tM._Index];
                Recalc();
            }
            else if (Is(tRest, "X", out k))
            {
                double tX = Value(arg);
                tM._On = 1;
                tM._Index = ToIndex(tM._Delta == 1 ? tM._RefX + tX : tX);
            }
            else if (Is(tRest, "FUNCtion", out k))
            {
                int tPick = Pick(arg, "OFF", "FCOunt", "NOISe");
                if (tPick >= 0) tM._Mode = (byte)tPick;
            }
            else if (Is(tRest, "TRACe", out k))
            {
                int tTrace = (int)Value(arg);
                if (tTrace >= 1 && tTrace <= 4) tM._Trace = (byte)(tTrace - 1);
            }
            return null;
        }

        // ---------------------------------------------------------------- units

        private enum EDisplayUnit { dBm, dBmV, dBuV, W, V }

        private EDisplayUnit Unit()
        {
            return (EDisplayUnit)(_ScaleType == 0 ? _YLog : _YLin);
        }

        private const double LG5 = 6.98970004336019;   // 10 lg 5

        private static double ToDbm(double v, EDisplayUnit u)
        {
            switch (u)
            {
                case EDisplayUnit.dBmV: return v - LG5 - 40;
                case EDisplayUnit.dBuV: return v - LG5 - 100;
                case EDisplayUnit.W: return 10 * Math.Log10(Math.Max(v, 1e-20)) + 30;
                case EDisplayUnit.V: return 20 * Math.Log10(Math.Max(v, 1e-20)) - LG5 + 20;
                default: return v;
            }
        }

        private static double FromDbm(double dbm, EDisplayUnit u)
        {
            switch (u)
            {
                case EDisplayUnit.dBmV: return dbm + LG5 + 40;
                case EDisplayUnit.dBuV: return dbm + LG5 + 100;
                case EDisplayUnit.W: return Math.Pow(10, (dbm - 30) / 10);
                case EDisplayUnit.V: return Math.Pow(10, (dbm + LG5 - 20) / 20);
                default: return dbm;
            }
        }

        // ---------------------------------------------------------------- frames

        private ushort ScreenY(double dbm)
        {
            double tDiv = new[] { 1.0, 2.0, 5.0, 10.0 }[_Scale];
            return (ushort)Math.Max(0, Math.Min(350, Math.Round((_RefLevel - dbm) / (tDiv * 10) * 350)));
        }

        /// <summary>
        /// Binary reply to ":DEBug:REMote &lt;what&gt;": 29-byte header (bytes 0..3 the frame length,
        /// header included, as Int32; byte 4 the function code), then the payload. Null for an
        /// unknown request.
        /// </summary>
        private byte[] Frame(string what)
        {
            MemoryStream tMs = new MemoryStream();
            BinaryWriter w = new BinaryWriter(tMs);
            w.Write(new byte[HEADER]);
            byte tCode;
            int n;
            if (Is(new[] { what }, "STATE", out n))
            {
                tCode = 0x01;
                w.Write(_AttenManual); w.Write(_PreAmp); w.Write(_Scale); w.Write(_ScaleType); w.Write(_AttenValue);
                w.Write(_RbwManual); w.Write(_VbwManual); w.Write(_RatioManual); w.Write(_SwpTimeManual);
                w.Write(_Continuous); w.Write(_FastSwp); w.Write(_AvgType);
                w.Write((byte)0); w.Write((byte)0);             // AM, FM
                w.Write(_ExtIn);
                w.Write(_RefLevel); w.Write(_RefOffset); w.Write(_Center); w.Write(_Span / 10);
                w.Write(_Span); w.Write(Start); w.Write(Stop); w.Write(_Vbw); w.Write(_Rbw); w.Write(_SwpTime); w.Write(_Ratio);
                w.Write((byte)0); w.Write((byte)0);             // UnCal, FFT
                w.Write(_YLog); w.Write(_YLin);
                w.Write((byte)0); w.Write((byte)0); w.Write((ushort)0); w.Write(0.0);   // zero-span trigger
                bool tOverload = CARRIER_LEVEL[0] - _AttenValue + (_PreAmp == 1 ? 20 : 0) > -10;
                w.Write((byte)(tOverload ? 1 : 0));
                w.Write(_Psd);
            }
            else if (Is(new[] { what }, "PTRACe", out n))
            {
                tCode = 0x02;
                w.Write((byte)0);                               // TraceHalf
                foreach (cTrace t in _Traces)
                {
                    w.Write(t._Mode); w.Write(t._Detector); w.Write((byte)0); w.Write(t._AvgSet); w.Write(t._AvgOn);
                }
            }
            else if (Is(new[] { what }, "TRACe#", out n) && n >= 1 && n <= 4)
            {
                tCode = 0x03;
                cTrace t = _Traces[n - 1];
                w.Write((byte)0); w.Write((byte)(n - 1));
                w.Write(t._Mode); w.Write(t._Detector); w.Write((byte)0); w.Write(t._AvgSet);
                w.Write(t._AvgOn == 1 ? t._AvgCount : (ushort)0); w.Write(t._AvgOn);
                for (int i = 0; i < POINTS; i++)
                {
                    w.Write(t._X[i]); w.Write((float)(t._Y[i] + _RefOffset)); w.Write(ScreenY(t._Y[i]));
                }
            }
            else if (Is(new[] { what }, "PMARker", out n))
            {
                tCode = 0x05;
                foreach (cMarker m in _Markers)
                {
                    w.Write(m._On); w.Write(m._Delta); w.Write(m._Mode); w.Write(m._Trace);
                }
            }
            else if (Is(new[] { what }, "DMARker", out n))
            {
                tCode = 0x06;
                foreach (cMarker m in _Markers)
                {
                    w.Write((ushort)m._Index); w.Write(ScreenY(_Traces[m._Trace]._Y[m._Index]));
                }
                foreach (cMarker m in _Markers)
                {
                    w.Write((ushort)m._RefIndex); w.Write(ScreenY(m._RefY));
                }
                foreach (cMarker m in _Markers)
                {
                    cTrace t = _Traces[m._Trace];
                    w.Write(m._Mode == 1 ? Counted(t._X[m._Index]) : t._X[m._Index]); w.Write(t._Y[m._Index] + _RefOffset);
                }
                foreach (cMarker m in _Markers)
                {
                    w.Write(m._RefX); w.Write(m._RefY + _RefOffset);
                }
            }
            else
            {
                return null;
            }
            w.Flush();
            byte[] tFrame = tMs.ToArray();
            BitConverter.GetBytes(tFrame.Length).CopyTo(tFrame, 0);
            tFrame[INDEX_FUNCODE] = tCode;
            return tFrame;
        }

        /// <summary>Frequency count: the carrier's own frequency when the marker sits on it.</summary>
        private double Counted(double x)
        {
            foreach (double f in CARRIER_FREQ)
            {
                if (Math.Abs(x - f) <= Math.Max(_Rbw, _Span / (POINTS - 1))) return f;
            }
            return x;
        }

        // ---------------------------------------------------------------- files and upgrade

        private string[] FileNames()
        {
            if (_FileFolder == null || !Directory.Exists(_FileFolder))
            {
                return new string[0];
            }
            string[] tFiles = Directory.GetFiles(_FileFolder);
            for (int i = 0; i < tFiles.Length; i++)
            {
                tFiles[i] = Path.GetFileName(tFiles[i]);
            }
            Array.Sort(tFiles, StringComparer.Ordinal);
            return tFiles;
        }

        /// <summary>The named file as "#&lt;d&gt;&lt;len&gt;&lt;bytes&gt;\n"; null (no reply) when it is not there.</summary>
        private byte[] FileBlock(string arg)
        {
            string tName = Path.GetFileName(arg.Trim().Trim('"', '\''));
            if (_FileFolder == null || tName == "" || Array.IndexOf(FileNames(), tName) < 0)
            {
                return null;
            }
            byte[] tData = File.ReadAllBytes(Path.Combine(_FileFolder, tName));
            string tLen = tData.Length.ToString(IC);
            byte[] tHead = Latin1.GetBytes("#" + tLen.Length + tLen);
            byte[] tOut = new byte[tHead.Length + tData.Length + 1];
            tHead.CopyTo(tOut, 0);
            tData.CopyTo(tOut, tHead.Length);
            tOut[tOut.Length - 1] = (byte)'\n';
            return tOut;
        }

        /// <summary>
        /// ":SYSTem:FIRMware:UPGRade #&lt;d&gt;&lt;len&gt;&lt;bytes&gt;": OK,&lt;len&gt; when exactly len bytes
        /// came and the message ended there; the bytes go to the --upgrade-file.
        /// </summary>
        private string Upgrade(byte[] msg)
        {
            int space = Array.IndexOf(msg, (byte)' ');
            int p = space + 1;
            while (p >= 1 && p < msg.Length && msg[p] == ' ') p++;
            if (space < 0 || p >= msg.Length - 1 || msg[p] != '#' || msg[p + 1] < '1' || msg[p + 1] > '9')
            {
                return "ERROR,no definite-length block";
            }
            int d = msg[p + 1] - '0';
            int tLen;
            if (p + 2 + d > msg.Length
                || !int.TryParse(Latin1.GetString(msg, p + 2, d), NumberStyles.None, IC, out tLen))
            {
                return "ERROR,bad block length";
            }
            int tStart = p + 2 + d;
            if (msg.Length - tStart != tLen)
            {
                return "ERROR,block length " + tLen + " but " + (msg.Length - tStart) + " bytes came";
            }
            if (_UpgradeFile != null)
            {
                using (FileStream f = File.Create(_UpgradeFile))
                {
                    f.Write(msg, tStart, tLen);
                }
            }
            return "OK," + tLen;
        }
    }
}
