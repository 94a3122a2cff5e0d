using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// A borderless note that shows its Text while a file is written. The auto-save thread shows
    /// it too, so it paints itself when shown and needs no message loop.
    /// </summary>
    public class MessagePanel : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;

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
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(300, 50);
            this.label1.TabIndex = 0;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MessagePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.ClientSize = new System.Drawing.Size(300, 50);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MessagePanel";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.TextChanged += new System.EventHandler(this.MessagePanel_TextChanged);
            this.VisibleChanged += new System.EventHandler(this.MessagePanel_VisibleChanged);
            this.ResumeLayout(false);

        }
        #endregion

        public MessagePanel()
        {
            InitializeComponent();
        }

        private void MessagePanel_TextChanged(object sender, EventArgs e)
        {
            label1.Text = this.Text;
        }

        private void MessagePanel_VisibleChanged(object sender, EventArgs e)
        {
            // Paints at once: the caller writes the file right after Show on the same thread.
            if (this.Visible)
            {
                this.Refresh();
            }
        }
    }
}
