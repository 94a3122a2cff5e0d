/*
 * Lists the files held on an instrument and copies a chosen one into a folder on the PC. The
 * constructor opens the connection for the given address and keeps its handles in fields. The Load
 * event then runs the Refresh handler, which fills the list from a catalog query. Copy, or a
 * double-click, reads the selected file's bytes and writes them under the same name into the
 * folder shown in the text box. Closing the window releases the handles.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Agilent.N9340B.VISA;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// File Manager: lists the instrument's files and copies a chosen one into a PC folder.
	/// </summary>
	public class cFrmFileManager : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// The address is kept for the closing handler. The two handles start at 0, are filled
        /// through out parameters in the constructor, and every query sends _VIDeviceID.
        /// </summary>
        private string _VIDeviceAddress = "";
        private int _VIResMag = 0;
        private int _VIDeviceID = 0;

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
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listBox1.ItemHeight = 18;
            this.listBox1.Location = new System.Drawing.Point(4, 4);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(400, 200);
            this.listBox1.TabIndex = 1;
            this.listBox1.DoubleClick += new System.EventHandler(this.button3_Click);
            this.listBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmFileManager_KeyPress);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.Location = new System.Drawing.Point(4, 214);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 18);
            this.label1.Text = "PC folder:";
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.Location = new System.Drawing.Point(76, 211);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(296, 22);
            this.textBox1.TabIndex = 2;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmFileManager_KeyPress);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(376, 210);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(28, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "...";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmFileManager_KeyPress);
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.Location = new System.Drawing.Point(264, 240);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(65, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "&Refresh";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmFileManager_KeyPress);
            // 
            // button3
            // 
            this.button3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button3.Location = new System.Drawing.Point(339, 240);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(65, 23);
            this.button3.TabIndex = 5;
            this.button3.Text = "&Copy";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.button3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmFileManager_KeyPress);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(4, 270);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(400, 18);
            // 
            // cFrmFileManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(408, 292);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBox1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "cFrmFileManager";
            this.ShowIcon = false;
            this.Text = "File Manager";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmFileManager_FormClosed);
            this.Load += new System.EventHandler(this.button2_Click);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        public cFrmFileManager( Form tForm, string tVIDeviceAddress )
		{
			InitializeComponent();

            MdiParent = tForm;
            _VIDeviceAddress = tVIDeviceAddress;
            Text = "File Manager - " + tVIDeviceAddress;
            // Copy writes into whatever folder the text box holds, so it can also be typed in
            // directly.
            textBox1.Text = Environment.GetFolderPath( Environment.SpecialFolder.Personal );

            // The connection is opened here, before the Load event runs the Refresh handler, so
            // the first catalog query already has a device handle.
            VI.OpenResMag( out _VIResMag );
            VI.OpenInstrument( _VIResMag, tVIDeviceAddress, out _VIDeviceID );
		}

        private void button1_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog tFDlg = new FolderBrowserDialog();
            tFDlg.SelectedPath = textBox1.Text;
            if( tFDlg.ShowDialog() == DialogResult.OK )
            {
                textBox1.Text = tFDlg.SelectedPath;
            }
            tFDlg.Dispose();
        }

        /// <summary>
        /// Also runs on Load. The catalog reply is the file names separated by ','.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            listBox1.Items.Clear();

            string tReply = SCPI.StdSCPI( ":MMEMory:CATalog?", _VIDeviceID, true );
            if( tReply == "ERROR" )
            {
                label2.Text = "Fail to read the file list!";
                return;
            }

            // Names are trimmed and empty pieces are dropped, so a reply of "A.DAT, B.JPG," gives
            // two entries: A.DAT and B.JPG.
            foreach( string tName in tReply.Split( ',' ) )
            {
                if( tName.Trim() != "" )
                {
                    listBox1.Items.Add( tName.Trim() );
                }
            }
            label2.Text = listBox1.Items.Count + " file(s)";

            // Selecting the first entry lets Copy work without a click on the list.
            if( listBox1.Items.Count > 0 )
            {
                listBox1.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Also handles a double-click on the list. The file keeps its name in the PC folder.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if( listBox1.SelectedItem == null )
            {
                return;
            }

            string tName = listBox1.SelectedItem.ToString();
            byte[] tData;

            Cursor = Cursors.WaitCursor;
            // The wait cursor shows only while the block read runs. If the read fails, nothing is
            // written to the PC.
            bool tRead = SCPI.ReadBlock( ":MMEMory:DATA? \"" + tName + "\"", _VIDeviceID, out tData );
            Cursor = Cursors.Default;
            if( !tRead )
            {
                label2.Text = "Fail to read " + tName + "!";
                return;
            }

            try
            {
                string tPath = Path.Combine( textBox1.Text, tName );
                // WriteAllBytes replaces any file of the same name already in the folder. A
                // missing folder or denied access shows up as the exception's message in the
                // status label.
                File.WriteAllBytes( tPath, tData );
                label2.Text = "Copied to " + tPath;
            }
            catch( Exception ex )
            {
                label2.Text = ex.Message;
            }
        }

        /// <summary>
        /// This handler is attached to the list, the text box and all three buttons, so Esc closes
        /// the window from whichever of them has focus.
        /// </summary>
        private void cFrmFileManager_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Esc (27) closes the window.
            if (e.KeyChar == (char)27)
            {
                this.Close();
            }
        }

        private void cFrmFileManager_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The handles are released in the reverse of the order the constructor opened them.
            VI.CloseInstrument( _VIDeviceID );
            VI.CloseResMag( _VIResMag );
            cInstrument.RemoveIST( _VIDeviceAddress );
        }
	}
}
