using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Picture viewer: shows an instrument screenshot (.JPG). The image is the file less its
	/// 28-byte trailer (date, sign, mark and checksum).
	/// </summary>
	public class cFrmPictureView : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.PictureBox pictureBox1;

		private string _FilePath;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if (pictureBox1.Image != null)
				{
					pictureBox1.Image.Dispose();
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
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// cFrmPictureView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(480, 320);
			this.Controls.Add(this.pictureBox1);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "cFrmPictureView";
			this.Text = "Picture View";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmPictureView_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public cFrmPictureView(Form tMDIForm, string tFilePath, string tSaveTime)
		{
			InitializeComponent();

			if (tMDIForm != null)
			{
				MdiParent = tMDIForm;
			}
			_FilePath = tFilePath;
			Text = Path.GetFileName(tFilePath) + "  " + tSaveTime;

			try
			{
				byte[] tBytes = File.ReadAllBytes(tFilePath);
				// The bitmap is copied, so the stream need not outlive the image.
				using (MemoryStream tMS = new MemoryStream(tBytes, 0, tBytes.Length - 28))
				using (Image tImage = Image.FromStream(tMS))
				{
					pictureBox1.Image = new Bitmap(tImage);
				}
				ClientSize = pictureBox1.Image.Size;
			}
			catch
			{
				MessageBox.Show("Open file fault,check again please.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The caller shows the window and then records the file as open; the window closes
				// after that, and its close removes the file again.
				Shown += delegate { BeginInvoke(new MethodInvoker(Close)); };
			}
		}

		private void cFrmPictureView_FormClosed(object sender, FormClosedEventArgs e)
		{
			cFileHandle.RemoveOpenFile(_FilePath);
		}
	}
}
