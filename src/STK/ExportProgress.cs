/*
 * Shows a small topmost window with no close box whose bar counts export steps. The caller sizes
 * the bar with SetProgressBar, then calls ProgressGo once per finished item; with Step set to 1,
 * the bar moves one unit per call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Modeless progress window of the exports; it repaints as it steps, since the export loop
    /// holds the UI thread.
    /// </summary>
    public class ExportProgress : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(300, 23);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 0;
            // 
            // ExportProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 47);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ExportProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Exporting...";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion

        public ExportProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resets the bar to empty. tMax is the number of ProgressGo calls that fill it: for 4
        /// items each call adds a quarter, and further steps stay at Maximum.
        /// </summary>
        public void SetProgressBar(int tMax)
        {
            progressBar1.Maximum = tMax;
            progressBar1.Value = 0;
        }

        /// <summary>
        /// One step forward.
        /// </summary>
        public void ProgressGo()
        {
            progressBar1.PerformStep();
            Refresh();
        }
    }
}
