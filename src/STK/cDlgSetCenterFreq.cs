/*
 * A frequency entry dialog that shows a value in Hz with a unit list and queues one SCPI command
 * with the new value when Set is pressed. The public constructor fills it for center frequency,
 * and the protected one lets derived dialogs supply their own value, title and command. Loading
 * shows the stored value; a successful Insert closes the window.
 */
using System;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Center Frequency
    /// </summary>
    public class cDlgSetCenterFreq : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// Queue shared with the caller; this dialog only adds to it.
        /// </summary>
        private CARRAYQUEUE _SCPIQueue;
        /// <summary>
        /// Value in Hz captured at construction; later changes to the instrument settings are not
        /// seen.
        /// </summary>
        private double _Value;
        private string _Command;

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
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(7, 4);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(90, 22);
            this.textBox1.TabIndex = 1;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetCenterFreq_KeyPress);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] {
            "Hz",
            "kHz",
            "MHz",
            "GHz"});
            this.comboBox1.Location = new System.Drawing.Point(100, 4);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(55, 22);
            this.comboBox1.TabIndex = 2;
            this.comboBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetCenterFreq_KeyPress);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(48, 33);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(65, 23);
            this.button1.TabIndex = 20;
            this.button1.Text = "&Set";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetCenterFreq_KeyPress);
            // 
            // cDlgSetCenterFreq
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(162, 61);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "cDlgSetCenterFreq";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Center Freq";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetCenterFreq_KeyPress);
            this.Load += new System.EventHandler(this.cDlgSetCenterFreq_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Reads CenterFreq once, when the dialog is built.
        /// </summary>
        public cDlgSetCenterFreq(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : this(tSCPIQueue, tSpePara.CenterFreq, "Center Freq", ":FREQuency:CENTer")
        {
        }

        /// <summary>
        /// The other frequency dialogs: tValue (Hz) is shown, tCommand takes the new value.
        /// </summary>
        protected cDlgSetCenterFreq(CARRAYQUEUE tSCPIQueue, double tValue, string tTitle, string tCommand)
        {
            InitializeComponent();

            _SCPIQueue = tSCPIQueue;
            _Value = tValue;
            _Command = tCommand;
            // Set after InitializeComponent so it replaces the designer title.
            Text = tTitle;
        }

        private void cDlgSetCenterFreq_Load(object sender, EventArgs e)
        {
            // The unit box is passed so the value can be shown with a unit.
            cDlgSetValue.ShowValue(_Value, textBox1, comboBox1);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A value that is not a number queues nothing and keeps the dialog open.
            if (cDlgSetValue.Insert(_SCPIQueue, _Command, null, textBox1, comboBox1))
            {
                Close();
            }
        }

        private void cDlgSetCenterFreq_KeyPress(object sender, KeyPressEventArgs e)
        {
            cDlgSetValue.OnKeyPress(this, button1, e);
        }
    }
}
