/*
 * Reads, checks, writes and converts the instrument's binary files, and opens them in their edit
 * and view forms. Data files carry a seven-byte BCD save date, a nine-byte signature, a ten-byte
 * type mark and a two-byte checksum: in a header for most types, and in a trailer for JPG.
 * CheckFile verifies that layout and returns the decoded date, and OpenFile and the converters
 * treat an empty result as failure. A static list of open paths stops a file being opened twice,
 * and a static parent form set by the constructor is handed to every form that OpenFile and
 * NewFile create. Page-layout files are written and read back field by field in one fixed order,
 * and spectrogram files are written and merged with a fixed offset map.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using Agilent.N9340B.STK;
using Agilent.N9340B.UserLib;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Every public method is static. An instance exists only so that its constructor can set the
	/// shared parent form.
	/// </summary>
	public class cFileHandle
	{
		#region classMember

		/// <summary>
		/// Parent passed to every form that OpenFile and NewFile create. It is static, so each new
		/// instance overwrites it, and it stays null until one is constructed.
		/// </summary>
		static Form _MDIForm = null;
		/// <summary>
		/// Paths opened through OpenFile. IndexOf and Remove use object equality, so for strings
		/// the same path spelled in a different letter case counts as a different entry.
		/// </summary>
		static System.Collections.ArrayList _FileList = new System.Collections.ArrayList();
		/// <summary>
		/// At offset 0x25E of a spectrogram this value announces that a 32-bit frame count follows.
		/// WriteCheckSum also stores it in place of a computed sum for files over 1 MiB.
		/// </summary>
		const short PATCHCODE = 0x1476;
		/// <summary>
		/// Written at 0x400 ahead of the spectrogram frames. CombineSPEFile takes its presence to
		/// mean that each frame carries one extra padding byte after its time fields.
		/// </summary>
		const short PATCH_FAILEDFLAG=0X04D2;

		#endregion
		#region method
		public cFileHandle(Form tForm)
		{
			_MDIForm=tForm;
		}
		/// <summary>
		/// Recomputes the sum over every byte except the last two, then compares it with the
		/// little-endian UInt16 stored in those two bytes. For each bit, most significant first, it
		/// shifts the register left, XORs 0x1021 if the bit shifted out was set, and XORs 0x1021
		/// again if the data bit is set. This must stay identical to the loop in WriteCheckSum. The
		/// method rewinds the stream itself and leaves it at the end.
		/// </summary>
		private static bool ChechSum(BinaryReader tBR)
		{
			byte data;
			byte mask;
			ushort checksum=0;
			tBR.BaseStream.Position=0;
			// For a file shorter than two bytes the loop does not run and ReadUInt16 throws, which
			// CheckFile's catch reports as an open fault.
			for(int i=0;i<tBR.BaseStream.Length-2;i++)
			{
				data=tBR.ReadByte();
				for (mask=0x80;mask!=0;mask>>=1)
				{
					if((checksum&0x8000)!=0)
					{
						checksum<<=1;
						checksum^=0x1021;
					}
					else
					{
						checksum<<=1;
					}
					if((data&mask)!=0)
					{
						checksum^=0x1021;
					}
				}
			}
			ushort tTemp=tBR.ReadUInt16();
			if(checksum ==tTemp)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the save date as text when every check passes. Otherwise it shows an error box
		/// and returns an empty string, and callers test only for that empty string. Checks run in
		/// order: signature, then checksum (skipped for SPE), then the three-letter type mark, then
		/// the date is read. Types with no case in the switch, such as STD or ALL, pass on
		/// signature and checksum alone.
		/// </summary>
		private static string CheckFile(string tPath,eFileType tFILType)
		{
			BinaryReader tBR;
			byte[] tTemp;
			// Maps a nibble from 0 to 9 to its digit. A nibble from 10 to 15 indexes past the
			// array and throws, and the catch reports that as an open fault.
			string[] tBCDString={"0","1","2","3","4","5","6","7","8","9"};
			string tBack;

			try
			{
				// FileShare.None makes the open fail while any other handle holds the file, which
				// shows the same message as a missing file.
				tBR=new BinaryReader(new FileStream(tPath,FileMode.Open,FileAccess.Read,FileShare.None));
			}
			catch
			{
				MessageBox.Show("Open file fault,check again please!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return "";
			}

			try
			{
				if(eFileType.JPG==tFILType)
				{
					// The trailer, counted back from the end, is checksum 2 bytes, type mark 10,
					// signature 9 (eight letters and a zero byte), and date 7. The signature
					// therefore starts at Length-2-10-9 = Length-21.
					tBR.BaseStream.Position=tBR.BaseStream.Length-21;
				}
				else
				{
					// Header order follows WriteSaveDate, WriteSign and WriteFileMark: date at
					// bytes 0 to 6, signature at 7 to 15, type mark from 16.
					tBR.BaseStream.Position=7;
				}
				if("CIDN9340"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(8)))
				{
					tBR.Close();
					MessageBox.Show("Invalid file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return "";
				}

				if((eFileType.SPE!=tFILType))
				{
					// ChechSum moves the stream to 0 and then to its end, so every case below sets
					// its own Position before reading the mark.
					if(false==ChechSum(tBR))
					{
						tBR.Close();
						MessageBox.Show("Check file fault,maybe it is destroyed!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return "";
					}
				}

				switch (tFILType)
				{
					case eFileType.DAT:
						tBR.BaseStream.Position=16;
						if("DAT"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3)))
						{
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.JPG:
						// The JPG mark sits just before the two checksum bytes and its ten-byte
						// field: Length-2-10 = Length-12.
						tBR.BaseStream.Position=tBR.BaseStream.Length-12;
						if("JPG"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3)))
						{
							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					// A limit file may carry either of two marks.
					case eFileType.MSK:
						tBR.BaseStream.Position=16;
						string str=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3));
						if(("MSK"!=str)&&("LIM"!=str))
						{
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.ANT:
						tBR.BaseStream.Position=16;
						if("ANT"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3)))
						{
							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.CHP:
						tBR.BaseStream.Position=16;
						if("CHP"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3)))
						{
							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.ACP:
						tBR.BaseStream.Position=16;
						if("ACP"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3)))
						{
							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.OBW:
						tBR.BaseStream.Position=16;
						if("OBW"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3)))
						{
							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.FSM:
						tBR.BaseStream.Position=16;
						if("FSM"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3)))
						{
							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.SEM:
						tBR.BaseStream.Position=16;
						if("SEM"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3)))
						{
							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					// A spectrogram file may carry either of two marks.
					case eFileType.SPE:
						tBR.BaseStream.Position=16;
						string strOfSPE=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3));
						if((strOfSPE!="SPE")&&(strOfSPE!="CIR"))
						{
							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.TGN:
						tBR.BaseStream.Position=16;
						if("TGN"!=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3)))
						{
							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.DEM:
						// Accepts any of the ten codes that getFileType maps to DEM from the file
						// extension.
						tBR.BaseStream.Position=16;
						string tfileType=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3));
						if((
																							
							(tfileType!="AMD")&&
							(tfileType!="FMD")&&
							(tfileType!="AKD")&&
							(tfileType!="FKD")&&
							(tfileType!="AKR")&&
							(tfileType!="AKY")&&
							(tfileType!="AKE")&&
							(tfileType!="FKR")&&
							(tfileType!="FKY")&&
							(tfileType!="FKE")
							)
							)
						{
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
					case eFileType.CRT:						
						tBR.BaseStream.Position=16;
						string strOfCRT=System.Text.Encoding.ASCII.GetString(tBR.ReadBytes(3));
						if(strOfCRT!="CRT")
						{							
							tBR.Close();
							MessageBox.Show("Wrong file of 9340 series!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
							return "";
						}
						break;
				}
				
				// In a JPG the 7 date bytes sit 28 bytes before the end of the file.
				if(eFileType.JPG==tFILType)
				{
					tBR.BaseStream.Position=tBR.BaseStream.Length-2-10-9-7;
				}
				else
				{
					tBR.BaseStream.Position=0;
				}
				tTemp=tBR.ReadBytes(7);
				tBR.Close();
				// Rebuilds the text written by WriteSaveDate. Byte 1 then byte 0 give four digits,
				// bytes 2 and 3 follow after dashes, then a space, then bytes 4 to 6 joined by
				// colons. Each byte gives two characters, high nibble first, so 0x12 becomes "12".
				tBack=tBCDString[(tTemp[1]>>4)] +tBCDString[(tTemp[1]&0x0f)]+
					  tBCDString[(tTemp[0]>>4)] +tBCDString[(tTemp[0]&0x0f)]+ "-"+
					  tBCDString[(tTemp[2]>>4)] +tBCDString[(tTemp[2]&0x0f)]+ "-"+
					  tBCDString[(tTemp[3]>>4)] +tBCDString[(tTemp[3]&0x0f)]+ " "+
					  tBCDString[(tTemp[4]>>4)] +tBCDString[(tTemp[4]&0x0f)]+ ":"+
					  tBCDString[(tTemp[5]>>4)] +tBCDString[(tTemp[5]&0x0f)]+ ":"+
					  tBCDString[(tTemp[6]>>4)] +tBCDString[(tTemp[6]&0x0f)];
			}
			catch
			{
				// Any read past the end of the stream or any bad nibble lands here. The stream is
				// closed and the empty result signals failure.
				tBR.Close();
				MessageBox.Show("Open file fault,check again please!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                tBack=""; 
			}
			return tBack;
		}
	
		/// <summary>
		/// Packs the time text from WIN32API.SystemNow into seven BCD bytes, two digits per byte.
		/// It reads digits at positions 0–3, 5–6, 8–9, 11–12, 14–15 and 17–18 and skips the single
		/// characters between them, so the text needs at least 19 characters or the indexing
		/// throws. The first four digits are stored as 2–3 then 0–1, and CheckFile undoes this by
		/// printing byte 1 before byte 0.
		/// </summary>
		public static void WriteSaveDate(BinaryWriter tBW)
		{
			string tNow=WIN32API.SystemNow();
			byte[] tChars;
			byte[] tBCD;
			
			tChars = System.Text.Encoding.ASCII.GetBytes(tNow);
			
			tBCD=new byte[7];

			// The cast to byte drops the upper nibble of the shifted first character. For example,
			// '3' (0x33) shifted gives 0x330, the cast keeps 0x30, and ORing '4' & 0x0f = 0x04
			// gives 0x34.
			tBCD[0]=(byte)((tChars[2]<<4)|(tChars[3]&0x0f));
			tBCD[1]=(byte)((tChars[0]<<4)|(tChars[1]&0x0f));

			tBCD[2]=(byte)((tChars[5]<<4)|(tChars[6]&0x0f));
			
			tBCD[3]=(byte)((tChars[8]<<4)|(tChars[9]&0x0f));

			tBCD[4]=(byte)((tChars[11]<<4)|(tChars[12]&0x0f));
			tBCD[5]=(byte)((tChars[14]<<4)|(tChars[15]&0x0f));
			tBCD[6]=(byte)((tChars[17]<<4)|(tChars[18]&0x0f));
			
			tBW.Write(tBCD);
		}
	    /// <summary>
	    /// Always writes exactly ten bytes: a three-letter mark padded with zero characters,
	    /// matching CheckFile's three-byte compare at the start of the field. A type with no case
	    /// here writes the newly allocated array unchanged.
	    /// </summary>
	    public static void WriteFileMark(BinaryWriter tBW, eFileType tFileType)
		{
			byte[] tBytes = new byte[10];
			switch (tFileType)
			{
			case	eFileType.DAT :
				tBytes = System.Text.Encoding.ASCII.GetBytes("DAT\0\0\0\0\0\0\0");
				break;
			case	eFileType.JPG:
				tBytes = System.Text.Encoding.ASCII.GetBytes("JPG\0\0\0\0\0\0\0");
				break;
			case	eFileType.MSK:
				tBytes = System.Text.Encoding.ASCII.GetBytes("MSK\0\0\0\0\0\0\0");
				break;
			case	eFileType.ANT:
				tBytes = System.Text.Encoding.ASCII.GetBytes("ANT\0\0\0\0\0\0\0");
				break;
			case	eFileType.STD:
				tBytes = System.Text.Encoding.ASCII.GetBytes("STD\0\0\0\0\0\0\0");
				break;
			case    eFileType.SPE:
				tBytes = System.Text.Encoding.ASCII.GetBytes("SPE\0\0\0\0\0\0\0");
				break;
			case eFileType.TGN:
				break;
			case eFileType.DEM:
				break;
			case eFileType.CRT:
				break;
			case eFileType.ALL:
				break;
			}
			tBW.Write(tBytes,0,10);
		}
		/// <summary>
		/// Computes the same sum that ChechSum checks, over the whole file, then reopens the file
		/// in append mode and adds the sum as two little-endian bytes at the end. Because of this
		/// the file's writer must be closed first. Files over 1048576 bytes get PATCHCODE instead
		/// of a computed sum. The method returns false, with no message, when opening, reading or
		/// appending fails.
		/// </summary>
		public static bool WriteCheckSum(string tPath)
		{
			BinaryWriter tBW;
			BinaryReader tBR;
			byte data;
			byte mask;
			ushort tCHKSum=0;

			try
			{
				tBR=new BinaryReader(new FileStream(tPath,FileMode.Open,FileAccess.Read,FileShare.None));
			}
			catch
			{
				return false;
			}
			try
			{
				if (tBR.BaseStream.Length > 1048576)			
					tCHKSum = (ushort)PATCHCODE;				
				else
				{
					// Covers every byte, because no sum has been appended yet; ChechSum later
					// skips exactly the two bytes added below.
					for(int i=0;i<tBR.BaseStream.Length;i++)
					{
						data=tBR.ReadByte();
						for (mask=0x80;mask!=0;mask>>=1)
						{
							if((tCHKSum&0x8000)!=0)
							{
								tCHKSum<<=1;
								tCHKSum^=0x1021;
							}
							else
							{
								tCHKSum<<=1;
							}
							if((data&mask)!=0)
							{
								tCHKSum^=0x1021;
							}
						}
					}
				}
				tBR.Close();
			}
			catch
			{
				tBR.Close();
				return false;
			}

			try
			{
				tBW=new BinaryWriter(new FileStream(tPath,FileMode.Append,FileAccess.Write,FileShare.None));
			}
			catch 
			{
				return false;
			}
			try
			{
				tBW.Write(tCHKSum);
				tBW.Close();
				return true;
			}
			catch
			{
				tBW.Close();
				return false;
			}

		} 
		/// <summary>
		/// Writes nine bytes, eight letters and a zero, so after the seven date bytes the type mark
		/// starts at offset 16.
		/// </summary>
		public static void WriteSign(BinaryWriter tBW)
		{
			tBW.Write(System.Text.Encoding.ASCII.GetBytes("CIDN9340"+"\0"));
		}
	    /// <summary>
	    /// Returns true when an equal object is already in the open list.
	    /// </summary>
	    public	static bool SearchFile(object tObj)
		{
			if(-1==cFileHandle._FileList.IndexOf(tObj))
				return false;
			else
				return true;

		}
		/// <summary>
		/// Ignores duplicates, so a single RemoveOpenFile call clears an entry.
		/// </summary>
		public static void AddOpenFile(object tObj)
		{
			if(-1==_FileList.IndexOf(tObj))
				_FileList.Add(tObj);
		}
		/// <summary>
		/// ArrayList.Remove removes the first equal entry and does nothing when there is none.
		/// </summary>
		public  static void RemoveOpenFile(object tObj)
		{
			_FileList.Remove(tObj);
		}




		/// <summary>
		/// Lets the user pick one or more files of the given type. Each path that is already open
		/// is skipped with a warning. The rest are checked with CheckFile, opened in the matching
		/// form with the shared parent, the path and the save date, and recorded as open. A path
		/// that fails CheckFile is not recorded, so it can be picked again.
		/// </summary>
		public static void OpenFile(eFileType tFILType)
		{
			string tBack;
			OpenFileDialog tOFileDlg=new OpenFileDialog();

			switch (tFILType)
			{
				case	eFileType.DAT:
					tOFileDlg.Filter = "Trace Files (*.DAT)|*.DAT";
					break;
				case	eFileType.JPG:
					tOFileDlg.Filter = "Picture Files (*.JPG)|*.JPG";
					break;
				case	eFileType.MSK:
					tOFileDlg.Filter = "Limit Files (*.LIM,*.MSK)|*.MSK;*LIM";
					break;
				case	eFileType.ANT:
					tOFileDlg.Filter = "Antenna Files (*.ANT)|*.ANT";
					break;
				case	eFileType.STD:
					tOFileDlg.Filter = "STD Files (*.STD)|*.STD";
					break;
				case	eFileType.SPE:
					tOFileDlg.Filter = "Spectrogram Files (*.SPE)|*.SPE";
					break;
					
				case eFileType.TGN:
					break;
				case eFileType.DEM:
					break;
				case eFileType.CRT:
					break;
				case eFileType.ALL:
					break;

			}
			tOFileDlg.FilterIndex = 0 ;
			tOFileDlg.RestoreDirectory = true ;
			tOFileDlg.Multiselect=true;

			if(DialogResult.OK==tOFileDlg.ShowDialog())
			{
				foreach(string name in tOFileDlg.FileNames)
				{
					if(true==SearchFile(name))
					{
						MessageBox.Show("file: " + name + " has been opened!","Warning",MessageBoxButtons.OK,MessageBoxIcon.Warning);
						
						continue;
					}
					// The date string doubles as the pass flag; an empty string means CheckFile
					// has already shown why the file was rejected.
					tBack=cFileHandle.CheckFile(name,tFILType);
					if(""!=tBack)
					{
						switch (tFILType)
						{
							case	eFileType.DAT:
								cFrmTraceView tTraceView=new cFrmTraceView(cFileHandle._MDIForm,name,tBack);
								tTraceView.Show();
								break;
							case	eFileType.JPG:
								cFrmPictureView tPicView=new cFrmPictureView(cFileHandle._MDIForm,name,tBack);
								tPicView.Show();
								break;
							case	eFileType.MSK:
								cFrmMaskEdit tMSKView=new cFrmMaskEdit(cFileHandle._MDIForm,name,tBack);
								tMSKView.Show();
								break;
							case	eFileType.ANT:
								cFrmAntEdit tANTView=new cFrmAntEdit(cFileHandle._MDIForm,name,tBack);
								tANTView.Show();
								break;						
							case	eFileType.STD:
								cFrmSTDEdit tSTDView=new cFrmSTDEdit(cFileHandle._MDIForm,name,tBack);
								tSTDView.Show();
								break;
							case eFileType.SPE:
								cFrmSpecView tSPEView=new cFrmSpecView(cFileHandle._MDIForm,name,tBack);
								tSPEView.Show();
								break;
							// For these types no form is created, yet the path is still recorded
							// by AddOpenFile below.
							case eFileType.TGN:
								break;
							case eFileType.DEM:
								break;
							case eFileType.CRT:
								break;
							case eFileType.ALL:
								break;
						}
						cFileHandle.AddOpenFile(name);
					}
				}
			}
			tOFileDlg.Dispose();
		}
		/// <summary>
		/// Opens an empty editor, with no path and no date, for the three editable types; any other
		/// type does nothing. New editors are not added to the open list.
		/// </summary>
		public static void NewFile(eFileType tFILType)
		{
			switch (tFILType)
			{
				case eFileType.MSK:
					cFrmMaskEdit tMSKView=new cFrmMaskEdit(cFileHandle._MDIForm,"","");
					tMSKView.Show();
					break;
				case eFileType.ANT:
					cFrmAntEdit tANTView=new cFrmAntEdit(cFileHandle._MDIForm,"","");
					tANTView.Show();
					break;
				case eFileType.STD:
					cFrmSTDEdit tSTDView=new cFrmSTDEdit(cFileHandle._MDIForm,"","");
					tSTDView.Show();
					break;
				case eFileType.DAT:
				case eFileType.JPG:
				default:
					break;
			}
		}
		/// <summary>
		/// Picks the editor from the text before the first '-' in the window title, trailing space
		/// included. For example, "Limit Edit - T1.LIM" splits to "Limit Edit " and calls
		/// cFrmMaskEdit.Save. A matching title on a form of another type throws
		/// InvalidCastException, and a title with no match does nothing.
		/// </summary>
		public static void SaveFile(Form tForm)
		{
			string [] tTitle =tForm.Text.Split('-');
			if(tTitle[0]=="Limit Edit ")
				((cFrmMaskEdit)tForm).Save();
			if(tTitle[0]=="Antenna Edit ")
				((cFrmAntEdit)tForm).Save();
			if(tTitle[0]=="STD File Edit ")
				((cFrmSTDEdit)tForm).Save();

		}
		/// <summary>
		/// Uses the same title rule as SaveFile, calling SaveAs instead.
		/// </summary>
		public static void SaveAsFile(Form tForm)
		{
			string [] tTitle=tForm.Text.Split('-');
			if(tTitle[0]=="Limit Edit ")
				((cFrmMaskEdit)tForm).SaveAs();
			if(tTitle[0]=="Antenna Edit ")
				((cFrmAntEdit)tForm).SaveAs();
			if(tTitle[0]=="STD File Edit ")
				((cFrmSTDEdit)tForm).SaveAs();
		}
		
		/// <summary>
		/// Fills in defaults first, so every failure path still returns a usable layout, then
		/// overwrites fields in exactly the order SaveLayoutFile writes them. After a read failure,
		/// fields read before it keep the file's values and later ones keep their defaults. The
		/// page settings on tSysPrint are changed only by the final reads.
		/// </summary>
		public static sPrintPageLayout LoadLayoutFile(string tPath,ref cPrint tSysPrint)
		{
			sPrintPageLayout tPageLayout=new sPrintPageLayout();
			BinaryReader tBR;

			#region defaultlayout
			tPageLayout._PageHeader._flag_Visible=true;
			tPageLayout._PageHeader._flag_Logo=true;
			tPageLayout._PageHeader._flag_Text=true;
			tPageLayout._PageHeader._LogoPath=Path.Combine(cSystem._ApplicatinPath,"LOGO","Keysight.jpg");
			tPageLayout._PageHeader._Text="N9340 PC Software";

			tPageLayout._PageHeader._Rect=new Rectangle();
			tPageLayout._PageHeader._LogoRect=new Rectangle();
			tPageLayout._PageHeader._TextRect=new Rectangle();

			tPageLayout._PageBody._flag_Theme=true;
			tPageLayout._PageBody._flag_PrintGrid=true;
			tPageLayout._PageBody._flag_PirntRelatedInfo=true;
			tPageLayout._PageBody._Theme="Layout Preview Paper";
			tPageLayout._PageBody._PageGrid=ePrintGrid.Fixed1C4R;
			
			tPageLayout._PageBody._Rect=new Rectangle();
			tPageLayout._PageBody._ThemeRect=new Rectangle();
			tPageLayout._PageBody._ContentRect=new Rectangle();
			tPageLayout._PageBody._ContentRect0=new Rectangle();
			tPageLayout._PageBody._ContentRect1=new Rectangle();
			tPageLayout._PageBody._ContentRect2=new Rectangle();
			tPageLayout._PageBody._ContentRect3=new Rectangle();

			tPageLayout._PageFooter._flag_Visible=true;
			tPageLayout._PageFooter._flag_OperatorName=true;
			tPageLayout._PageFooter._flag_PrintDateTime=true;
			tPageLayout._PageFooter._flag_ConfirmSign=true;
			tPageLayout._PageFooter._flag_PageNumber=true;
			tPageLayout._PageFooter._OperatorName0="Operator:     ";
			tPageLayout._PageFooter._OperatorName1="Operator 01";
			tPageLayout._PageFooter._OperatorName=tPageLayout._PageFooter._OperatorName0 + tPageLayout._PageFooter._OperatorName1;
			// The print date and page number are built at load time and are not stored in the
			// file.
			tPageLayout._PageFooter._PrintDateTime="Print Date: " + WIN32API.SystemNow();
			tPageLayout._PageFooter._ConfirmSign="Confirm Sign: ";
			tPageLayout._PageFooter._PageNumber="- 1 -";
			
			tPageLayout._PageFooter._Rect=new Rectangle();
			tPageLayout._PageFooter._OperatorNameRect=new Rectangle();
			tPageLayout._PageFooter._PrintDataTimeRect=new Rectangle();
			tPageLayout._PageFooter._ConfirmSignRect=new Rectangle();
			tPageLayout._PageFooter._PageNumberRect=new Rectangle();
			#endregion

			try
			{
			tBR=new BinaryReader(new FileStream(tPath,FileMode.Open,FileAccess.Read,FileShare.None));
			}
			catch
			{
				MessageBox.Show("Load page-layout fault,use default setting!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return tPageLayout;
			}
			try
			{
				tPageLayout._PageHeader._flag_Logo=tBR.ReadBoolean();
				tPageLayout._PageHeader._flag_Text=tBR.ReadBoolean();
				tPageLayout._PageHeader._flag_Visible=tBR.ReadBoolean();
				tPageLayout._PageHeader._LogoPath=tBR.ReadString();			
				// The stored header text must still be read to keep the stream aligned with the
				// fields after it, even though the next line replaces it.
				tPageLayout._PageHeader._Text=tBR.ReadString();
								
				tPageLayout._PageHeader._Text="Keysight-N9340 Software Kit";

				// Rectangles are not stored, so every load resets them to empty.
				tPageLayout._PageHeader._Rect=new Rectangle();
				tPageLayout._PageHeader._LogoRect=new Rectangle();
				tPageLayout._PageHeader._TextRect=new Rectangle();




				tPageLayout._PageBody._flag_PirntRelatedInfo=tBR.ReadBoolean();
				tPageLayout._PageBody._flag_PrintGrid=tBR.ReadBoolean();
				tPageLayout._PageBody._flag_Theme=tBR.ReadBoolean();
				// Any Int32 is accepted and cast without checking it against the enum's values.
				tPageLayout._PageBody._PageGrid=(ePrintGrid)tBR.ReadInt32();
				
				tPageLayout._PageBody._Theme=tBR.ReadString();

				tPageLayout._PageBody._Rect=new Rectangle();
				tPageLayout._PageBody._ThemeRect=new Rectangle();
				tPageLayout._PageBody._ContentRect=new Rectangle();
				tPageLayout._PageBody._ContentRect0=new Rectangle();
				tPageLayout._PageBody._ContentRect1=new Rectangle();
				tPageLayout._PageBody._ContentRect2=new Rectangle();
				tPageLayout._PageBody._ContentRect3=new Rectangle();

				tPageLayout._PageFooter._ConfirmSign=tBR.ReadString();
				tPageLayout._PageFooter._flag_ConfirmSign=tBR.ReadBoolean();
				tPageLayout._PageFooter._flag_OperatorName=tBR.ReadBoolean();
				tPageLayout._PageFooter._flag_PageNumber=tBR.ReadBoolean();
				tPageLayout._PageFooter._flag_PrintDateTime=tBR.ReadBoolean();
				tPageLayout._PageFooter._flag_Visible=tBR.ReadBoolean();
				tPageLayout._PageFooter._OperatorName0=tBR.ReadString();
				tPageLayout._PageFooter._OperatorName1=tBR.ReadString();
				tPageLayout._PageFooter._OperatorName=tPageLayout._PageFooter._OperatorName0 + tPageLayout._PageFooter._OperatorName1;
				tPageLayout._PageFooter._PrintDateTime="Print Date: " + WIN32API.SystemNow();
				tPageLayout._PageFooter._PageNumber="- 1 -";
			    
				tPageLayout._PageFooter._Rect=new Rectangle();
				tPageLayout._PageFooter._OperatorNameRect=new Rectangle();
				tPageLayout._PageFooter._PrintDataTimeRect=new Rectangle();
				tPageLayout._PageFooter._ConfirmSignRect=new Rectangle();
				tPageLayout._PageFooter._PageNumberRect=new Rectangle();
				
				#region page-paper setting
				// The page-paper fields are the last 17 bytes of the file: one Boolean and four
				// Int32 margins.
				tSysPrint.PageSetting.Landscape=tBR.ReadBoolean();
				tSysPrint.PageSetting.Margins.Left=tBR.ReadInt32();
				tSysPrint.PageSetting.Margins.Right=tBR.ReadInt32();
				tSysPrint.PageSetting.Margins.Top=tBR.ReadInt32();
				tSysPrint.PageSetting.Margins.Bottom=tBR.ReadInt32();
				#endregion
				tBR.Close();
				return tPageLayout;
			}
			catch
			{
				tBR.Close();
				MessageBox.Show("Load page-layout fault,use default setting!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return tPageLayout;
			}


		}

		/// <summary>
		/// Writes the layout in the order LoadLayoutFile reads it, so any change here must be made
		/// there too. Strings use BinaryWriter's length-prefixed form, which ReadString expects.
		/// FileMode.Create truncates the old file, so after a failure part way only the bytes
		/// written so far remain.
		/// </summary>
		public static void SaveLayoutFile(string tPath, cPrint tSysPrint)
		{
			BinaryWriter tBW;
			try
			{
				tBW=new BinaryWriter(new FileStream(tPath,FileMode.Create,FileAccess.Write,FileShare.None));
			}
			catch
			{
				MessageBox.Show("Save page-layout fault,all changed would be discarded!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			try
			{
				tBW.Write(tSysPrint.PageLayout._PageHeader._flag_Logo);
				tBW.Write(tSysPrint.PageLayout._PageHeader._flag_Text);
				tBW.Write(tSysPrint.PageLayout._PageHeader._flag_Visible);
				tBW.Write(tSysPrint.PageLayout._PageHeader._LogoPath);
				tBW.Write(tSysPrint.PageLayout._PageHeader._Text);
				

				tBW.Write(tSysPrint.PageLayout._PageBody._flag_PirntRelatedInfo);
				tBW.Write(tSysPrint.PageLayout._PageBody._flag_PrintGrid);
				tBW.Write(tSysPrint.PageLayout._PageBody._flag_Theme);
				tBW.Write((int)tSysPrint.PageLayout._PageBody._PageGrid);
				tBW.Write(tSysPrint.PageLayout._PageBody._Theme);

				tBW.Write(tSysPrint.PageLayout._PageFooter._ConfirmSign);
				tBW.Write(tSysPrint.PageLayout._PageFooter._flag_ConfirmSign);
				tBW.Write(tSysPrint.PageLayout._PageFooter._flag_OperatorName);
				tBW.Write(tSysPrint.PageLayout._PageFooter._flag_PageNumber);
				tBW.Write(tSysPrint.PageLayout._PageFooter._flag_PrintDateTime);
				tBW.Write(tSysPrint.PageLayout._PageFooter._flag_Visible);
				tBW.Write(tSysPrint.PageLayout._PageFooter._OperatorName0);
				tBW.Write(tSysPrint.PageLayout._PageFooter._OperatorName1);
				
				#region page-paper setting
				tBW.Write(tSysPrint.PageSetting.Landscape);
				tBW.Write(tSysPrint.PageSetting.Margins.Left);
				tBW.Write(tSysPrint.PageSetting.Margins.Right);
				tBW.Write(tSysPrint.PageSetting.Margins.Top);
				tBW.Write(tSysPrint.PageSetting.Margins.Bottom);
				#endregion
								
				tBW.Close();
			}
			catch
			{
				tBW.Close();
				MessageBox.Show("Save page-layout fault,all changed would be discarded!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}
		
		
		/// <summary>
		/// Asks for source files, an output folder and whether to include header information, then
		/// converts each file to a CSV with the same base name and reports how many succeeded. Any
		/// exception ends the run with its message.
		/// </summary>
		public static void ConvertDATs2CSVs()
		{

			bool tAddHeadFlag=true;
			try
			{
				OpenFileDialog tODlg=new OpenFileDialog();
				FolderBrowserDialog tFDlg=new FolderBrowserDialog();

				tODlg.Filter="SA Trace Files (*.DAT)|*.DAT";
				tODlg.Filter+="|Channel Power Files (*.CHP)|*.CHP";
				tODlg.Filter+="|ACPR Files (*.ACP)|*.ACP";
				tODlg.Filter+="|OBW Files (*.OBW)|*.OBW";
				tODlg.Filter+="|Field Strength Files (*.FSM)|*.FSM";
				tODlg.Filter+="|SEM Files (*.SEM)|*.SEM";
				tODlg.Filter+="|Spectrogram Files (*.SPE)|*.SPE";
				tODlg.Filter+="|Tracking Generator Files (*.TGN)|*.TGN";
				tODlg.Filter+="|Demod Files(*.AMD;*.FMD;*.AKD;*.FKD;*.AKY;*.FKY;*.AKE;*.FKE;*.AKR;*.FKR)|*.AMD;*.FMD;*.AKD;*.FKD;*.AKY;*.FKY;*.AKE;*.FKE;*.AKR;*.FKR";
				tODlg.Filter+="|PowerMeter Chart Files (*.CRT)|*.CRT"; 
				tODlg.Filter+="|All N9340 Data Files (*.*)|*.DAT;*.CHP;*.ACP;*.OBW;*.FSM;*.SEM;*.SPE;*.TGN;*.AMD;*.FMD;*.AKD;*.FKD;*.AKY;*.FKY;*.AKE;*.FKE;*.AKR;*.FKR;*.CRT";
				tODlg.Multiselect=true;
				tODlg.RestoreDirectory=true;
				tODlg.Title="Please select the source files";
				tODlg.FilterIndex=oldFileType;  //select SA trace files as default


				if(DialogResult.OK==tODlg.ShowDialog())
				{
					if(tODlg.FileNames.Length==0)
					{
						MessageBox.Show("No DAT file chosen!","Waring");
						return;
					}

					// The filter's position is used directly as the type, so eFileType's numeric
					// values must follow the filter list above. Position 1 is trace files and
					// position 11 is the all-files entry that is compared with ALL below.
					eFileType tFileType=(eFileType)tODlg.FilterIndex;
					// Remembered for the next call, and tested below against SPE and ALL for the
					// whole batch.
					oldFileType =tODlg.FilterIndex ;

					tFDlg.Description="Please select the output folder!";

					if(DialogResult.OK==tFDlg.ShowDialog())
					{
						//add head information
						DialogResult tDlgRes = MessageBox.Show ("Do you need export head information into the CSV file?","Notice",MessageBoxButtons.YesNoCancel) ;
						// Closing this box returns Cancel, which like the Cancel button ends the
						// run before any file is touched.
						switch  (tDlgRes ) 
						{
							case DialogResult.Cancel :
								return ;
							case DialogResult.No :
								tAddHeadFlag = false ;
								break ;
							case DialogResult.Yes:
								tAddHeadFlag = true ;
								break;				
						}
						
						//convert process
						int tExportCount =0;
						ExportProgress tPgBar=new ExportProgress();
						// No progress bar is shown for spectrograms. The checks below test
						// oldFileType against SPE for the same case, so the two tests must stay in step.
						if(tFileType != eFileType.SPE)
						{
							tPgBar.SetProgressBar(tODlg.FileNames.Length);
							tPgBar.Show();
						}
						foreach(string Name in tODlg.FileNames)
						{
							//get path
							// The file name without its extension. For example, "C:\a\T1.DAT" gives "T1".
							string tCSVName=Path.GetFileNameWithoutExtension(Name);
							// An output folder "D:\out" and a source "T1.DAT" give
							// "D:\out\T1.CSV". Sources of different types with the same base name
							// map to the same path.
							string tSavePath=tFDlg.SelectedPath+"\\"+tCSVName+".CSV";
							if(oldFileType == (int)eFileType.ALL)
							{
								// With the all-files filter each file's type comes from its
								// extension, and tFileType keeps the last file's type.
								tFileType = getFileType(Name);
							}
							//convert
							if(cFileHandle.ConvertFile(Name, tSavePath, tFileType, tAddHeadFlag))
							{
								tExportCount++;
							}
							if(oldFileType!=(int)eFileType.SPE)
							{
								tPgBar.ProgressGo();
							}
						}

						if(oldFileType!=(int)eFileType.SPE)
						{
							tPgBar.Close();
						}

						// When no file converts, no summary is shown.
						if (tExportCount>0)
						{
							String info="Export completed, ";
							if(tExportCount==1)
							{
								info=info+tExportCount.ToString()+" file exported!";
							}
							else
							{
								info=info+tExportCount.ToString()+" files exported!";
							}
							MessageBox.Show(info,"Information！");
						}
					}	
				}
			}
			catch(Exception e)
			{
				MessageBox.Show (e.Message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error) ;
			}
		}

		/// <summary>
		/// Returns true only when the file passes CheckFile, is read into a cDATFile, and is
		/// written out as CSV, and it stops at the first step that fails. CheckFile shows its own
		/// error box.
		/// </summary>
		private static bool ConvertFile(string DATFileName, string CSVFilename,eFileType _fileType,bool needHeadFlag)
		{
			//Check the file
			if("" ==  CheckFile(DATFileName,_fileType))
			{
				return false;
			}			

			cDATFile myDATFile = new cDATFile();

	        if (myDATFile.ReadDataFromFile(DATFileName,_fileType) ==false)
			{
				return false;
			}

			if (myDATFile.ExportDataCSV( CSVFilename,_fileType, needHeadFlag) == false)
			{
				return false;
			}
			return true;
		}
	

		/// <summary>
		/// The extension is matched in any case. Anything unknown, or a name with no dot, falls
		/// back to DAT.
		/// </summary>
		private static eFileType getFileType(string tfileName)
		{
			eFileType tFileType=eFileType.DAT;
			// Only the text after the last dot counts. "C:\data.v2\T1.chp" gives "chp", which maps
			// to CHP, while "C:\data.v2\T1" gives "v2\T1", which maps to DAT.
			string [] tNameParts=tfileName.Split('.');
			switch (tNameParts[tNameParts.Length-1].ToUpper())
			{
				case "DAT":
					tFileType=eFileType.DAT;
					break;
				case "CHP":
					tFileType=eFileType.CHP;
					break;
				case "ACP":
					tFileType=eFileType.ACP;
					break;
				case "OBW":
					tFileType=eFileType.OBW;
					break;
				case "FSM":
					tFileType=eFileType.FSM;
					break;
				case "SEM":
					tFileType=eFileType.SEM;
					break;
				case "SPE":
					tFileType=eFileType.SPE;
					break;
				case"TGN":
					tFileType=eFileType.TGN;
					break;
				case"AMD":
				case"FMD":
				case"AKD":
				case"FKD":
				case"AKY":
				case"FKY":
				case"AKE":
				case"FKE":
				case"AKR":
				case"FKR":
					tFileType=eFileType.DEM;
					break;
				case"CRT":
					tFileType=eFileType.CRT;
					break;
				default:
					break;
			}
			return tFileType;
		}

		/// <summary>
		/// Writes a spectrogram with a fixed offset map. The common header is at 0, instrument
		/// settings start at 0x100, spectrogram settings at 0x200, four trace records at 0x300, a
		/// frame marker at 0x400 with the frames after it, and the checksum is appended at the end.
		/// CombineSPEFile reads these offsets back. tTrcPara needs at least four entries, and
		/// tSpectrogram.frame needs frameCount entries of type cSPEFramePara.
		/// </summary>
		public static void WriteSpeFile(string tFilePath,cInstrumentPara tSpePara,cTracePara[] tTrcPara,cSPEPara tSpectrogram)
		{
			
			const int COUNT_TRACE_NUM=4;
			BinaryWriter tSpeBW=null;
			//create file first
			try
			{
				tSpeBW=new BinaryWriter(new FileStream(tFilePath,FileMode.Create,FileAccess.Write,FileShare.Read));

				cFileHandle.WriteSaveDate(tSpeBW);
				cFileHandle.WriteSign(tSpeBW);
				cFileHandle.WriteFileMark(tSpeBW, eFileType.SPE);
				//write instrument parameter
				tSpeBW.BaseStream.Position=0x0100;
				tSpeBW.Write(tTrcPara[0]._TraceHalf);
				
				tSpeBW.BaseStream.Position+=3;
				// The reference level is stored with the offset subtracted, and the offset itself
				// is written next.
				tSpeBW.Write(tSpePara.RefLevel-tSpePara.RefOffset);
				
				tSpeBW.Write(tSpePara.RefOffset);
				tSpeBW.Write(tSpePara.CenterFreq);
				tSpeBW.Write(tSpePara.CenterFreqStep);
				tSpeBW.Write(tSpePara.Span);
				tSpeBW.Write(tSpePara.StartFreq);
				tSpeBW.Write(tSpePara.EndFreq);

				//skip reserved bytes
				tSpeBW.BaseStream.Position+=8;
				
				tSpeBW.Write(tSpePara.VBW);
				tSpeBW.Write(tSpePara.RBW);
				tSpeBW.Write(tSpePara.SwpTime);
				tSpeBW.Write(tSpePara.VBWrbm);
				//skip reserved bytes
				tSpeBW.BaseStream.Position+=8;
								
				tSpeBW.Write(tSpePara.flag_Atten);
				tSpeBW.Write(tSpePara.flag_PreAmp);
				tSpeBW.Write(tSpePara.flag_Scale);
				tSpeBW.Write(tSpePara.flag_ScaleType);
				tSpeBW.Write(tSpePara.value_Atten);
				//skip reserved bytes
				tSpeBW.BaseStream.Position+=2;
			
				tSpeBW.Write(tSpePara.flag_RBW);
				tSpeBW.Write(tSpePara.flag_VBW);
				tSpeBW.Write(tSpePara.flag_BW);
				//skip reserved bytes
				tSpeBW.BaseStream.Position+=1;
				
				tSpeBW.Write(tSpePara.flag_SwpTime);
				tSpeBW.Write(tSpePara.flag_Swp);
				tSpeBW.Write(tSpePara.flag_FastSwp);
				//skip reserved bytes
				tSpeBW.BaseStream.Position+=1;				
				
				tSpeBW.Write(tSpePara.flag_Average);
				tSpeBW.Write(tSpePara.flag_AM);
				tSpeBW.Write(tSpePara.flag_FM);
				tSpeBW.Write(tSpePara.flag_ExtIn);
				
				//skip reserved bytes
				tSpeBW.BaseStream.Position+=3;

				tSpeBW.Write(tSpePara.Span0_ETrg);
				tSpeBW.Write(tSpePara.Span0_Mode);
				tSpeBW.Write(tSpePara.Span0_VtrgX);
				tSpeBW.Write(tSpePara.Span0_VtrgValue);
				//skip reserved bytes
				tSpeBW.BaseStream.Position+=36;
				
				// PATCHCODE is written ahead of each of the next three values.
				ushort tPatchCode=(ushort)PATCHCODE;
				tSpeBW.Write(tPatchCode);
				const double tGain=0.0;
				tSpeBW.Write(tGain);

				tSpeBW.Write(tPatchCode);
				const byte SA_INST_MODE=0;
				tSpeBW.Write(SA_INST_MODE);
				tSpeBW.Write(tPatchCode);
				tSpeBW.Write(tSpePara.flag_PSD);

				#region write all spectrogram setting here
				tSpeBW.BaseStream.Position=0x0200;
				tSpeBW.Write(tSpectrogram.runningLFlag);
				tSpeBW.Write(tSpectrogram.UGIntervalFlag);
				tSpeBW.Write(tSpectrogram.UGInterval);
				tSpeBW.Write(tSpectrogram.frameSkip);
				tSpeBW.Write(tSpectrogram.paletteType);
				tSpeBW.Write(tSpectrogram.detectorType);
				tSpeBW.Write(tSpectrogram.averageFlag);
				tSpeBW.Write(tSpectrogram.averageNum);
				tSpeBW.Write(tSpectrogram.averageCount);
				
				// CombineSPEFile expects PATCHCODE at 0x25E. Since 0x25E - 0x200 = 94, the nine
				// settings above must take 19 bytes before this 75-byte skip.
				tSpeBW.BaseStream.Position+=75;
				tSpeBW.Write(PATCHCODE);
			
				// CombineSPEFile reads this back with ReadInt32 after PATCHCODE, so it must occupy
				// four bytes.
				tSpeBW.Write(tSpectrogram.frameCount);

				#endregion

				#region write trace setting here
				tSpeBW.BaseStream.Position=0x0300;
				for(int i=0; i<COUNT_TRACE_NUM; i++)
				{
					tSpeBW.Write(tTrcPara[i]._TraceMode);
					tSpeBW.Write(tTrcPara[i]._TraceDte);
					tSpeBW.Write(tTrcPara[i]._TraceDteflag);
					tSpeBW.Write(tTrcPara[i]._TraceVideoAvgValue);
					tSpeBW.BaseStream.Position+=2;
					tSpeBW.Write(tTrcPara[i]._TraceAvgflag);
					tSpeBW.BaseStream.Position+=1;
				}
				#endregion
			
				//write frame head
				tSpeBW.BaseStream.Position=0x0400;
				// The marker tells CombineSPEFile that each frame below has one padding byte after
				// its time fields.
				tSpeBW.Write(PATCH_FAILEDFLAG);

				//append write measure data infomation
				for(int i=0;i<tSpectrogram.frameCount;i++)
				{
					// CombineSPEFile copies each frame as three doubles, a UInt16, five bytes, one
					// padding byte and _DATA_NUM floats, so the field types written here must
					// match that layout.
					cSPEFramePara tFrmPara=(cSPEFramePara)tSpectrogram.frame[i];
					//write time
					tSpeBW.Write(tFrmPara.measTime);
					//write measure parameters
					tSpeBW.Write(tFrmPara.measPara.startFreq);
					tSpeBW.Write(tFrmPara.measPara.freqSpan);
					
					//write date time
					tSpeBW.Write(tFrmPara.absTime.year);
					tSpeBW.Write(tFrmPara.absTime.month);
					tSpeBW.Write(tFrmPara.absTime.date);
					tSpeBW.Write(tFrmPara.absTime.hour);
					tSpeBW.Write(tFrmPara.absTime.minute);
					tSpeBW.Write(tFrmPara.absTime.second);

					//align
					tSpeBW.BaseStream.Position+=0x0001;
					//write measure data             461points
					for(int j=0;j<cTraceDatas._DATA_NUM;j++)
					{
						tSpeBW.Write(tFrmPara.measValue[j]);
					}		
				}
				tSpeBW.Close();
			}
			catch
			{
				if(tSpeBW!=null)
				{
					tSpeBW.Close();
				}
				MessageBox.Show("Open file fault,check again please.","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			// Runs after the writer is closed, because WriteCheckSum reopens the file with
			// FileShare.None. It runs even after the try has failed.
			if(false==cFileHandle.WriteCheckSum(tFilePath))
			{
				MessageBox.Show("Write CheckSum fault!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}



		/// <summary>
		/// Reads each chosen LIM file with readESALim and writes a file of the same name with
		/// writeN9340Lim into the chosen folder. Only a failed read produces a message, and no
		/// summary is shown.
		/// </summary>
		public static void ConvertToN9340Lim()
		{

			OpenFileDialog tODlg=new OpenFileDialog();
			FolderBrowserDialog tFDlg=new FolderBrowserDialog();

			tODlg.Filter="ESA Limit Files (*.LIM)|*.LIM";

			tODlg.Multiselect=true;
			tODlg.RestoreDirectory=true;
			tODlg.Title="Please select the source files";
			if(DialogResult.OK==tODlg.ShowDialog())
			{
				if(tODlg.FileNames.Length==0)
				{
					MessageBox.Show("No file chosen!","Waring");
					return;
				}
				tFDlg.Description="Please select the output folder!";

				if(DialogResult.OK==tFDlg.ShowDialog())
				{
					foreach(string Name in tODlg.FileNames)
					{
						string tSaveFileName=Path.GetFileNameWithoutExtension(Name);
						string tSavePath=tFDlg.SelectedPath+"\\"+tSaveFileName+".LIM";
						cDATFile tESALim = new cDATFile();
						
						//read and write 
						if(true==tESALim.readESALim(Name))
						{
							tESALim.writeN9340Lim(tSavePath);
						}
						else
						{
							MessageBox.Show("Open file fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}

		}

		/// <summary>
		/// Converts limit files the other way after three checks per file: the file must pass
		/// CheckFile as MSK, its base name must have at most eight characters, and the name may
		/// contain only letters and digits. A file that fails a check is skipped and the loop
		/// continues with the next one.
		/// </summary>
		public static void ConvertToESALim()
		{

			OpenFileDialog tODlg=new OpenFileDialog();
			FolderBrowserDialog tFDlg=new FolderBrowserDialog();

			tODlg.Filter="N9340 Limit Files (*.LIM,*.MSK)|*.LIM;*.MSK";

			tODlg.Multiselect=true;
			tODlg.RestoreDirectory=true;
			tODlg.Title="Please select the source files";
			if(DialogResult.OK==tODlg.ShowDialog())
			{
				if(tODlg.FileNames.Length==0)
				{
					MessageBox.Show("No file chosen!","Waring");
					return;
				}
				tFDlg.Description="Please select the output folder!";

				if(DialogResult.OK==tFDlg.ShowDialog())
				{
					int tExportCount=0;
					foreach(string Name in tODlg.FileNames)
					{
						string tSaveFileName=Path.GetFileNameWithoutExtension(Name);
						// The output always gets .LIM, even for an .MSK source.
						string tSavePath=tFDlg.SelectedPath+"\\"+tSaveFileName+".LIM";
						//判断限制线是否合法
						if("" ==  CheckFile(Name,eFileType.MSK))
						{
							continue;
						}
						//检查文件名称
						if (8 < tSaveFileName.Length)
						{
							MessageBox.Show("\"" + tSaveFileName + ".LIM\"" + ":Filename is to long, which can not be recognized by ESA!\n" +
								 	        "Please rename the file within 8 characters first!", "Waring");
							continue;
						}
						if(!cFileHandle.IsValidESALimFileName(tSaveFileName))
						{
							MessageBox.Show("\"" + tSaveFileName + ".LIM\"" + ":Filename can not be recognized by ESA!\n" +
								"Please rename the file using only letters and numbers", "Waring");
							continue;
						}
						cDATFile tN9340Lim=new cDATFile();
						//读并且写
						if((true==tN9340Lim.readN9340Lim(Name))&&(true==tN9340Lim.writeESALim(tSavePath)))
						{
							tExportCount++;
						}
					}
					// tExportCount counts only files that were both read and written, so skipped files are
					// left out of the total.
					if(tExportCount>1)
					{
						MessageBox.Show(tExportCount.ToString()+" files exported successfully!","OK!");
					}
					else
					{
						MessageBox.Show(tExportCount.ToString()+" file exported successfully!","OK!");
					}

				}
			}
		}

		private void N9340LimToESA(string tOpenFile, string tSaveFile)
		{
			
		}
		/// <summary>
		/// Returns false for any character outside 0–9, A–Z or a–z. For example, '_' (0x5F) lies
		/// between 'Z' (0x5A) and 'a' (0x61). An empty name returns true.
		/// </summary>
		private static bool IsValidESALimFileName(string tFileName)
		{
			//只包涵数字与大小写字母
			for (int i =0; i < tFileName.Length; i++)
			{
				if (('0' > tFileName[i]) || ('z' < tFileName[i]) || ('9' < tFileName[i] && 'A' > tFileName[i]) || ('Z' < tFileName[i] && 'a' > tFileName[i]))
				{
					return false;
				}
				
			}
			return true;
			
		}
		
		/// <summary>
		/// Merges several spectrogram files into one. The header comes from the newest source, and
		/// the frames are appended oldest file first. Any exception ends the merge with a message.
		/// </summary>
		public static void CombineSPEFile()
		{
			string tSaveFileName="";       //目标文件路径
			int tFrameCount=0;             //分帧数
			int tFrameNum=0;               //每个源文件的分帧数
			BinaryReader tBR=null;
			BinaryWriter tBW=null;
			try
			{
				//选择源文件文件
				OpenFileDialog tODlg=new OpenFileDialog();
				SaveFileDialog tSDlg=new SaveFileDialog();
				tODlg.Filter="Spectrogram Files (*.SPE)|*.SPE";
				tODlg.Multiselect=true;
				tODlg.RestoreDirectory=true;
				tODlg.Title="Please select the source files";
				if(DialogResult.OK==tODlg.ShowDialog())
				{
					if(tODlg.FileNames.Length==0)
					{
						MessageBox.Show("No SPE file chosen!","Waring");
						return;
					}
					   //记录文件名、最后一次修改时间，以便后期按时间排序
					#region 获取源文件名与修改时间并排序
					int tFileCount=tODlg.FileNames.Length;
					// Pairs each path with its last write time so the paths can be ordered by age.
					sFileInfo[] tFiles=new sFileInfo[tODlg.FileNames.Length];
					int k=0;
					foreach(string Name in tODlg.FileNames)
					{
						FileInfo tFile=new FileInfo(Name);
						tFiles[k].FileName=Name;
                        tFiles[k].FileModifyTime  =tFile.LastWriteTime;
						k++;
					}

					//每个文件分别按时间排序
					for(int i=0;i<tFileCount;i++)
					{
						for(int j=i+1;j<tFileCount;j++)
						{
							if(System.DateTime.Compare(tFiles[i].FileModifyTime ,tFiles[j].FileModifyTime)>0)
							{
								sFileInfo tSwap=tFiles[i];
								tFiles[i]=tFiles[j];
								tFiles[j]=tSwap;
							}
						}
					}
					#endregion
					tSDlg.RestoreDirectory=true;
					tSDlg.Filter="Spectrogram Files (*.SPE)|*.SPE";
					tSDlg.FilterIndex=0;
					tSDlg.Title="Select the output file name";
					if(DialogResult.OK==tSDlg.ShowDialog())
						//得到源文件名，文件名按修改时间排序，目标文件头文件取最后Open的SAVE文件头，目标文件名，目标文件数据：按时间顺序
					{
						tSaveFileName=tSDlg.FileName;
						// This runs over the files in dialog order, and the first file that fails
						// ends the whole merge. For SPE, CheckFile checks the signature and the
						// mark but not the checksum.
						foreach(string Name in tODlg.FileNames)
						{
							// This is an exact string compare, so the same path spelled in another
							// case is not caught here.
							if(tSaveFileName == Name)
							{
								MessageBox.Show("Output file name can not be same as input!", "Waring");
								return;
							}

							//Check the file
							if("" ==  CheckFile(Name,eFileType.SPE))
							{
								return;
							}
						}
						//Head part
						tBR=new BinaryReader(new FileStream(tFiles[tFiles.Length-1].FileName,FileMode.Open,FileAccess.Read,FileShare.None));
						tBW=new BinaryWriter(new FileStream(tSaveFileName,FileMode.Create,FileAccess.Write,FileShare.Read));
						tBW.Write(tBR.ReadBytes(1024));
						tBR.Close();


						//Modify every file
						for(int k1=0;k1<tFiles.Length;k1++)
						{
							string tName=tFiles[k1].FileName;
							//Open File
							tBR=new BinaryReader(new FileStream(tName,FileMode.Open,FileAccess.Read,FileShare.None));
							tBR.BaseStream.Position=0x25E;
							// The frame count is either a plain Int16 or PATCHCODE followed by an
							// Int32, as WriteSpeFile writes it.
							tFrameNum=tBR.ReadInt16();
							if(tFrameNum ==PATCHCODE)
							{
								tFrameNum=tBR.ReadInt32();
							}
							tFrameCount += tFrameNum;
							tBR.BaseStream.Position=0x0400;
							
							ushort tFrameMarker=tBR.ReadUInt16();
							// Without the marker, frames start at 0x400 itself, so the two bytes
							// just read are given back.
							if(tFrameMarker!=PATCH_FAILEDFLAG)
								tBR.BaseStream.Position=tBR.BaseStream.Position-0x0002;
							//写所有文件的分帧
							for(int tFrame=0;tFrame<tFrameNum;tFrame++)
							{
								// Each frame is copied field by field: three doubles, a UInt16 and
								// five bytes, then the floats. A source padding byte is dropped,
								// so output frames have no padding and no marker at 0x400.
								tBW.Write(tBR.ReadDouble());
								tBW.Write(tBR.ReadDouble());
								tBW.Write(tBR.ReadDouble());
								tBW.Write(tBR.ReadUInt16());
								tBW.Write(tBR.ReadByte());
								tBW.Write(tBR.ReadByte());
								tBW.Write(tBR.ReadByte());
								tBW.Write(tBR.ReadByte());
								tBW.Write(tBR.ReadByte());
								if(tFrameMarker==PATCH_FAILEDFLAG)
									tBR.ReadByte();//compatible to old apply an align byte
								for(int j=0;j<cTraceDatas._DATA_NUM;j++)
								{
									tBW.Write(tBR.ReadSingle());
								}	
							}		
							tBR.Close();

						}
						// The total is always written in the PATCHCODE-plus-Int32 form. For
						// example, sources with 10 and 25 frames give PATCHCODE followed by 35.
						tBW.BaseStream.Position=0x025E;
						tBW.Write(PATCHCODE);
						tBW.Write(tFrameCount);
						
						tBW.Close();

						// Source checksums are not copied, since only whole frames are read, so a
						// new sum is appended over the merged file.
						if (false == cFileHandle.WriteCheckSum(tSaveFileName))
						{
							MessageBox.Show("Write CheckSum fault!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
						MessageBox.Show("Export SPE file successfully!","Information");
					}
				}
			}
			catch(Exception e)
			{
				if(tBR!=null)
				{
					tBR.Close();
				}
				// A merge that stopped part way leaves no output file behind.
				if(tBW!=null)
				{
					tBW.Close();
					File.Delete(tSaveFileName);
				}
				MessageBox.Show(e.Message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		#endregion
		#region structure

		/// <summary>
		/// Holds a source path with its last write time while CombineSPEFile sorts the files.
		/// </summary>
		public struct sFileInfo
		{
			public string FileName;
			public DateTime FileModifyTime;
		}

		/// <summary>
		/// The filter index last chosen in ConvertDATs2CSVs, kept between calls. It starts at 1,
		/// the first filter entry.
		/// </summary>
		static int oldFileType=1;
		#endregion
	}
}
