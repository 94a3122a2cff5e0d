/*
 * Tests the VISA and SCPI wrappers directly against the instrument process: resource listing, text
 * queries and commands, a binary trace frame, an unanswered query, and a port with no listener.
 * Open creates a resource manager and an instrument session, and tests that open one close the
 * session before the manager.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Agilent.N9340B.VISA;
using Xunit;

namespace App.Tests
{
    public class VisaTests
    {
        static int Open(string tResource, out int tRM)
        {
            int tVI;
            VI.OpenResMag(out tRM);
            Assert.True(VI.OpenInstrument(tRM, tResource, out tVI));
            return tVI;
        }

        [Fact]
        public void SearchInstrumentListsStandIn()
        {
            using (StandIn s = StandIn.Start())
            {
                Assert.Contains(s.Resource, VI.SearchInstrument().Cast<string>());
            }
        }

        [Fact]
        public void IdnGivesFourFieldsAndInstSelectsSA()
        {
            // The --mode option starts the instrument in XDSL mode, so INST SA has to switch it.
            using (StandIn s = StandIn.Start("--mode", "XDSL"))
            {
                int tRM, tVI = Open(s.Resource, out tRM);
                // In these calls, true marks a query whose reply is returned, and false sends a
                // command only.
                string[] tIdn = SCPI.StdSCPI("*IDN?", tVI, true).Split(',');
                Assert.Equal(4, tIdn.Length);
                Assert.Equal("N9340B", tIdn[1]);

                // A query ending in a newline is answered the same as one without.
                Assert.Equal("XDSL", SCPI.StdSCPI("INST?\n", tVI, true));
                SCPI.StdSCPI("INST SA", tVI, false);
                Assert.Equal("SA", SCPI.StdSCPI("INST?", tVI, true));
                VI.CloseInstrument(tVI);
                VI.CloseResMag(tRM);
            }
        }

        [Fact]
        public void TraceFrameComesWholeWithItsCode()
        {
            using (StandIn s = StandIn.Start())
            {
                int tRM, tVI = Open(s.Resource, out tRM), tLen;
                // The buffer holds the largest frame, and tLen reports how many bytes arrived.
                byte[] tBuf = new byte[SCPI._NUM_MAXFRAMELEN];
                Assert.True(SCPI.DefSCPI(":DEBug:REMote TRACe1\n", tVI, ref tBuf, out tLen));
                Assert.Equal(0x03, tBuf[SCPI._INDEX_FUNCODE]);
                // A whole frame is 6493 bytes, so any shorter length fails here.
                Assert.Equal(6493, tLen);
                VI.CloseInstrument(tVI);
                VI.CloseResMag(tRM);
            }
        }

        [Fact]
        public void UnansweredQueryGivesError()
        {
            using (StandIn s = StandIn.Start())
            {
                int tRM, tVI = Open(s.Resource, out tRM);
                // A query with no answer comes back as the string ERROR rather than as an
                // exception.
                Assert.Equal("ERROR", SCPI.StdSCPI(":NOSuch:QUERy?", tVI, true));
                VI.CloseInstrument(tVI);
                VI.CloseResMag(tRM);
            }
        }

        [Fact]
        public void OpenInstrumentWithoutListenerFails()
        {
            // Binding port 0 makes the system choose a free port. Stopping the listener leaves
            // that port with nothing listening, so OpenInstrument must fail.
            TcpListener tFree = new TcpListener(IPAddress.Loopback, 0);
            tFree.Start();
            int tPort = ((IPEndPoint)tFree.LocalEndpoint).Port, tRM, tVI;
            tFree.Stop();

            VI.OpenResMag(out tRM);
            Assert.False(VI.OpenInstrument(tRM, "TCPIP0::127.0.0.1::" + tPort + "::SOCKET", out tVI));
            VI.CloseResMag(tRM);
        }
    }
}
