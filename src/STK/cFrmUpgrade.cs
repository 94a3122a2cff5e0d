/*
 * Sends a firmware file to an instrument over VISA and shows the instrument's reply. One
 * constructor lists the TCPIP resources found by the VISA search. The other shows a single given
 * address and remembers it, so that closing the window removes it through cInstrument.RemoveIST.
 * The "..." button fills in the file path. Upgrade reads the file, opens a resource manager and a
 * session at the combo text, writes the block, closes both and shows the answer or the read error.
 * Esc in any input control closes the window.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Agilent.N9340B.VISA;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Firmware Upgrade: sends a firmware file to the instrument over LAN and shows its answer.
	/// </summary>
	public class cFrmUpgrade : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// Set only when the instrument list chose (and registered) the address.
        /// </summary>
        private string _VIDeviceAddress = "";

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
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 18);
            this.label1.Text = "Address:";
            // 
            // comboBox1
            // 
            this.comboBox1.Location = new System.Drawing.Point(102, 6);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(302, 26);
            this.comboBox1.TabIndex = 1;
            this.comboBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmUpgrade_KeyPress);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 18);
            this.label2.Text = "Firmware file:";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(102, 38);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(270, 22);
            this.textBox1.TabIndex = 2;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmUpgrade_KeyPress);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(376, 37);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(28, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "...";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmUpgrade_KeyPress);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(339, 68);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(65, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "&Upgrade";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmUpgrade_KeyPress);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(330, 18);
            // 
            // cFrmUpgrade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(408, 96);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "cFrmUpgrade";
            this.ShowIcon = false;
            this.Text = "Firmware Upgrade";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmUpgrade_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        /// <summary>
        /// No address chosen: offers the LAN (TCPIP) resources that VISA finds.
        /// </summary>
        public cFrmUpgrade( Form tForm )
		{
			InitializeComponent();

            MdiParent = tForm;

            ArrayList tList = VI.SearchInstrument();
            foreach( object tAddress in tList )
            {
                // This is a case-sensitive substring test: an address containing "TCPIP" is
                // listed, and a USB or GPIB one is skipped.
                if( tAddress.ToString().IndexOf( "TCPIP" ) >= 0 )
                {
                    comboBox1.Items.Add( tAddress.ToString() );
                }
            }
            // If nothing matched, the list stays empty; the default DropDown style still lets the
            // user type an address.
            if( comboBox1.Items.Count > 0 )
            {
                comboBox1.SelectedIndex = 0;
            }
		}

        public cFrmUpgrade( Form tForm, string tVIDeviceAddress )
		{
			InitializeComponent();

            MdiParent = tForm;
            _VIDeviceAddress = tVIDeviceAddress;

            // This address is the only entry, and it is also stored so that closing the window
            // removes it.
            comboBox1.Items.Add( tVIDeviceAddress );
            comboBox1.SelectedIndex = 0;
		}

        private void button1_Click(object sender, EventArgs e)
        {
            OpenFileDialog tOFileDlg = new OpenFileDialog();
            // If the dialog is cancelled, the text box keeps its current path.
            if( tOFileDlg.ShowDialog() == DialogResult.OK )
            {
                textBox1.Text = tOFileDlg.FileName;
            }
            tOFileDlg.Dispose();
        }

        /// <summary>
        /// Sends the whole file as one definite-length block on a session of its own, and shows the
        /// instrument's answer ("OK,<len>" or "ERROR,<reason>").
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            byte[] tData;
            try
            {
                // The whole file is read into memory. A missing path or an empty box throws, and
                // its message is shown without contacting the instrument.
                tData = File.ReadAllBytes( textBox1.Text );
            }
            catch( Exception ex )
            {
                label3.Text = ex.Message;
                return;
            }

            Cursor = Cursors.WaitCursor;
            label3.Text = "Upgrading...";
            // Refresh paints the label now, because the transfer below runs on the UI thread and
            // blocks painting until it ends.
            label3.Refresh();

            int tRM = 0;
            int tVI = 0;
            // This text stays as the answer if the session cannot be opened.
            string tAnswer = "Fail to connect to instrument!";

            VI.OpenResMag( out tRM );
            // The combo box text is used, so a typed address works as well as a listed one.
            if( VI.OpenInstrument( tRM, comboBox1.Text, out tVI ) )
            {
                tAnswer = SCPI.WriteBlock( ":SYSTem:FIRMware:UPGRade", tData, tVI );
                // The session is closed only when it was opened; the resource manager below is
                // closed in either case.
                VI.CloseInstrument( tVI );
            }
            VI.CloseResMag( tRM );

            Cursor = Cursors.Default;
            label3.Text = tAnswer;
        }

        private void cFrmUpgrade_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Esc (27) closes the window.
            if (e.KeyChar == (char)27)
            {
                // This handler is attached to the combo box, the text box and both buttons, so Esc
                // works whichever of them has focus.
                this.Close();
            }
        }

        /// <summary>
        /// Only an address the instrument list registered is removed; a picked one was never added.
        /// </summary>
        private void cFrmUpgrade_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The address is empty when the searching constructor was used, so nothing is removed
            // then.
            if( _VIDeviceAddress != "" )
            {
                cInstrument.RemoveIST( _VIDeviceAddress );
            }
        }
	}
}
