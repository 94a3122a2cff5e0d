/*
 * Checks that the main window, once shown, is a visible MDI container whose menu strip has exactly
 * File, Instrument and Window, in that order. It also checks that the WIN32API.SystemNow string
 * parses and lies within five seconds of local time.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Agilent.N9340B.STK;
using Agilent.N9340B.UserLib;
using Xunit;

namespace App.Tests
{
    public class MainTests
    {
        [Fact]
        public void MainWindowShowsItsMenus()
        {
            using (cFrmMain tMain = new cFrmMain())
            {
                tMain.Show();
                // DoEvents lets the pending show and layout messages run before the window's state
                // is read.
                Application.DoEvents();
                Assert.True(tMain.IsMdiContainer && tMain.Visible);
                string[] tMenus = tMain.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
                Assert.Equal(new[] { "&File", "&Instrument", "&Window" }, tMenus);
            }
        }

        [Fact]
        public void SystemNowGivesLocalTime()
        {
            DateTime tNow = DateTime.ParseExact(WIN32API.SystemNow(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.True(Math.Abs((tNow - DateTime.Now).TotalSeconds) < 5);
        }
    }
}
