using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Limit line editor (.LIM/.MSK): edits the edit points of an instrument limit file. The
	/// amplitudes are stored in dBm and shown in the file's unit with its offset added.
	/// </summary>
	public class cFrmMaskEdit : cFrmAntEdit
	{
		// A new file: log scale, 10 dB/div, dBm, frequency axis, fixed, no offset. Set before the
		// base constructor reads a file into it.
		private cN9340LimPara _LimPara = new cN9340LimPara { ScaleDiv = 10, DataUnit = EDATAUNIT.dBm, DefDataUnit = EDATAUNIT.dBm };
		// The file stores the scale division as an index into these values.
		private static readonly int[] _ScaleDivs = { 1, 2, 5, 10 };

		/// <summary>
		/// An empty path and time open a new, unsaved file.
		/// </summary>
		public cFrmMaskEdit(Form tMDIForm, string tFilePath, string tSaveTime)
			: base(tMDIForm, tFilePath, tSaveTime, "Limit Edit - ", "Frequency (MHz)", "Amplitude", "Limit Files (*.LIM)|*.LIM|Mask Files (*.MSK)|*.MSK", eFileType.MSK)
		{
			Column2.HeaderText = "Amplitude (" + _LimPara.DataUnit.ToString() + ")";
		}

		/// <summary>
		/// Reads the layout cDATFile.writeN9340Lim writes. The other header fields and the display points are
		/// kept and written back as read.
		/// </summary>
		protected override void ReadBody(BinaryReader tBR, DataGridViewRowCollection tGridRows)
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
				tGridRows.Add(tBR.ReadDouble(), CDATACOVER.ConverUnitValue(tAmplitude + _LimPara.Offset, EDATAUNIT.dBm, _LimPara.DataUnit));
				tBR.ReadUInt16();
				tBR.ReadUInt16();
			}
		}

		/// <summary>
		/// Writes the layout cDATFile.readN9340Lim reads; the first and last points give the start
		/// and stop frequencies.
		/// </summary>
		protected override void WriteBody(BinaryWriter tBW, List<double[]> tRows)
		{
			if (tRows.Count > 0)
			{
				_LimPara.StartF = tRows[0][0];
				_LimPara.StopF = tRows[tRows.Count - 1][0];
			}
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
}
