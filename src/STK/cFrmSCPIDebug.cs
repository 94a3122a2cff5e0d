/*
 * Gives a console that sends one SCPI command at a time to an instrument opened by address, and
 * keeps a running log of what was sent. The constructor opens a resource manager and then the
 * instrument session; both handles stay in fields until FormClosed closes them and calls
 * cInstrument.RemoveIST for the address. Each send trims the command, logs it with a '>' prefix,
 * and passes it to SCPI.StdSCPI. The reply is logged when the command is a query or when the call
 * returns ERROR.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Agilent.N9340B.VISA;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// SCPI Debug: sends a command line to the instrument and logs it, with the reply of a query.
	/// </summary>
	public class cFrmSCPIDebug : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBox2;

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
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.Location = new System.Drawing.Point(4, 4);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(392, 22);
            this.textBox1.TabIndex = 1;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmSCPIDebug_KeyPress);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(402, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(65, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "&Send";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmSCPIDebug_KeyPress);
            // 
            // textBox2
            // 
            this.textBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox2.Location = new System.Drawing.Point(4, 32);
            this.textBox2.Multiline = true;
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            this.textBox2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox2.Size = new System.Drawing.Size(463, 256);
            this.textBox2.TabIndex = 3;
            this.textBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cFrmSCPIDebug_KeyPress);
            // 
            // cFrmSCPIDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(471, 292);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "cFrmSCPIDebug";
            this.ShowIcon = false;
            this.Text = "SCPI Debug";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmSCPIDebug_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        public cFrmSCPIDebug( Form tForm, string tVIDeviceAddress )
		{
			InitializeComponent();

            MdiParent = tForm;
            _VIDeviceAddress = tVIDeviceAddress;
            Text = "SCPI Debug - " + tVIDeviceAddress;

            // The instrument session is opened through the resource manager handle, so these two
            // calls must stay in this order; FormClosed releases them in reverse.
            VI.OpenResMag( out _VIResMag );
            VI.OpenInstrument( _VIResMag, tVIDeviceAddress, out _VIDeviceID );
		}

        /// <summary>
        /// A command that holds '?' is a query, so its reply is read and logged.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string tCmd = textBox1.Text.Trim();
            if( tCmd == "" )
            {
                return;
            }

            textBox2.AppendText( "> " + tCmd + "\r\n" );

            // Any '?' anywhere in the line, as in "*IDN?", marks the command as a query, and the
            // same test decides what is logged below.
            string tReply = SCPI.StdSCPI( tCmd, _VIDeviceID, tCmd.IndexOf( '?' ) >= 0 );
            // A non-query's reply is logged only when it is the string ERROR, so a successful
            // write adds nothing after its echo.
            if( tCmd.IndexOf( '?' ) >= 0 || tReply == "ERROR" )
            {
                textBox2.AppendText( tReply + "\r\n" );
            }
            // Selecting the sent text lets the next typed command replace it, while Enter can
            // resend it unchanged.
            textBox1.SelectAll();
        }

        private void cFrmSCPIDebug_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in the command line sends it.
            if (e.KeyChar == '\r' && sender == textBox1)
            {
                // Handled stops the TextBox from acting on the Enter key itself.
                e.Handled = true;
                button1_Click(sender, EventArgs.Empty);
            }
            // Esc (27) closes the window.
            if (e.KeyChar == (char)27)
            {
                this.Close();
            }
        }

        private void cFrmSCPIDebug_FormClosed(object sender, FormClosedEventArgs e)
        {
            VI.CloseInstrument( _VIDeviceID );
            VI.CloseResMag( _VIResMag );
            cInstrument.RemoveIST( _VIDeviceAddress );
        }
	}
}
