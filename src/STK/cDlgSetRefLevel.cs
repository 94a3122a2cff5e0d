/*
 * Small dialog that shows one number beside a fixed unit label and, on Set, queues one command
 * carrying the edited value. The public constructor fills it from the instrument's reference level
 * and Y axis unit. The protected one lets derived dialogs reuse the form with another value, unit,
 * title and command.
 */
using System;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Reference Level, in the current Y axis unit including the offset
    /// </summary>
    public class cDlgSetRefLevel : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;

        private CARRAYQUEUE _SCPIQueue;
        private double _Value;
        private string _Unit;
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
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(7, 4);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(90, 22);
            this.textBox1.TabIndex = 1;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetRefLevel_KeyPress);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(100, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(22, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "dBm";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(48, 33);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(65, 23);
            this.button1.TabIndex = 20;
            this.button1.Text = "&Set";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetRefLevel_KeyPress);
            // 
            // cDlgSetRefLevel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(162, 61);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "cDlgSetRefLevel";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Ref Level";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetRefLevel_KeyPress);
            this.Load += new System.EventHandler(this.cDlgSetRefLevel_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public cDlgSetRefLevel(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : this(tSCPIQueue, tSpePara.RefLevel, tSpePara.CYUnit.ToString(), "Ref Level", ":DISPlay:WINDow:TRACe:Y:SCALe:RLEVel")
        {
        }

        /// <summary>
        /// The reference offset dialog: tValue is shown in tUnit, tCommand takes the new value.
        /// </summary>
        protected cDlgSetRefLevel(CARRAYQUEUE tSCPIQueue, double tValue, string tUnit, string tTitle, string tCommand)
        {
            // Runs first so the controls exist; the designer title it sets is then replaced by
            // tTitle.
            InitializeComponent();

            _SCPIQueue = tSCPIQueue;
            _Value = tValue;
            _Unit = tUnit;
            _Command = tCommand;
            Text = tTitle;
        }

        private void cDlgSetRefLevel_Load(object sender, EventArgs e)
        {
            // With no unit box the value is shown unscaled, e.g. -20 as "-20"; the label then
            // replaces the designer's "dBm" with _Unit.
            cDlgSetValue.ShowValue(_Value, textBox1, null);
            label1.Text = _Unit;
        }

        /// <summary>
        /// Text "-20" queues "Std:DISPlay:WINDow:TRACe:Y:SCALe:RLEVel -20".
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // A value that is not a number queues nothing and keeps the dialog open.
            if (cDlgSetValue.Insert(_SCPIQueue, _Command, null, textBox1, null))
            {
                Close();
            }
        }

        private void cDlgSetRefLevel_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The form and every control send key presses here, so Enter clicks Set and Esc closes
            // without queuing, whichever control has focus.
            cDlgSetValue.OnKeyPress(this, button1, e);
        }
    }
}
