using System;
using System.Globalization;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// What the cDlgSet* dialogs share: a value typed as "number + unit", shown back in the
    /// largest unit that keeps it at or above 1, and queued as a plain invariant-culture number.
    /// </summary>
    internal static class cDlgSetValue
    {
        // Factor of a unit box item to Hz or s. Anything else (no unit box) counts as 1.
        private static double UnitFactor(string tUnit)
        {
            switch (tUnit)
            {
                case "kHz": return 1e3;
                case "MHz": return 1e6;
                case "GHz": return 1e9;
                case "ms": return 1e-3;
                case "us": return 1e-6;
                default: return 1;
            }
        }

        // 15 significant digits and never an exponent, e.g. 1500000 or 0.00001.
        internal static string Format(double tValue)
        {
            return tValue.ToString("0.###############", CultureInfo.InvariantCulture);
        }

        internal static void ShowValue(double tValue, TextBox tText, ComboBox tUnit)
        {
            if (tUnit != null)
            {
                int tIndex = 0;
                double tBest = 0;
                for (int i = 0; i < tUnit.Items.Count; i++)
                {
                    double tFactor = UnitFactor(tUnit.Items[i].ToString());
                    if (tFactor <= Math.Abs(tValue) && tFactor > tBest)
                    {
                        tBest = tFactor;
                        tIndex = i;
                    }
                }
                tUnit.SelectedIndex = tIndex;
                tValue /= UnitFactor(tUnit.Text);
            }
            tText.Text = Format(tValue);
        }

        /// <summary>
        /// Returns false, after saying so, when the field is empty or not a number.
        /// </summary>
        internal static bool GetValue(TextBox tText, ComboBox tUnit, out double tValue)
        {
            if (!double.TryParse(tText.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out tValue)
                || double.IsNaN(tValue) || double.IsInfinity(tValue))
            {
                MessageBox.Show("Input Error,numerical value only!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                tText.Focus();
                return false;
            }
            if (tUnit != null)
            {
                tValue *= UnitFactor(tUnit.Text);
            }
            return true;
        }

        /// <summary>
        /// Queues "Std" + tCmd + ":AUTO ON" when tAuto is checked, else "Std" + tCmd + " value".
        /// Returns false, with nothing queued, when the value is not a number.
        /// </summary>
        internal static bool Insert(CARRAYQUEUE tQueue, string tCmd, CheckBox tAuto, TextBox tText, ComboBox tUnit)
        {
            double tValue;
            if (tAuto != null && tAuto.Checked)
            {
                tQueue.Insert("Std" + tCmd + ":AUTO ON");
                return true;
            }
            if (!GetValue(tText, tUnit, out tValue))
            {
                return false;
            }
            tQueue.Insert("Std" + tCmd + " " + Format(tValue));
            return true;
        }

        /// <summary>
        /// Queues "Std" + tCmd + " " + the word of the chosen item; nothing when no item is chosen.
        /// </summary>
        internal static void InsertChoice(CARRAYQUEUE tQueue, string tCmd, ComboBox tChoice, params string[] tWords)
        {
            if (tChoice.SelectedIndex >= 0)
            {
                tQueue.Insert("Std" + tCmd + " " + tWords[tChoice.SelectedIndex]);
            }
        }

        // Enter acts as the Set button; Esc closes without queuing.
        internal static void OnKeyPress(Form tDlg, Button tSet, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                tSet.PerformClick();
            }
            if (e.KeyChar == (char)27)
            {
                e.Handled = true;
                tDlg.Close();
            }
        }
    }
}
