/*
 * Lists the instruments found by VI.SearchInstrument, lets the user pick one and checks that it
 * answers *IDN? as an N9340 model before recording it with cInstrument. Load, also wired to the
 * Refresh button, fills the list; Enter or a double-click runs the check; Escape closes the
 * dialog. VIDeviceAddress holds the address only after a check passes, so a caller reads it once
 * the dialog has closed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Agilent.N9340B.VISA;

namespace Agilent.N9340B.STK
{
	public class cDlgInstrumentList : Form
	{
		private Container components = null;
		private Button button3;
        private Button button2;
        private ListBox listBox1;
		/// <summary>
		/// Stays empty if the dialog closes without a verified pick.
		/// </summary>
		private string _VIDeviceAddress="";

		// function

		public cDlgInstrumentList()
		{
			InitializeComponent();
		}
			
		public string VIDeviceAddress
		{
			get{
				return _VIDeviceAddress;
			}
		}
		
		private void cDlgInstrumentList_Load(object sender, EventArgs e)
		{
			// Also runs on Refresh, so the list is cleared and rebuilt each time.
			ArrayList aList=VI.SearchInstrument();
			
			listBox1.Items.Clear();

			// fill items to listbox
			for(int nLoop=0;nLoop<aList.Count;nLoop++)
			{
				listBox1.Items.Add(aList[nLoop]);
			}

			// With no instruments found nothing is selected, so Enter returns at the null check.
			if(aList.Count==0)
			{
				return;
			}

			// select the first one default
			listBox1.SelectedIndex=0;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			try
			{
				// Shared by the Enter button and a list double-click.
				if(listBox1.SelectedItem==null)
				{
					return;
				}

				string strDeviceAddress=listBox1.SelectedItem.ToString();

				// search Instrument Short Title
				if(cInstrument.SearchIST(strDeviceAddress))
				{
					MessageBox.Show("This instrument has been opened!","Warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return;
				}

				Cursor=Cursors.WaitCursor;
				int nLoop;
				int instrVISA=0;
				int defaultRM=0;

				// open resource manager
				VI.OpenResMag(out defaultRM);
				
				// check the availability of connected instrument
				if(!VI.OpenInstrument(defaultRM,strDeviceAddress,out instrVISA))
				{
					VI.CloseResMag(defaultRM);
					Cursor=Cursors.Default;
					MessageBox.Show("Fail to connect to instrument!\nMake sure the Keysight Connection Expert is open!","Warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return;
				}
        
				// Up to 13 queries, nLoop 0 to 12: an "ERROR" reply is retried, and only the
				// thirteenth failure gives up and closes both handles.
				for(nLoop=0;nLoop<13;nLoop++)
				{
					// Query the ID string
					string strIDN=SCPI.StdSCPI("*IDN?\n",instrVISA,true);

					if(strIDN=="ERROR")
					{
						if(nLoop==12)
						{
							MessageBox.Show("Fail to connect to instrument!","Warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
							VI.CloseResMag(instrVISA);
							VI.CloseResMag(defaultRM);
							Cursor=Cursors.Default;
							return;
						}
						continue;
					}

					// parse response string
					string[] strArray=strIDN.Split(new char[]{','});

					// The reply is split on commas and the second field is matched on its first
					// five characters, so any model starting with N9340 passes; a reply with no
					// second field counts as another model.
					if(strArray.Length>1 && String.Compare("N9340",0,strArray[1],0,"N9340".Length)==0)
					{
						break;
					}

					// A model that does not match is also retried, and is rejected only on the
					// thirteenth reply.
					if(nLoop==12)
					{
						MessageBox.Show("This instrument is not in N9340 Series!","Warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						VI.CloseResMag(instrVISA);
						VI.CloseResMag(defaultRM);
						
						Cursor=Cursors.Default;
						return;
					}
				}

				// close resource manager
				VI.CloseResMag(instrVISA);
				VI.CloseResMag(defaultRM);

				Cursor=Cursors.Default;

				// add device name to instrument list
				cInstrument.AddIST(strDeviceAddress);

				_VIDeviceAddress=strDeviceAddress;

				Close();
			}
			catch
			{
				Cursor=Cursors.Default;
				// Any exception restores the cursor and leaves the dialog open with the address
				// unset.
				MessageBox.Show("Fail to connect to instrument!","Warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		private void cDlgInstrumentList_KeyPress(object sender, KeyPressEventArgs e)
		{
			// 27 is the Escape character; this handler is attached to every control so Escape
			// works whichever one has focus.
			if(e.KeyChar==27)
			{
				Close();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components!=null))
			{
				components.Dispose();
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
			this.button3 = new Button();
            this.button2 = new Button();
            this.listBox1 = new ListBox();
            this.SuspendLayout();
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(67, 120);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(70, 23);
            this.button3.TabIndex = 6;
            this.button3.Text = "&Refresh";
            this.button3.Click += new System.EventHandler(this.cDlgInstrumentList_Load);
            this.button3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgInstrumentList_KeyPress);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(155, 120);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(70, 23);
            this.button2.TabIndex = 5;
            this.button2.Text = "&Enter";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgInstrumentList_KeyPress);
            // 
            // listBox1
            // 
            this.listBox1.BorderStyle = BorderStyle.FixedSingle;
            this.listBox1.Font = new System.Drawing.Font("Tahoma", 9.0f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point,0);
            this.listBox1.ItemHeight = 18;
            this.listBox1.Location = new System.Drawing.Point(1, 2);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(321, 110);
            this.listBox1.TabIndex = 4;
            this.listBox1.DoubleClick += new System.EventHandler(this.button2_Click);
            this.listBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgInstrumentList_KeyPress);
            // 
            // cDlgInstrumentList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(327, 145);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.listBox1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "cDlgInstrumentList";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Instrument List";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cDlgInstrumentList_KeyPress);
            this.Load += new System.EventHandler(this.cDlgInstrumentList_Load);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
