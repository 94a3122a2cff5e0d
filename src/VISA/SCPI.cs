using System;
using System.Text;

namespace Agilent.N9340B.VISA
{
    /// <summary>
    /// SCPI exchanges over an open VISA session. Text replies end in "\n". Binary replies are
    /// frames: a 29-byte header (bytes 0..3 the whole frame length, header included, as a
    /// little-endian Int32; byte _INDEX_FUNCODE the function code; the rest zero), then the
    /// little-endian payload from byte 29.
    /// </summary>
    public sealed class SCPI
    {
        public const int _INDEX_FUNCODE = 4;

        // The largest frame, one trace with its 461 points: 29 + 10 + 461 * 14.
        public const int _NUM_MAXFRAMELEN = 6493;

        private const int _LEN_HEADER = 29;
        private const int _VI_ATTR_TERMCHAR_EN = 0x3FFF0038;
        private const int _VI_SUCCESS_TERM_CHAR = 0x3FFF0005;

        // One byte per char both ways, so binary bytes survive the string round trip.
        private static readonly Encoding _Latin1 = Encoding.GetEncoding(28591);

        /// <summary>
        /// Sends cmd (a missing "\n" is added). With read, returns the reply line without its
        /// terminator. "ERROR" on any failure or timeout.
        /// </summary>
        public static string StdSCPI(string cmd, int vi, bool read)
        {
            try
            {
                if (!Write(vi, _Latin1.GetBytes(cmd.EndsWith("\n") ? cmd : cmd + "\n")))
                {
                    return "ERROR";
                }
                return read ? ReadLine(vi) : "";
            }
            catch
            {
                return "ERROR";
            }
        }

        /// <summary>
        /// Sends cmd and reads one binary frame into buf. True only when the whole frame arrived;
        /// len is the frame length.
        /// </summary>
        public static bool DefSCPI(string cmd, int vi, ref byte[] buf, out int len)
        {
            len = 0;
            try
            {
                if (!Write(vi, _Latin1.GetBytes(cmd.EndsWith("\n") ? cmd : cmd + "\n")))
                {
                    return false;
                }
                VI.viSetAttribute(vi, _VI_ATTR_TERMCHAR_EN, IntPtr.Zero);
                byte[] tHeader;
                if (!ReadExact(vi, _LEN_HEADER, out tHeader))
                {
                    return false;
                }
                int tLen = BitConverter.ToInt32(tHeader, 0);
                if (tLen < _LEN_HEADER || tLen > buf.Length)
                {
                    return false;
                }
                byte[] tPayload;
                if (!ReadExact(vi, tLen - _LEN_HEADER, out tPayload))
                {
                    return false;
                }
                Array.Copy(tHeader, 0, buf, 0, _LEN_HEADER);
                Array.Copy(tPayload, 0, buf, _LEN_HEADER, tPayload.Length);
                len = tLen;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends cmd and reads the IEEE definite-length block "#&lt;d&gt;&lt;len&gt;&lt;bytes&gt;" that
        /// answers it, with its "\n". False when the block does not come whole.
        /// </summary>
        public static bool ReadBlock(string cmd, int vi, out byte[] data)
        {
            data = new byte[0];
            try
            {
                if (!Write(vi, _Latin1.GetBytes(cmd.EndsWith("\n") ? cmd : cmd + "\n")))
                {
                    return false;
                }
                VI.viSetAttribute(vi, _VI_ATTR_TERMCHAR_EN, IntPtr.Zero);
                byte[] tHead, tDigits, tData, tEnd;
                if (!ReadExact(vi, 2, out tHead) || tHead[0] != '#' || tHead[1] < '1' || tHead[1] > '9')
                {
                    return false;
                }
                if (!ReadExact(vi, tHead[1] - '0', out tDigits))
                {
                    return false;
                }
                if (!ReadExact(vi, Convert.ToInt32(_Latin1.GetString(tDigits)), out tData))
                {
                    return false;
                }
                ReadExact(vi, 1, out tEnd);
                data = tData;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends cmd + " #&lt;d&gt;&lt;len&gt;" + data + "\n" and returns the reply line, "ERROR" on
        /// failure.
        /// </summary>
        public static string WriteBlock(string cmd, byte[] data, int vi)
        {
            try
            {
                string tLen = data.Length.ToString();
                byte[] tHead = _Latin1.GetBytes(cmd + " #" + tLen.Length.ToString() + tLen);
                byte[] tOut = new byte[tHead.Length + data.Length + 1];
                Array.Copy(tHead, tOut, tHead.Length);
                Array.Copy(data, 0, tOut, tHead.Length, data.Length);
                tOut[tOut.Length - 1] = (byte)'\n';
                if (!Write(vi, tOut))
                {
                    return "ERROR";
                }
                return ReadLine(vi);
            }
            catch
            {
                return "ERROR";
            }
        }

        private static bool Write(int vi, byte[] data)
        {
            int tCount;
            return VI.viWrite(vi, data, data.Length, out tCount) >= 0 && tCount == data.Length;
        }

        private static string ReadLine(int vi)
        {
            VI.viSetAttribute(vi, _VI_ATTR_TERMCHAR_EN, (IntPtr)1);
            StringBuilder tReply = new StringBuilder();
            byte[] tBuf = new byte[4096];
            while (true)
            {
                int tCount;
                int tStatus = VI.viRead(vi, tBuf, tBuf.Length, out tCount);
                if (tStatus < 0)
                {
                    return "ERROR";
                }
                tReply.Append(_Latin1.GetString(tBuf, 0, tCount));
                if (tStatus == _VI_SUCCESS_TERM_CHAR || (tCount > 0 && tBuf[tCount - 1] == '\n'))
                {
                    return tReply.ToString().TrimEnd('\r', '\n');
                }
            }
        }

        private static bool ReadExact(int vi, int count, out byte[] data)
        {
            data = new byte[count];
            int tDone = 0;
            while (tDone < count)
            {
                byte[] tBuf = new byte[count - tDone];
                int tCount;
                int tStatus = VI.viRead(vi, tBuf, tBuf.Length, out tCount);
                Array.Copy(tBuf, 0, data, tDone, tCount);
                tDone += tCount;
                if (tStatus < 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
