/*
 * Wraps Win32 calls: it declares SendMessage for callers and uses GetLocalTime to build local date
 * and time strings in the form yyyy-MM-dd and HH:mm:ss. Each public method makes its own
 * GetLocalTime call and formats only the fields it needs.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.N9340B.UserLib
{
    public sealed class WIN32API
    {
        /// <summary>
        /// Field order and ushort sizes follow the Win32 SYSTEMTIME layout, which GetLocalTime
        /// fills by reference, so reordering these fields would misread the values.
        /// </summary>
        private struct SYSTEMTIME_INFO
        {
            public ushort _Year;
            public ushort _Month;
            public ushort _DayOfWeek;
            public ushort _Day;
            public ushort _Hour;
            public ushort _Minute;
            public ushort _Second;
            public ushort _Milliseconds;
        }

        [DllImport("kernel32")]
        private static extern void GetLocalTime(ref SYSTEMTIME_INFO stinfo);

        [DllImport("User32.dll")]
        public static extern int SendMessage(
                                      IntPtr hWnd, // handle to destination window
                                      uint Msg, // message
                                      uint wParam, // first message parameter
                                      uint lParam // second message parameter
                                      );

        /// <summary>
        /// 返回系统当前时间年月日时分秒
        /// </summary>
        /// <returns>ex:2008-03-23 17:22:14</returns>
        public static string SystemNow()
        {
            SYSTEMTIME_INFO systime = new SYSTEMTIME_INFO();

            GetLocalTime(ref systime);

            // The "00" format pads to at least two digits, so month 3 becomes 03, while a
            // four-digit year prints in full.
            string str_Date = systime._Year.ToString("00") + "-"
                    + systime._Month.ToString("00") + "-"
                    + systime._Day.ToString("00");

            string str_Time = systime._Hour.ToString("00") + ":"
                    + systime._Minute.ToString("00") + ":"
                    + systime._Second.ToString("00");

            // The date and time come from one GetLocalTime call, so they describe the same
            // instant. Calling SystemDate and SystemTime separately could straddle midnight and
            // pair the wrong date with the time.
            return (str_Date + " " + str_Time);
        }
        public static string SystemDate()
        {
            SYSTEMTIME_INFO systime = new SYSTEMTIME_INFO();

            GetLocalTime(ref systime);

            string str_Date = systime._Year.ToString("00") + "-"
                    + systime._Month.ToString("00") + "-"
                    + systime._Day.ToString("00");
            return (str_Date);
        }
        public static string SystemTime()
        {
            SYSTEMTIME_INFO systime = new SYSTEMTIME_INFO();

            GetLocalTime(ref systime);

            string str_Time = systime._Hour.ToString("00") + ":"
                    + systime._Minute.ToString("00") + ":"
                    + systime._Second.ToString("00");
            return (str_Time);
        }
    }
}
