using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Antenna factor editor (.ANT): rows of frequency (Hz) and factor (dB). The body is a UInt16
	/// row count at 0x100, then each row as two doubles; the common header and the checksum wrap
	/// it. cFrmSTDEdit edits its rows the same way, and cFrmMaskEdit reads and writes its own body.
	/// </summary>
	public class cFrmAntEdit : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		protected System.Windows.Forms.DataGridViewTextBoxColumn Column2;

		private string _FilePath;
		private string _Title;
		private string _Filter;
		private eFileType _FileType;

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
			this.Column1.HeaderText = "Frequency (Hz)";
			this.Column1.Name = "Column1";
			this.Column1.Width = 150;
			// 
			// Column2
			// 
			this.Column2.HeaderText = "Factor (dB)";
			this.Column2.Name = "Column2";
			this.Column2.Width = 150;
			// 
			// cFrmAntEdit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(360, 400);
			this.Controls.Add(this.dataGridView1);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "cFrmAntEdit";
			this.Text = "Antenna Edit - ";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmAntEdit_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// An empty path and time open a new, unsaved file.
		/// </summary>
		public cFrmAntEdit(Form tMDIForm, string tFilePath, string tSaveTime)
			: this(tMDIForm, tFilePath, tSaveTime, "Antenna Edit - ", "Frequency (Hz)", "Factor (dB)", "Antenna Files (*.ANT)|*.ANT", eFileType.ANT)
		{
		}

		protected cFrmAntEdit(Form tMDIForm, string tFilePath, string tSaveTime, string tTitle, string tColumn1, string tColumn2, string tFilter, eFileType tFileType)
		{
			InitializeComponent();

			_Title = tTitle;
			_Filter = tFilter;
			_FileType = tFileType;
			Column1.HeaderText = tColumn1;
			Column2.HeaderText = tColumn2;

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
			Text = _Title + ("" == _FilePath ? "Untitled" : Path.GetFileName(_FilePath)) + ("" == tSaveTime ? "" : "  " + tSaveTime);
		}

		private void ReadFile()
		{
			try
			{
				using (BinaryReader tBR = new BinaryReader(new FileStream(_FilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
				{
					ReadBody(tBR, dataGridView1.Rows);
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
			tSDlg.Filter = _Filter;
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
			// The value still being typed is committed first.
			dataGridView1.EndEdit();
			foreach (DataGridViewRow tRow in dataGridView1.Rows)
			{
				if (tRow.IsNewRow)
				{
					continue;
				}
				try
				{
					tRows.Add(new double[] { Convert.ToDouble(tRow.Cells[0].Value ?? ""), Convert.ToDouble(tRow.Cells[1].Value ?? "") });
				}
				catch
				{
					MessageBox.Show("Invalid value in row " + (tRow.Index + 1).ToString() + "!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return null;
				}
			}
			return tRows;
		}

		/// <summary>
		/// Reads what follows the common header into the grid; called from the constructor.
		/// </summary>
		protected virtual void ReadBody(BinaryReader tBR, DataGridViewRowCollection tGridRows)
		{
			tBR.BaseStream.Position = 0x100;
			int tCount = tBR.ReadUInt16();
			for (int i = 0; i < tCount; i++)
			{
				tGridRows.Add(tBR.ReadDouble(), tBR.ReadDouble());
			}
		}

		protected virtual void WriteBody(BinaryWriter tBW, List<double[]> tRows)
		{
			tBW.BaseStream.Position = 0x100;
			tBW.Write((UInt16)tRows.Count);
			foreach (double[] tRow in tRows)
			{
				tBW.Write(tRow[0]);
				tBW.Write(tRow[1]);
			}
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
					cFileHandle.WriteFileMark(tBW, _FileType);
					WriteBody(tBW, tRows);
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

		private void cFrmAntEdit_FormClosed(object sender, FormClosedEventArgs e)
		{
			cFileHandle.RemoveOpenFile(_FilePath);
		}
	}
}
