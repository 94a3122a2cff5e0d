/*
 * Starts the instrument process for one test and gives out its VISA resource string. Start
 * searches upward from the test's base directory for the executable and launches it, through mono
 * when running on Mono. It reads the port from the process's first output line and sets
 * VISA_RESOURCES, which Dispose clears before killing the process.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace App.Tests
{
    /// <summary>
    /// Runs the instrument stand-in (stubs/out/instrument/instrument.exe, built by stubs/build.sh) on a
    /// free port and points VISA_RESOURCES at it until disposed.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process _Process;

        public string Resource { get; private set; }

        public int Port { get; private set; }

        private StandIn(Process tProcess, int tPort)
        {
            _Process = tProcess;
            Port = tPort;
            Resource = "TCPIP0::127.0.0.1::" + tPort + "::SOCKET";
        }

        /// <summary>Options as the stand-in takes them, e.g. ("--model", "X"), ("--files", dir).</summary>
        public static StandIn Start(params string[] args)
        {
            DirectoryInfo tDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string tExe = null;
            // Each step tries the same relative path under one folder higher. Passing the root
            // leaves tDir null.
            while (tDir != null && !File.Exists(tExe = Path.Combine(tDir.FullName, "stubs", "out", "instrument", "instrument.exe")))
            {
                tDir = tDir.Parent;
            }
            if (tDir == null)
            {
                throw new FileNotFoundException("run stubs/build.sh first: instrument.exe not found");
            }

            // The fixed first argument 0 comes before the caller's options, each of which is
            // wrapped in double quotes.
            string tArgs = "0";
            foreach (string a in args)
            {
                tArgs += " \"" + a + "\"";
            }
            // On Mono, the exe runs through the mono command, with its quoted path as the first
            // argument.
            bool tMono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo tInfo = new ProcessStartInfo(tMono ? "mono" : tExe, tMono ? "\"" + tExe + "\" " + tArgs : tArgs);
            tInfo.UseShellExecute = false;
            tInfo.RedirectStandardOutput = true;
            tInfo.RedirectStandardError = true;     // holds none of the test runner's pipes
            Process tProcess = Process.Start(tInfo);

            // The first line, "LISTENING <port>", comes once it accepts connections.
            string tLine = tProcess.StandardOutput.ReadLine();
            // ReadLine blocks until the first line arrives or output ends. null means the process
            // closed its output without writing one, and its error text is read after waiting up
            // to 5 seconds for it to exit.
            if (tLine == null || !tLine.StartsWith("LISTENING "))
            {
                tProcess.WaitForExit(5000);
                throw new InvalidOperationException("instrument stand-in did not start: " + tLine + " " + tProcess.StandardError.ReadToEnd());
            }
            // The characters after the 10-character "LISTENING " prefix are the port number.
            StandIn tStandIn = new StandIn(tProcess, int.Parse(tLine.Substring(10)));
            // Environment variables are process-wide, so every test in this process sees this
            // value until Dispose clears it.
            Environment.SetEnvironmentVariable("VISA_RESOURCES", tStandIn.Resource);
            return tStandIn;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VISA_RESOURCES", null);
            // Kill throws InvalidOperationException if the process has already exited. That case
            // is ignored so the handle is still disposed.
            try
            {
                _Process.Kill();
                _Process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
            _Process.Dispose();
        }
    }
}
