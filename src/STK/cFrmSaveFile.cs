/*
 * Shows a two-page dialog over a cSpecMonitor: the Save page writes the monitor's frames to an
 * .SPE file at once, and the Auto Save page edits the monitor's automatic-save settings. On Load
 * the Auto Save controls are filled from the cSPESaveFilePara passed in, with each value clamped
 * to what its control accepts. Set checks the page only when auto-save is switched on. It then
 * builds a fresh cSPESaveFilePara from the controls and assigns it to the monitor's SaveFilePara,
 * leaving the object passed in untouched. With KeyPreview on, Enter triggers the shown page's
 * button and Esc closes the dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Saves the spectrogram now (Save page) or sets up auto-save (Auto Save page).
    /// </summary>
    public class cFrmSaveFile : System.Windows.Forms.Form
    {
        /// <summary>
        /// It equals numericUpDown1's Maximum; Load clamps the stored frame count to it because
        /// setting a NumericUpDown Value above Maximum throws.
        /// </summary>
        private const int MAXMONITORFRAME = 1500;   //the monitor keeps no more frames than this

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.NumericUpDown numericUpDown2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDown3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown numericUpDown4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Button button4;

        private cSpecMonitor _SpectroMonitor;
        private cSPESaveFilePara _SaveFilePara;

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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.numericUpDown3 = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDown4 = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.label6 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.button4 = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(392, 262);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.textBox1);
            this.tabPage1.Controls.Add(this.button1);
            this.tabPage1.Controls.Add(this.button2);
            this.tabPage1.Location = new System.Drawing.Point(4, 27);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(384, 231);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Save";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "File:";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(50, 12);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(285, 22);
            this.textBox1.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(340, 11);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(35, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "...";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(160, 195);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(65, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "&Save";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.checkBox1);
            this.tabPage2.Controls.Add(this.radioButton1);
            this.tabPage2.Controls.Add(this.numericUpDown1);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Controls.Add(this.radioButton2);
            this.tabPage2.Controls.Add(this.numericUpDown2);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.numericUpDown3);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.numericUpDown4);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.radioButton3);
            this.tabPage2.Controls.Add(this.dateTimePicker1);
            this.tabPage2.Controls.Add(this.label6);
            this.tabPage2.Controls.Add(this.textBox2);
            this.tabPage2.Controls.Add(this.button3);
            this.tabPage2.Controls.Add(this.label7);
            this.tabPage2.Controls.Add(this.textBox3);
            this.tabPage2.Controls.Add(this.button4);
            this.tabPage2.Location = new System.Drawing.Point(4, 27);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(384, 231);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Auto Save";
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(8, 8);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(150, 22);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "Auto Save On";
            // 
            // radioButton1
            // 
            this.radioButton1.Location = new System.Drawing.Point(8, 38);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(90, 22);
            this.radioButton1.TabIndex = 1;
            this.radioButton1.Text = "Every";
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(100, 38);
            this.numericUpDown1.Maximum = new decimal(new int[] {
            1500,
            0,
            0,
            0});
            this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(70, 22);
            this.numericUpDown1.TabIndex = 2;
            this.numericUpDown1.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(175, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 18);
            this.label2.TabIndex = 3;
            this.label2.Text = "frames";
            // 
            // radioButton2
            // 
            this.radioButton2.Location = new System.Drawing.Point(8, 68);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(90, 22);
            this.radioButton2.TabIndex = 4;
            this.radioButton2.Text = "Every";
            // 
            // numericUpDown2
            // 
            this.numericUpDown2.Location = new System.Drawing.Point(100, 68);
            this.numericUpDown2.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numericUpDown2.Name = "numericUpDown2";
            this.numericUpDown2.Size = new System.Drawing.Size(55, 22);
            this.numericUpDown2.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(157, 71);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(18, 18);
            this.label3.TabIndex = 6;
            this.label3.Text = "h";
            // 
            // numericUpDown3
            // 
            this.numericUpDown3.Location = new System.Drawing.Point(178, 68);
            this.numericUpDown3.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.numericUpDown3.Name = "numericUpDown3";
            this.numericUpDown3.Size = new System.Drawing.Size(50, 22);
            this.numericUpDown3.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(230, 71);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(22, 18);
            this.label4.TabIndex = 8;
            this.label4.Text = "m";
            // 
            // numericUpDown4
            // 
            this.numericUpDown4.Location = new System.Drawing.Point(255, 68);
            this.numericUpDown4.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.numericUpDown4.Name = "numericUpDown4";
            this.numericUpDown4.Size = new System.Drawing.Size(50, 22);
            this.numericUpDown4.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(307, 71);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(18, 18);
            this.label5.TabIndex = 10;
            this.label5.Text = "s";
            // 
            // radioButton3
            // 
            this.radioButton3.Location = new System.Drawing.Point(8, 98);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.Size = new System.Drawing.Size(90, 22);
            this.radioButton3.TabIndex = 11;
            this.radioButton3.Text = "At";
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePicker1.Location = new System.Drawing.Point(100, 98);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.ShowUpDown = true;
            this.dateTimePicker1.Size = new System.Drawing.Size(205, 22);
            this.dateTimePicker1.TabIndex = 12;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 135);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(90, 18);
            this.label6.TabIndex = 13;
            this.label6.Text = "Folder:";
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(100, 132);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(235, 22);
            this.textBox2.TabIndex = 14;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(340, 131);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(35, 23);
            this.button3.TabIndex = 15;
            this.button3.Text = "...";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 165);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(90, 18);
            this.label7.TabIndex = 16;
            this.label7.Text = "Name Prefix:";
            // 
            // textBox3
            // 
            this.textBox3.Location = new System.Drawing.Point(100, 162);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(205, 22);
            this.textBox3.TabIndex = 17;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(160, 195);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(65, 23);
            this.button4.TabIndex = 20;
            this.button4.Text = "&Set";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // cFrmSaveFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 262);
            this.Controls.Add(this.tabControl1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Name = "cFrmSaveFile";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Save Spectrogram";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmSaveFile_KeyPress);
            this.Load += new System.EventHandler(this.cFrmSaveFile_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown4)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The settings object is only read, in Load; changes reach the monitor as a new object in
        /// button4_Click.
        /// </summary>
        public cFrmSaveFile(cSpecMonitor tSpectroMonitor, cSPESaveFilePara tSaveFilePara)
        {
            InitializeComponent();

            _SpectroMonitor = tSpectroMonitor;
            _SaveFilePara = tSaveFilePara;
        }

        /// <summary>
        /// Opens the dialog on the Auto Save page.
        /// </summary>
        public void SetToAutoSavePage()
        {
            tabControl1.SelectedTab = tabPage2;
        }

        private void cFrmSaveFile_Load(object sender, EventArgs e)
        {
            checkBox1.Checked = _SaveFilePara.autoSaveFlag;
            // The three buttons share tabPage2, so checking one clears the others; a type that
            // matches none of them leaves all three clear.
            radioButton1.Checked = (_SaveFilePara.autoSaveType == eSaveType.FrameNumSave);
            radioButton2.Checked = (_SaveFilePara.autoSaveType == eSaveType.TimeSpanSave);
            radioButton3.Checked = (_SaveFilePara.autoSaveType == eSaveType.TimePointSave);
            // Settings never made (no frame count, no span) open on saving by frame count.
            if (_SaveFilePara.frameNum == 0 && _SaveFilePara.timeSpan.totalSeconds == 0)
            {
                radioButton1.Checked = true;
            }
            // Unset values (0, or no time point) show the control's default.
            if (_SaveFilePara.frameNum > 0)
            {
                // numericUpDown1's Minimum is 1, so a frame count of 0 is skipped and the default
                // of 200 stays; a count of 3000 would show as 1500.
                numericUpDown1.Value = Math.Min(_SaveFilePara.frameNum, MAXMONITORFRAME);
            }
            // Each part is clamped to its control's 0..999 or 0..59 range so assigning Value
            // cannot throw; for example, 1200 h shows as 999 and -5 s shows as 0.
            numericUpDown2.Value = Math.Max(0, Math.Min(_SaveFilePara.timeSpan.Hours, 999));
            numericUpDown3.Value = Math.Max(0, Math.Min(_SaveFilePara.timeSpan.Minutes, 59));
            numericUpDown4.Value = Math.Max(0, Math.Min(_SaveFilePara.timeSpan.Seconds, 59));
            // The picker throws for values below its minimum, so a time point at or below it, such
            // as DateTime.MinValue, falls back to one hour from now.
            if (_SaveFilePara.timePoint > DateTimePicker.MinimumDateTime)
            {
                dateTimePicker1.Value = _SaveFilePara.timePoint;
            }
            else
            {
                dateTimePicker1.Value = DateTime.Now.AddHours(1);
            }
            textBox2.Text = _SaveFilePara.filePath;
            textBox3.Text = _SaveFilePara.fileName;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The chosen path is written to textBox1 only on OK; cancelling keeps the old text.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Spectrgram File (*.SPE)|*.SPE";
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                textBox1.Text = saveFileDialog.FileName;
            }
            saveFileDialog.Dispose();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // With no path, the browse dialog opens; if it is cancelled, nothing is saved and this
            // dialog stays open.
            if ("" == textBox1.Text.Trim())
            {
                button1_Click(sender, e);
                if ("" == textBox1.Text.Trim())
                {
                    return;
                }
            }
            // The comm lock keeps the frame list still while it is written.
            bool tLocked = _SpectroMonitor.TryMonitorComm();
            // The save runs whether or not the lock was taken. ExitMonitorComm is called only when
            // TryMonitorComm returned true, so a lock held elsewhere is not released here.
            _SpectroMonitor.SaveSPE(textBox1.Text.Trim());
            if (tLocked)
            {
                _SpectroMonitor.ExitMonitorComm();
            }
            Close();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog tFolderDialog = new FolderBrowserDialog();
            // The browser starts in the folder already typed, if any.
            tFolderDialog.SelectedPath = textBox2.Text;
            if (tFolderDialog.ShowDialog() == DialogResult.OK)
            {
                textBox2.Text = tFolderDialog.SelectedPath;
            }
            tFolderDialog.Dispose();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Trailing separators are dropped, so "C:\Data\" is stored as "C:\Data".
            string tFolder = textBox2.Text.Trim().TrimEnd('\\', '/');
            string tPrefix = textBox3.Text.Trim();
            // Span in seconds; for example, 1 h 30 m 15 s gives 3600 + 1800 + 15 = 5415.
            int tSpanSeconds = 3600 * (int)numericUpDown2.Value + 60 * (int)numericUpDown3.Value + (int)numericUpDown4.Value;
            // These checks run only with auto-save on; when it is off, the values are stored
            // unchecked, even an empty folder.
            if (checkBox1.Checked)
            {
                if ("" == tFolder || !Directory.Exists(tFolder))
                {
                    MessageBox.Show("Choose an existing folder for the files.", "Warning");
                    return;
                }
                // The prefix must be non-empty and hold no character that is invalid in a file
                // name, slashes included.
                if ("" == tPrefix || tPrefix.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || tPrefix.IndexOfAny(new char[] { '\\', '/' }) >= 0)
                {
                    MessageBox.Show("Enter a file name prefix.", "Warning");
                    return;
                }
                if (radioButton2.Checked && tSpanSeconds == 0)
                {
                    MessageBox.Show("The time span must be longer than 0 s.", "Warning");
                    return;
                }
                // The time point is compared with the clock at the moment Set is pressed.
                if (radioButton3.Checked && dateTimePicker1.Value <= DateTime.Now)
                {
                    MessageBox.Show("The time point has passed.", "Warning");
                    return;
                }
            }

            // A new object is handed over whole, so the auto-save thread never sees half the
            // settings; the SaveFilePara setter resets the chosen mode's state.
            cSPESaveFilePara tPara = new cSPESaveFilePara();
            tPara.autoSaveFlag = checkBox1.Checked;
            if (radioButton1.Checked)
            {
                tPara.autoSaveType = eSaveType.FrameNumSave;
            }
            else if (radioButton2.Checked)
            {
                tPara.autoSaveType = eSaveType.TimeSpanSave;
            }
            else
            {
                // Any state in which neither of the first two buttons is checked, including none
                // checked, is stored as time-point saving.
                tPara.autoSaveType = eSaveType.TimePointSave;
            }
            // The values of every mode are stored, not just those of the chosen mode, so Load
            // shows them again next time.
            tPara.frameNum = (int)numericUpDown1.Value;
            tPara.timeSpan.Hours = (int)numericUpDown2.Value;
            tPara.timeSpan.Minutes = (int)numericUpDown3.Value;
            tPara.timeSpan.Seconds = (int)numericUpDown4.Value;
            tPara.timePoint = dateTimePicker1.Value;
            tPara.filePath = tFolder;
            tPara.fileName = tPrefix;
            _SpectroMonitor.SaveFilePara = tPara;
            Close();
        }

        private void cFrmSaveFile_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter acts as the button of the page shown; Esc closes.
            if (e.KeyChar == '\r')
            {
                // Handled keeps the Enter from reaching the focused control after the form has
                // acted on it.
                e.Handled = true;
                if (tabControl1.SelectedTab == tabPage1)
                {
                    // Any page other than Save is the Auto Save page, so Enter there applies the
                    // settings.
                    button2_Click(sender, EventArgs.Empty);
                }
                else
                {
                    button4_Click(sender, EventArgs.Empty);
                }
            }
            if (e.KeyChar == (char)27)
            {
                this.Close();
            }
        }
    }
}
