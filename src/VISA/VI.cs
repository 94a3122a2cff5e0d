using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

namespace Agilent.N9340B.VISA
{
    /// <summary>
    /// Sessions of the VISA library: resource manager, instrument, and the resource search.
    /// </summary>
    public sealed class VI
    {
        private const int _VI_NULL = 0;

        [DllImport("visa32.dll")]
        private static extern int viOpenDefaultRM(out int vi);

        [DllImport("visa32.dll")]
        private static extern int viFindRsrc(int sesn, string expr, out int findList, out int retCnt, StringBuilder desc);

        [DllImport("visa32.dll")]
        private static extern int viFindNext(int findList, StringBuilder desc);

        [DllImport("visa32.dll")]
        private static extern int viOpen(int sesn, string name, int mode, int timeout, out int vi);

        [DllImport("visa32.dll")]
        private static extern int viClose(int vi);

        [DllImport("visa32.dll")]
        internal static extern int viWrite(int vi, byte[] buf, int cnt, out int retCnt);

        [DllImport("visa32.dll")]
        internal static extern int viRead(int vi, byte[] buf, int cnt, out int retCnt);

        [DllImport("visa32.dll")]
        internal static extern int viSetAttribute(int vi, int attr, IntPtr value);

        /// <summary>
        /// Opens the default resource manager; false when the VISA library cannot.
        /// </summary>
        public static bool OpenResMag(out int rm)
        {
            return viOpenDefaultRM(out rm) >= 0;
        }

        /// <summary>
        /// Opens the resource at the address; false when viOpen fails.
        /// </summary>
        public static bool OpenInstrument(int rm, string address, out int vi)
        {
            return viOpen(rm, address, _VI_NULL, _VI_NULL, out vi) >= 0;
        }

        /// <summary>
        /// Closes whatever session it is given, as CloseInstrument does: callers use both names
        /// for either kind of session.
        /// </summary>
        public static void CloseResMag(int session)
        {
            viClose(session);
        }

        public static void CloseInstrument(int session)
        {
            viClose(session);
        }

        /// <summary>
        /// Addresses of all resources the VISA library finds; empty when none.
        /// </summary>
        public static ArrayList SearchInstrument()
        {
            ArrayList tList = new ArrayList();
            int tRM, tFind, tCount;
            StringBuilder tDesc = new StringBuilder(256);

            if (viOpenDefaultRM(out tRM) < 0)
            {
                return tList;
            }
            if (viFindRsrc(tRM, "?*", out tFind, out tCount, tDesc) >= 0)
            {
                tList.Add(tDesc.ToString());
                for (int i = 1; i < tCount; i++)
                {
                    if (viFindNext(tFind, tDesc) < 0)
                    {
                        break;
                    }
                    tList.Add(tDesc.ToString());
                }
                viClose(tFind);
            }
            viClose(tRM);
            return tList;
        }
    }
}
