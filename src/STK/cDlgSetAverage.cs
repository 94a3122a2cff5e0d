/*
 * A small tool window that switches averaging for one trace on or off and, when on, sets its
 * count. It reads the trace's current count and flag from the shared trace array on Load. Pressing
 * Set queues the count, if averaging is on, and then the on/off state onto the shared SCPI queue.
 * Key presses from every control go through cDlgSetValue.OnKeyPress along with the Set button.
 */
using System;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Average of trace 1 to 4: on with a count, or off
    /// </summary>
    public class cDlgSetAverage : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// Shared trace settings, indexed by _TraceNo - 1, so trace 1 is element 0.
        /// </summary>
        private cTracePara[] _TrcPara;
        private int _TraceNo;
        private CARRAYQUEUE _SCPIQueue;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(7, 4);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(90, 22);
            this.textBox1.TabIndex = 1;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAverage_KeyPress);
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(7, 35);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(60, 20);
            this.checkBox1.TabIndex = 3;
            this.checkBox1.Text = "On";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            this.checkBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAverage_KeyPress);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(90, 33);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(65, 23);
            this.button1.TabIndex = 20;
            this.button1.Text = "&Set";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAverage_KeyPress);
            // 
            // cDlgSetAverage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(162, 61);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "cDlgSetAverage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Average";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAverage_KeyPress);
            this.Load += new System.EventHandler(this.cDlgSetAverage_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// tTraceNo runs 1 to 4.
        /// </summary>
        public cDlgSetAverage(CARRAYQUEUE tSCPIQueue, cTracePara[] tTrcPara, int tTraceNo)
        {
            InitializeComponent();

            _TrcPara = tTrcPara;
            _TraceNo = tTraceNo;
            _SCPIQueue = tSCPIQueue;
        }

        private void cDlgSetAverage_Load(object sender, EventArgs e)
        {
            Text = "Trace " + _TraceNo.ToString() + " Average";
            // No unit box is passed, so the count is shown without a unit choice.
            cDlgSetValue.ShowValue(_TrcPara[_TraceNo - 1]._TraceVideoAvgValue, textBox1, null);
            checkBox1.Checked = 1 == _TrcPara[_TraceNo - 1]._TraceAvgflag;
            // Set explicitly because assigning Checked = false to a box that is already unchecked
            // raises no CheckedChanged, which would leave the count enabled.
            textBox1.Enabled = checkBox1.Checked;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            string tCmd = ":AVERage:TRACe" + _TraceNo.ToString();

            // On queues the count first; a count that is not a number queues nothing and keeps
            // the dialog open. Off ignores the count.
            if (checkBox1.Checked && !cDlgSetValue.Insert(_SCPIQueue, tCmd + ":COUNt", null, textBox1, null))
            {
                return;
            }
            // Trace 2 switched off queues "Std:AVERage:TRACe2:STATe OFF"; with averaging on, this
            // follows the count that Insert has just queued.
            _SCPIQueue.Insert("Std" + tCmd + ":STATe " + (checkBox1.Checked ? "ON" : "OFF"));
            Close();
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            textBox1.Enabled = checkBox1.Checked;
        }

        private void cDlgSetAverage_KeyPress(object sender, KeyPressEventArgs e)
        {
            cDlgSetValue.OnKeyPress(this, button1, e);
        }
    }
}
