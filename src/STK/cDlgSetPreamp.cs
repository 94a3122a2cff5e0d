/*
 * A general two-choice dialog that preselects the current choice and queues the command word for
 * the picked item when Set is pressed. The public constructor fills it for the preamplifier, and
 * the protected one lets derived dialogs supply their own items, command and words. The item
 * labels and the words are parallel lists, matched by position.
 */
using System;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Set Preamplifier
    /// </summary>
    public class cDlgSetPreamp : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button button1;

        private CARRAYQUEUE _SCPIQueue;
        /// <summary>
        /// Index of the current choice, applied on Load.
        /// </summary>
        private int _Index;
        private string _Command;
        /// <summary>
        /// Command words, one for each item and in the same order.
        /// </summary>
        private string[] _Words;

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
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] {
            "Off",
            "On"});
            this.comboBox1.Location = new System.Drawing.Point(7, 2);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(115, 26);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetPreamp_KeyPress);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(33, 33);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(65, 23);
            this.button1.TabIndex = 20;
            this.button1.Text = "&Set";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetPreamp_KeyPress);
            // 
            // cDlgSetPreamp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(147, 61);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.comboBox1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "cDlgSetPreamp";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Preamp";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetPreamp_KeyPress);
            this.Load += new System.EventHandler(this.cDlgSetPreamp_Load);
            this.ResumeLayout(false);

        }
        #endregion

        public cDlgSetPreamp(CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara)
            : this(tSCPIQueue, tSpePara.flag_PreAmp, "Preamp", new string[] { "Off", "On" }, ":POWer:GAIN", "OFF", "ON")
        {
        }

        /// <summary>
        /// The other two-choice dialogs: tIndex is the current choice, tWords the command word of
        /// each item.
        /// </summary>
        protected cDlgSetPreamp(CARRAYQUEUE tSCPIQueue, int tIndex, string tTitle, string[] tItems, string tCommand, params string[] tWords)
        {
            InitializeComponent();

            _SCPIQueue = tSCPIQueue;
            _Index = tIndex;
            _Command = tCommand;
            _Words = tWords;
            Text = tTitle;
            // Replaces the designer's Off/On items with the caller's labels.
            comboBox1.Items.Clear();
            comboBox1.Items.AddRange(tItems);
        }

        private void cDlgSetPreamp_Load(object sender, EventArgs e)
        {
            // An index past the last item makes the ComboBox throw; -1 leaves nothing selected.
            comboBox1.SelectedIndex = _Index;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // With nothing selected no command is queued, yet the dialog still closes.
            cDlgSetValue.InsertChoice(_SCPIQueue, _Command, comboBox1, _Words);
            Close();
        }

        private void cDlgSetPreamp_KeyPress(object sender, KeyPressEventArgs e)
        {
            cDlgSetValue.OnKeyPress(this, button1, e);
        }
    }
}
