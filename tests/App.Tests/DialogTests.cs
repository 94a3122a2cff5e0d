/*
 * Drives the cDlgSet* forms without a user: Set shows a form, fills its first TextBox and
 * ComboBox, clicks its first Button and drains the shared queue. Commands come back in queue
 * order, joined by '|'. The last test adds a timer that closes the error message box, because the
 * click doesn't return while that box is open.
 */
using System.Linq;
using System.Windows.Forms;
using Agilent.N9340B.STK;
using Agilent.N9340B.UserLib;
using Xunit;

namespace App.Tests
{
    // The cDlgSet* dialogs: each pre-fills from the parameters and queues its "Std" command on Set.
    public class DialogTests
    {
        /// <summary>
        /// Each test instance has one queue that every dialog writes into; Set drains it after each
        /// click, so one dialog's commands never show up in another's result.
        /// </summary>
        private readonly CARRAYQUEUE _Queue = new CARRAYQUEUE();

        // Shows the dialog, optionally types a value, presses Set and returns what was queued.
        private string Set(Form tDlg, string tValue = null, string tUnit = null)
        {
            tDlg.Show();
            if (tValue != null)
            {
                // Controls.OfType sees only direct children, so the first TextBox, ComboBox and
                // Button must sit directly on the form.
                tDlg.Controls.OfType<TextBox>().First().Text = tValue;
            }
            if (tUnit != null)
            {
                tDlg.Controls.OfType<ComboBox>().First().SelectedItem = tUnit;
            }
            tDlg.Controls.OfType<Button>().First().PerformClick();
            string tQueued = "";
            // Get returning null ends the drain; with nothing queued the result is "", as
            // NotANumber_QueuesNothingAndStaysOpen expects.
            for (object o = _Queue.Get(); o != null; o = _Queue.Get())
            {
                tQueued += (tQueued.Length > 0 ? "|" : "") + o;
            }
            return tQueued;
        }

        [Fact]
        public void FrequencyDialog_QueuesHz()
        {
            var tDlg = new cDlgSetCenterFreq(_Queue, new cInstrumentPara { CenterFreq = 1.5e9 });
            // The typed 2.5 with unit MHz replaces the pre-filled 1.5e9 and is queued as 2500000
            // Hz.
            Assert.Equal("Std:FREQuency:CENTer 2500000", Set(tDlg, "2.5", "MHz"));
            Assert.False(tDlg.Visible);
            tDlg.Dispose();
        }

        [Fact]
        public void AutoManualDialogs_QueueAutoOrValue()
        {
            // Pressing Set on the RBW dialog without typing queues AUTO ON, while the sweep dialog
            // turns the typed 10 ms into 0.01 s.
            var tPara = new cInstrumentPara { RBW = 30e3, flag_RBW = 0, SwpTime = 0.02, flag_SwpTime = 1 };
            using (var tRbw = new cDlgSetRBWValue(_Queue, tPara))
            {
                Assert.Equal("Std:BANDwidth:AUTO ON", Set(tRbw));
            }
            using (var tSwp = new cDlgSetSweepTime(_Queue, tPara))
            {
                Assert.Equal("Std:SWEep:TIME 0.01", Set(tSwp, "10", "ms"));
            }
        }

        [Fact]
        public void ChoiceDialog_QueuesPrefilledChoice()
        {
            using (var tDlg = new cDlgSetYAxisUnit(_Queue, new cInstrumentPara { CYUnit = EDATAUNIT.dBuV }))
            {
                // Nothing is typed, so the pre-filled dBuV unit is queued as DBUV.
                Assert.Equal("Std:UNIT:POWer DBUV", Set(tDlg));
            }
        }

        [Fact]
        public void AverageTypeDialog_QueuesAutoForAuto()
        {
            using (var tDlg = new cDlgSetAverageType(_Queue, new cInstrumentPara { flag_Average = 1 }))
            {
                Assert.Equal("Std:AVERage:TYPE:AUTO ON", Set(tDlg, null, "Auto"));
            }
        }

        [Fact]
        public void TraceDialogs_QueueForTheirTrace()
        {
            // All four traces share the same settings, so the trace number in each command comes
            // from the dialog's index argument (1 and 3).
            var tTrc = Enumerable.Range(0, 4).Select(i => new cTracePara { _TraceMode = 1, _TraceVideoAvgValue = 50, _TraceAvgflag = 1 }).ToArray();
            using (var tMode = new cDlgSetMode(_Queue, tTrc, 1, true, ":MEAS:SPEC:"))
            {
                Assert.Equal("Std:MEAS:SPEC:TRACe1:MODE MAXHold", Set(tMode));
            }
            using (var tAvg = new cDlgSetAverage(_Queue, tTrc, 3))
            {
                // The average dialog queues two commands, count first and then state.
                Assert.Equal("Std:AVERage:TRACe3:COUNt 20|Std:AVERage:TRACe3:STATe ON", Set(tAvg, "20"));
            }
        }

        [Fact]
        public void NotANumber_QueuesNothingAndStaysOpen()
        {
            // The message box runs its own loop (a form under Mono); the timer closes it from there.
            var tTimer = new Timer { Interval = 200 };
            tTimer.Tick += (s, e) =>
            {
                // ToArray takes a snapshot, so closing a form doesn't change OpenForms while it is
                // being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    f.Close();
                }
            };
            tTimer.Start();
            using (var tDlg = new cDlgSetSpan(_Queue, new cInstrumentPara { Span = 1e6 }))
            {
                // "abc" isn't a number: nothing is queued, and the dialog is still visible after
                // its error box is closed.
                Assert.Equal("", Set(tDlg, "abc"));
                Assert.True(tDlg.Visible);
            }
            tTimer.Dispose();
        }
    }
}
