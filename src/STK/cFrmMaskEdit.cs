using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Limit line editor (.LIM/.MSK): edits the edit points of an instrument limit file. The
	/// amplitudes are stored in dBm and shown in the file's unit with its offset added.
	/// </summary>
	public class cFrmMaskEdit : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;

		private string _FilePath;
		private cN9340LimPara _LimPara = new cN9340LimPara();
		// The file stores the scale division as an index into these values.
		private static readonly int[] _ScaleDivs = { 1, 2, 5, 10 };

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
			this.Column1.HeaderText = "Frequency (MHz)";
			this.Column1.Name = "Column1";
			this.Column1.Width = 150;
			// 
			// Column2
			// 
			this.Column2.HeaderText = "Amplitude";
			this.Column2.Name = "Column2";
			this.Column2.Width = 150;
			// 
			// cFrmMaskEdit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(360, 400);
			this.Controls.Add(this.dataGridView1);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "cFrmMaskEdit";
			this.Text = "Limit Edit - ";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmMaskEdit_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// An empty path and time open a new, unsaved file.
		/// </summary>
		public cFrmMaskEdit(Form tMDIForm, string tFilePath, string tSaveTime)
		{
			InitializeComponent();

			if (tMDIForm != null)
			{
				MdiParent = tMDIForm;
			}
			_FilePath = tFilePath;
			SetTitle(tSaveTime);
			// A new file: log scale, 10 dB/div, dBm, frequency axis, fixed, no offset.
			_LimPara.ScaleDiv = 10;
			_LimPara.DataUnit = EDATAUNIT.dBm;
			_LimPara.DefDataUnit = EDATAUNIT.dBm;
			if ("" != _FilePath)
			{
				ReadFile();
			}
			Column2.HeaderText = "Amplitude (" + _LimPara.DataUnit.ToString() + ")";
		}

		/// <summary>
		/// cFileHandle.SaveFile finds this window by the text before the first '-'.
		/// </summary>
		private void SetTitle(string tSaveTime)
		{
			Text = "Limit Edit - " + ("" == _FilePath ? "Untitled" : Path.GetFileName(_FilePath)) + ("" == tSaveTime ? "" : "  " + tSaveTime);
		}

		/// <summary>
		/// Reads the layout cDATFile.writeN9340Lim writes. The other header fields and the display points are
		/// kept and written back as read.
		/// </summary>
		private void ReadFile()
		{
			try
			{
				using (BinaryReader tBR = new BinaryReader(new FileStream(_FilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
				{
					tBR.BaseStream.Position = 26;
					_LimPara.StartF = tBR.ReadDouble() * 1E-06;
					_LimPara.StopF = tBR.ReadDouble() * 1E-06;
					_LimPara.RefLev = tBR.ReadDouble();
					_LimPara.ScaleType = tBR.ReadByte();
					_LimPara.ScaleDiv = _ScaleDivs[tBR.ReadByte() & 3];
					_LimPara.DataUnit = (EDATAUNIT)tBR.ReadByte();
					if (0x1476 == tBR.ReadUInt16())
					{
						_LimPara.XType = tBR.ReadByte();
						_LimPara.XMode = tBR.ReadByte();
						_LimPara.Offset = tBR.ReadDouble();
					}
					tBR.BaseStream.Position = 0x100;
					for (int i = 0; i < cN9340LimPara._POINT_NUM; i++)
					{
						_LimPara.MSKPoints[i]._Amplitude = tBR.ReadDouble();
						_LimPara.MSKPoints[i]._Frequency = tBR.ReadDouble();
						_LimPara.MSKPoints[i]._Point.Y = tBR.ReadUInt16();
					}
					int tCount = tBR.ReadUInt16();
					for (int i = 0; i < tCount; i++)
					{
						double tAmplitude = tBR.ReadDouble();
						// Shown unrounded, so that a save writes back the value read.
						dataGridView1.Rows.Add(tBR.ReadDouble(), CDATACOVER.ConverUnitValue(tAmplitude + _LimPara.Offset, EDATAUNIT.dBm, _LimPara.DataUnit));
						tBR.ReadUInt16();
						tBR.ReadUInt16();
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
			tSDlg.Filter = "Limit Files (*.LIM)|*.LIM|Mask Files (*.MSK)|*.MSK";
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
		/// Writes the layout cDATFile.readN9340Lim reads; the first and last points give the start
		/// and stop frequencies.
		/// </summary>
		private bool WriteFile(string tPath)
		{
			List<double[]> tRows = GetRows();
			if (null == tRows)
			{
				return false;
			}
			if (tRows.Count > 0)
			{
				_LimPara.StartF = tRows[0][0];
				_LimPara.StopF = tRows[tRows.Count - 1][0];
			}
			try
			{
				using (BinaryWriter tBW = new BinaryWriter(new FileStream(tPath, FileMode.Create, FileAccess.Write, FileShare.None)))
				{
					cFileHandle.WriteSaveDate(tBW);
					cFileHandle.WriteSign(tBW);
					cFileHandle.WriteFileMark(tBW, eFileType.MSK);
					tBW.BaseStream.Position = 26;
					tBW.Write(_LimPara.StartF * 1E+06);
					tBW.Write(_LimPara.StopF * 1E+06);
					tBW.Write(_LimPara.RefLev);
					tBW.Write(_LimPara.ScaleType);
					tBW.Write((byte)Array.IndexOf(_ScaleDivs, _LimPara.ScaleDiv));
					tBW.Write((byte)_LimPara.DataUnit);
					tBW.Write((UInt16)0x1476);
					tBW.Write(_LimPara.XType);
					tBW.Write(_LimPara.XMode);
					tBW.Write(_LimPara.Offset);
					tBW.BaseStream.Position = 0x100;
					for (int i = 0; i < cN9340LimPara._POINT_NUM; i++)
					{
						tBW.Write(_LimPara.MSKPoints[i]._Amplitude);
						tBW.Write(_LimPara.MSKPoints[i]._Frequency);
						tBW.Write((UInt16)_LimPara.MSKPoints[i]._Point.Y);
					}
					tBW.Write((UInt16)tRows.Count);
					foreach (double[] tRow in tRows)
					{
						// Back from the shown unit and offset to the stored dBm.
						tBW.Write(CDATACOVER.ConverUnitValue(tRow[1], _LimPara.DataUnit, EDATAUNIT.dBm) - _LimPara.Offset);
						tBW.Write(tRow[0]);
						tBW.Write((UInt16)0);
						tBW.Write((UInt16)0);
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

		private void cFrmMaskEdit_FormClosed(object sender, FormClosedEventArgs e)
		{
			cFileHandle.RemoveOpenFile(_FilePath);
		}
	}
}
