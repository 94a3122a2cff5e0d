using System;
using System.Windows.Forms;
using Agilent.N9340B.STK;

namespace Agilent.N9340B
{
    static class AppMain
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both calls must come before any window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Counts processes with the same name, including this one, so a count above 1 means
            // another copy is running. Any unrelated program with the same process name also
            // counts.
            System.Diagnostics.Process[] allProcesses = System.Diagnostics.Process.GetProcesses();
            string currentProcessName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

            int processCount = 0;
            for (int i = 0; i < allProcesses.Length; i++)
            {
                // compare current process name with all process one by one
                try
                {
                    if (currentProcessName == allProcesses[i].ProcessName)
                    {
                        processCount++;
                    }
                }
                catch (InvalidOperationException)
                {
                    // the process ended after the list was taken
                }
            }
            // if process count is greater then 1 then application is already running
            if (processCount > 1)
            {
                MessageBox.Show("Only one process instance can be run \n" +
                                "at the same time!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Reached only when this is the only instance; Run blocks until the main form closes.
            Application.Run(new cFrmMain());
        }
    }
}
