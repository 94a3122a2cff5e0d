/*
 * Sets the instrument's input attenuation or switches it to Auto. Load shows the current value
 * from _SpePara and checks Auto when flag_Atten is 0, and Auto disables the number box. Set passes
 * the queue, the ":POWer:ATTenuation" command and both controls to cDlgSetValue.Insert. Keys
 * pressed on any control go to cDlgSetValue.OnKeyPress together with the Set button.
 */
using System;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Attenuation, or Auto
    /// </summary>
    public class cDlgSetAttenuation : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button button1;

        private cInstrumentPara _SpePara;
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
            this.label1 = new System.Windows.Forms.Label();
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
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAttenuation_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(100, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(22, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "dB";
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(7, 35);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(60, 20);
            this.checkBox1.TabIndex = 3;
            this.checkBox1.Text = "Auto";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            this.checkBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAttenuation_KeyPress);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(90, 33);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(65, 23);
            this.button1.TabIndex = 20;
            this.button1.Text = "&Set";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAttenuation_KeyPress);
            // 
            // cDlgSetAttenuation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(162, 61);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "cDlgSetAttenuation";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Attenuation";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAttenuation_KeyPress);
            this.Load += new System.EventHandler(this.cDlgSetAttenuation_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// StartPosition is Manual, so the dialog opens wherever its Location places it.
        /// </summary>
        public cDlgSetAttenuation(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
        {
            InitializeComponent();

            _SpePara = tSpePara;
            _SCPIQueue = tSCPIQueue;
        }

        private void cDlgSetAttenuation_Load(object sender, EventArgs e)
        {
            cDlgSetValue.ShowValue(_SpePara.value_Atten, textBox1, null);
            // Checking the box raises CheckedChanged, which disables textBox1. When flag_Atten is
            // nonzero the box stays unchecked, no event fires, and the text box keeps its default
            // enabled state.
            checkBox1.Checked = 0 == _SpePara.flag_Atten;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A value that is not a number queues nothing and keeps the dialog open.
            if (cDlgSetValue.Insert(_SCPIQueue, ":POWer:ATTenuation", checkBox1, textBox1, null))
            {
                Close();
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            textBox1.Enabled = !checkBox1.Checked;
        }

        /// <summary>
        /// Shared by the text box, the check box, the button and the form itself.
        /// </summary>
        private void cDlgSetAttenuation_KeyPress(object sender, KeyPressEventArgs e)
        {
            cDlgSetValue.OnKeyPress(this, button1, e);
        }
    }
}
