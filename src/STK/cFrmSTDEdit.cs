using System;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// STD file editor (.STD): rows of channel and frequency (Hz), in the antenna editor's layout.
	/// </summary>
	public class cFrmSTDEdit : cFrmAntEdit
	{
		/// <summary>
		/// An empty path and time open a new, unsaved file.
		/// </summary>
		public cFrmSTDEdit(Form tMDIForm, string tFilePath, string tSaveTime)
			: base(tMDIForm, tFilePath, tSaveTime, "STD File Edit - ", "Channel", "Frequency (Hz)", "STD Files (*.STD)|*.STD", eFileType.STD)
		{
		}
	}
}
