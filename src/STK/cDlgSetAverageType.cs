/*
 * Lets the user pick an averaging type from a tool window and queues the matching SCPI command on
 * the shared queue. On load, the list is preselected from the instrument parameters. Set, or Enter
 * pressed on the list, button or form, inserts the command for the selected entry and closes.
 * Escape closes without queuing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.N9340B.VISA;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Set Average Type
	/// </summary>
	public class cDlgSetAverageType : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// Instrument parameters read only on load to preselect the current average type.
        /// </summary>
        private cInstrumentPara _SpePara;
        /// <summary>
        /// Shared SCPI command queue that receives the chosen command.
        /// </summary>
        private CARRAYQUEUE _SCPIQueue;

 		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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
            "Auto",
            "Log Pwr",
            "Power",
            "Voltage"});
            this.comboBox1.Location = new System.Drawing.Point(7, 2);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(115, 26);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAverageType_KeyPress);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(33, 33);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(65, 23);
            this.button1.TabIndex = 20;
            this.button1.Text = "&Set";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAverageType_KeyPress);
            // 
            // cDlgSetAverageType
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(147, 61);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.comboBox1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "cDlgSetAverageType";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Average Type";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgSetAverageType_KeyPress);
            this.Load += new System.EventHandler(this.cDlgSetAverageType_Load);
            this.ResumeLayout(false);

        }
		#endregion

        public cDlgSetAverageType( CARRAYQUEUE tSCPIQueue, cInstrumentPara tSpePara )
		{
			InitializeComponent();
                
            _SpePara = tSpePara;
            _SCPIQueue = tSCPIQueue;
		}

        private void cDlgSetAverageType_Load(object sender, EventArgs e)
        {
            // The list index is flag_Average plus one, so -1 selects Auto and 2 selects Voltage,
            // e.g. flag_Average = 1 selects index 2, "Power".
            comboBox1.SelectedIndex = _SpePara.flag_Average + 1;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Case numbers follow the order of the combo box items (Auto, Log Pwr, Power,
            // Voltage). Auto sends the AUTO ON form instead of a TYPE value.
            switch( comboBox1.SelectedIndex )
            {
                case 0: 
                    _SCPIQueue.Insert( "Std:AVERage:TYPE:AUTO ON" );
                    break;
                case 1: 
                    _SCPIQueue.Insert( "Std:AVERage:TYPE LOGPower" );
                    break;
                case 2: 
                    _SCPIQueue.Insert( "Std:AVERage:TYPE POWer" );
                    break;
                case 3: 
                    _SCPIQueue.Insert( "Std:AVERage:TYPE VOLTage" );
                    break;
            }
            // Runs after any case, including when no case matched, so the dialog always closes
            // here.
            Close();
        }

        private void cDlgSetAverageType_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                button1_Click(sender, EventArgs.Empty);
            }
            // Character 27 is Escape, which closes without queuing a command.
            if (e.KeyChar == (char)27)
            {
                this.Close();
            }
        }
	}
}
