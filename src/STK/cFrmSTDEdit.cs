using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// STD file editor (.STD): rows of channel and frequency (Hz). The body is a UInt16
	/// row count at 0x100, then each row as two doubles; the common header and the checksum wrap
	/// it.
	/// </summary>
	public class cFrmSTDEdit : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;

		private string _FilePath;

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
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.Column2});
			this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridView1.Location = new System.Drawing.Point(0, 0);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.Size = new System.Drawing.Size(360, 400);
			this.dataGridView1.TabIndex = 0;
			// 
			// Column1
			// 
			this.Column1.HeaderText = "Channel";
			this.Column1.Name = "Column1";
			this.Column1.Width = 150;
			// 
			// Column2
			// 
			this.Column2.HeaderText = "Frequency (Hz)";
			this.Column2.Name = "Column2";
			this.Column2.Width = 150;
			// 
			// cFrmSTDEdit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(360, 400);
			this.Controls.Add(this.dataGridView1);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "cFrmSTDEdit";
			this.Text = "STD File Edit - ";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmSTDEdit_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// An empty path and time open a new, unsaved file.
		/// </summary>
		public cFrmSTDEdit(Form tMDIForm, string tFilePath, string tSaveTime)
		{
			InitializeComponent();

			if (tMDIForm != null)
			{
				MdiParent = tMDIForm;
			}
			_FilePath = tFilePath;
			SetTitle(tSaveTime);
			if ("" != _FilePath)
			{
				ReadFile();
			}
		}

		/// <summary>
		/// cFileHandle.SaveFile finds this window by the text before the first '-'.
		/// </summary>
		private void SetTitle(string tSaveTime)
		{
			Text = "STD File Edit - " + ("" == _FilePath ? "Untitled" : Path.GetFileName(_FilePath)) + ("" == tSaveTime ? "" : "  " + tSaveTime);
		}

		private void ReadFile()
		{
			try
			{
				using (BinaryReader tBR = new BinaryReader(new FileStream(_FilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
				{
					tBR.BaseStream.Position = 0x100;
					int tCount = tBR.ReadUInt16();
					for (int i = 0; i < tCount; i++)
					{
						dataGridView1.Rows.Add(tBR.ReadDouble(), tBR.ReadDouble());
					}
				}
			}
			catch
			{
				MessageBox.Show("Open file fault,check again please.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void Save()
		{
			if ("" == _FilePath)
			{
				SaveAs();
			}
			else if (WriteFile(_FilePath))
			{
				SetTitle("");
			}
		}

		public void SaveAs()
		{
			SaveFileDialog tSDlg = new SaveFileDialog();
			tSDlg.Filter = "STD Files (*.STD)|*.STD";
			tSDlg.RestoreDirectory = true;
			if (DialogResult.OK == tSDlg.ShowDialog())
			{
				string tPath = tSDlg.FileName;
				if ((tPath != _FilePath) && cFileHandle.SearchFile(tPath))
				{
					MessageBox.Show("file: " + tPath + " has been opened!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else if (WriteFile(tPath))
				{
					// The open-file list follows the window to its new file.
					cFileHandle.RemoveOpenFile(_FilePath);
					cFileHandle.AddOpenFile(tPath);
					_FilePath = tPath;
					SetTitle("");
				}
			}
			tSDlg.Dispose();
		}

		/// <summary>
		/// Returns null, after a message, when a cell holds no number.
		/// </summary>
		private List<double[]> GetRows()
		{
			List<double[]> tRows = new List<double[]>();
			foreach (DataGridViewRow tRow in dataGridView1.Rows)
			{
				if (tRow.IsNewRow)
				{
					continue;
				}
				try
				{
					tRows.Add(new double[] { Convert.ToDouble(tRow.Cells[0].Value), Convert.ToDouble(tRow.Cells[1].Value) });
				}
				catch
				{
					MessageBox.Show("Invalid value in row " + (tRow.Index + 1).ToString() + "!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return null;
				}
			}
			return tRows;
		}

		private bool WriteFile(string tPath)
		{
			List<double[]> tRows = GetRows();
			if (null == tRows)
			{
				return false;
			}
			try
			{
				using (BinaryWriter tBW = new BinaryWriter(new FileStream(tPath, FileMode.Create, FileAccess.Write, FileShare.None)))
				{
					cFileHandle.WriteSaveDate(tBW);
					cFileHandle.WriteSign(tBW);
					cFileHandle.WriteFileMark(tBW, eFileType.STD);
					tBW.BaseStream.Position = 0x100;
					tBW.Write((UInt16)tRows.Count);
					foreach (double[] tRow in tRows)
					{
						tBW.Write(tRow[0]);
						tBW.Write(tRow[1]);
					}
				}
			}
			catch
			{
				MessageBox.Show("Save file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			if (!cFileHandle.WriteCheckSum(tPath))
			{
				MessageBox.Show("Write CheckSum fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		private void cFrmSTDEdit_FormClosed(object sender, FormClosedEventArgs e)
		{
			cFileHandle.RemoveOpenFile(_FilePath);
		}
	}
}
