/*
 * Marker control dialog that turns button clicks and list choices into commands for one selected
 * marker. In trace-view mode, most actions call cMonitor marker methods directly; otherwise they
 * queue SCPI strings through InsertSCPI. Load fills the lists from the shared cMarkerPara array
 * and the monitor's CurrentMarker, then sets _Flag_LoadOk so that later list events take effect.
 * _Flag_UIUP mutes the Mode and Trace handlers while code sets those lists itself. Marker numbers
 * are 1-based, and the array index is the marker number minus one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
	public class cDlgMarkerControl : System.Windows.Forms.Form
	{
		/// <summary>
		/// Matches the six entries in comboBox2 and bounds the trace-view All OFF loop.
		/// </summary>
		private const byte _MARK_NUM = 6;
		private cMonitor    _Spectrum;
		private cInstrumentPara _SpePara;

		/// <summary>
		/// Stays false until the end of Load, so the SelectedIndex assignments made there send
		/// nothing.
		/// </summary>
		private bool		_Flag_LoadOk;
		/// <summary>
		/// While true, the comboBox3 and comboBox4 handlers return without sending a command.
		/// </summary>
		private bool		_Flag_UIUP;

		/// <summary>
		/// Chooses direct monitor calls over SCPI strings, and makes Load disable the controls that
		/// only have an SCPI path.
		/// </summary>
		private bool		_Flag_TraceView;
		/// <summary>
		/// The constructor replaces this array with the caller's, so edits made elsewhere are seen
		/// here.
		/// </summary>
		private cMarkerPara[]  _MkrPara = new cMarkerPara[_MARK_NUM];

		/// <summary>
		/// 1-based, so marker 3 yields strings such as "Std:CALCulate:MARKer3:STATe ON".
		/// </summary>
		private int			_SelectMarker = 1;

		#region Windows 窗体设计器生成的代码

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button button29;
		private System.Windows.Forms.Button button22;
		private System.Windows.Forms.Button button21;
		private System.Windows.Forms.Button button20;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.Button button17;
		private System.Windows.Forms.Button button13;
		private System.Windows.Forms.Button button10;
		private System.Windows.Forms.Button button12;
		private System.Windows.Forms.GroupBox groupBox8;
		private System.Windows.Forms.ComboBox comboBox3;
		private System.Windows.Forms.GroupBox groupBox9;
		private System.Windows.Forms.ComboBox comboBox4;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.ComboBox comboBox1;
		#endregion

		public cDlgMarkerControl(cInstrumentPara tSpePara,cMonitor tSpectrum,cMarkerPara[] tMkrPara)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			_SpePara   = tSpePara;
			_MkrPara   = tMkrPara;
			_Spectrum  = tSpectrum;
			_Flag_TraceView = false;
		}

		public cDlgMarkerControl(cInstrumentPara tSpePara, cMonitor tSpectrum, cMarkerPara[] tMkrPara, bool tTraceViewFlag)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			_SpePara = tSpePara;
			_MkrPara = tMkrPara;
			_Spectrum = tSpectrum;
			_Flag_TraceView = tTraceViewFlag;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			groupBox2 = new System.Windows.Forms.GroupBox();
			comboBox1 = new System.Windows.Forms.ComboBox();
			textBox1 = new System.Windows.Forms.TextBox();
			button3 = new System.Windows.Forms.Button();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			groupBox3 = new System.Windows.Forms.GroupBox();
			button29 = new System.Windows.Forms.Button();
			button22 = new System.Windows.Forms.Button();
			button21 = new System.Windows.Forms.Button();
			button20 = new System.Windows.Forms.Button();
			groupBox7 = new System.Windows.Forms.GroupBox();
			button12 = new System.Windows.Forms.Button();
			button13 = new System.Windows.Forms.Button();
			button10 = new System.Windows.Forms.Button();
			button17 = new System.Windows.Forms.Button();
			groupBox8 = new System.Windows.Forms.GroupBox();
			comboBox3 = new System.Windows.Forms.ComboBox();
			groupBox9 = new System.Windows.Forms.GroupBox();
			comboBox4 = new System.Windows.Forms.ComboBox();
			comboBox2 = new System.Windows.Forms.ComboBox();
			groupBox2.SuspendLayout();
			groupBox3.SuspendLayout();
			groupBox7.SuspendLayout();
			groupBox8.SuspendLayout();
			groupBox9.SuspendLayout();
			SuspendLayout();
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(comboBox1);
			groupBox2.Controls.Add(textBox1);
			groupBox2.Controls.Add(button3);
			groupBox2.Controls.Add(button1);
			groupBox2.Controls.Add(button2);
			groupBox2.Location = new System.Drawing.Point(576, 3);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(233, 83);
			groupBox2.TabIndex = 86;
			groupBox2.TabStop = false;
			groupBox2.Text = "Mark To";
			// 
			// comboBox1
			// 
			comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBox1.Items.AddRange(new object[] {
            "Hz",
            "kHz",
            "MHz",
            "GHz"});
			comboBox1.Location = new System.Drawing.Point(184, 21);
			comboBox1.Name = "comboBox1";
			comboBox1.Size = new System.Drawing.Size(49, 22);
			comboBox1.TabIndex = 92;
			// 
			// textBox1
			// 
			textBox1.Location = new System.Drawing.Point(96, 21);
			textBox1.MaxLength = 16;
			textBox1.Name = "textBox1";
			textBox1.Size = new System.Drawing.Size(90, 22);
			textBox1.TabIndex = 91;
			textBox1.Text = "0000000000";
			textBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// button3
			// 
			button3.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button3.Location = new System.Drawing.Point(5, 21);
			button3.Name = "button3";
			button3.Size = new System.Drawing.Size(90, 27);
			button3.TabIndex = 90;
			button3.Text = "Frequency ";
			button3.Click += new System.EventHandler(button3_Click);
			// 
			// button1
			// 
			button1.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button1.Location = new System.Drawing.Point(96, 50);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(90, 27);
			button1.TabIndex = 87;
			button1.Text = "Ref Level";
			button1.Click += new System.EventHandler(button1_Click);
			// 
			// button2
			// 
			button2.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button2.Location = new System.Drawing.Point(5, 50);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(90, 27);
			button2.TabIndex = 86;
			button2.Text = "Center Freq";
			button2.Click += new System.EventHandler(button2_Click);
			// 
			// groupBox3
			// 
			groupBox3.Controls.Add(button29);
			groupBox3.Controls.Add(button22);
			groupBox3.Controls.Add(button21);
			groupBox3.Controls.Add(button20);
			groupBox3.Location = new System.Drawing.Point(445, 3);
			groupBox3.Name = "groupBox3";
			groupBox3.Size = new System.Drawing.Size(130, 83);
			groupBox3.TabIndex = 87;
			groupBox3.TabStop = false;
			groupBox3.Text = "Peak";
			// 
			// button29
			// 
			button29.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button29.Location = new System.Drawing.Point(66, 21);
			button29.Name = "button29";
			button29.Size = new System.Drawing.Size(60, 27);
			button29.TabIndex = 87;
			button29.Text = "Auto";
			button29.Click += new System.EventHandler(button29_Click);
			// 
			// button22
			// 
			button22.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button22.Location = new System.Drawing.Point(66, 50);
			button22.Name = "button22";
			button22.Size = new System.Drawing.Size(60, 27);
			button22.TabIndex = 86;
			button22.Text = "Right";
			button22.Click += new System.EventHandler(button22_Click);
			// 
			// button21
			// 
			button21.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button21.Location = new System.Drawing.Point(4, 50);
			button21.Name = "button21";
			button21.Size = new System.Drawing.Size(60, 27);
			button21.TabIndex = 85;
			button21.Text = "Left";
			button21.Click += new System.EventHandler(button21_Click);
			// 
			// button20
			// 
			button20.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button20.Location = new System.Drawing.Point(4, 21);
			button20.Name = "button20";
			button20.Size = new System.Drawing.Size(60, 27);
			button20.TabIndex = 84;
			button20.Text = "Peak";
			button20.Click += new System.EventHandler(button20_Click);
			// 
			// groupBox7
			// 
			groupBox7.Controls.Add(button12);
			groupBox7.Controls.Add(button13);
			groupBox7.Controls.Add(button10);
			groupBox7.Controls.Add(button17);
			groupBox7.Location = new System.Drawing.Point(95, 3);
			groupBox7.Name = "groupBox7";
			groupBox7.Size = new System.Drawing.Size(146, 83);
			groupBox7.TabIndex = 113;
			groupBox7.TabStop = false;
			groupBox7.Text = "Control";
			// 
			// button12
			// 
			button12.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button12.Location = new System.Drawing.Point(4, 21);
			button12.Name = "button12";
			button12.Size = new System.Drawing.Size(70, 27);
			button12.TabIndex = 113;
			button12.Text = "Normal";
			button12.Click += new System.EventHandler(button12_Click);
			// 
			// button13
			// 
			button13.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button13.Location = new System.Drawing.Point(76, 50);
			button13.Name = "button13";
			button13.Size = new System.Drawing.Size(70, 27);
			button13.TabIndex = 115;
			button13.Text = "All OFF";
			button13.Click += new System.EventHandler(button13_Click);
			// 
			// button10
			// 
			button10.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button10.Location = new System.Drawing.Point(4, 50);
			button10.Name = "button10";
			button10.Size = new System.Drawing.Size(70, 27);
			button10.TabIndex = 114;
			button10.Text = "Delta";
			button10.Click += new System.EventHandler(button10_Click);
			// 
			// button17
			// 
			button17.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			button17.Location = new System.Drawing.Point(76, 20);
			button17.Name = "button17";
			button17.Size = new System.Drawing.Size(70, 27);
			button17.TabIndex = 116;
			button17.Text = "OFF";
			button17.Click += new System.EventHandler(button17_Click);
			// 
			// groupBox8
			// 
			groupBox8.Controls.Add(comboBox3);
			groupBox8.Location = new System.Drawing.Point(242, 3);
			groupBox8.Name = "groupBox8";
			groupBox8.Size = new System.Drawing.Size(111, 83);
			groupBox8.TabIndex = 114;
			groupBox8.TabStop = false;
			groupBox8.Text = "Mode";
			// 
			// comboBox3
			// 
			comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBox3.FormattingEnabled = true;
			comboBox3.Items.AddRange(new object[] {
            "Normal",
            "Freq Count",
            "Noise"});
			comboBox3.Location = new System.Drawing.Point(5, 33);
			comboBox3.Name = "comboBox3";
			comboBox3.Size = new System.Drawing.Size(100, 22);
			comboBox3.TabIndex = 97;
			comboBox3.SelectedIndexChanged += new System.EventHandler(comboBox3_SelectedIndexChanged);
			// 
			// groupBox9
			// 
			groupBox9.Controls.Add(comboBox4);
			groupBox9.Location = new System.Drawing.Point(354, 3);
			groupBox9.Name = "groupBox9";
			groupBox9.Size = new System.Drawing.Size(89, 83);
			groupBox9.TabIndex = 115;
			groupBox9.TabStop = false;
			groupBox9.Text = "Trace";
			// 
			// comboBox4
			// 
			comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBox4.FormattingEnabled = true;
			comboBox4.Items.AddRange(new object[] {
            "Trace1",
            "Trace2",
            "Trace3",
            "Trace4"});
			comboBox4.Location = new System.Drawing.Point(5, 33);
			comboBox4.Name = "comboBox4";
			comboBox4.Size = new System.Drawing.Size(78, 22);
			comboBox4.TabIndex = 97;
			comboBox4.SelectedIndexChanged += new System.EventHandler(comboBox4_SelectedIndexChanged);
			// 
			// comboBox2
			// 
			comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBox2.FormattingEnabled = true;
			comboBox2.Items.AddRange(new object[] {
            "Marker1",
            "Marker2",
            "Marker3",
            "Marker4",
            "Marker5",
            "Marker6"});
			comboBox2.Location = new System.Drawing.Point(5, 35);
			comboBox2.Name = "comboBox2";
			comboBox2.Size = new System.Drawing.Size(88, 22);
			comboBox2.TabIndex = 116;
			comboBox2.SelectedIndexChanged += new System.EventHandler(comboBox2_SelectedIndexChanged);
			// 
			// cDlgMarkerControl
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(811, 90);
			Controls.Add(comboBox2);
			Controls.Add(groupBox9);
			Controls.Add(groupBox8);
			Controls.Add(groupBox7);
			Controls.Add(groupBox3);
			Controls.Add(groupBox2);
			Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "cDlgMarkerControl";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Marker Control";
			Load += new System.EventHandler(cDlgMarkerControl_Load);
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			groupBox3.ResumeLayout(false);
			groupBox7.ResumeLayout(false);
			groupBox8.ResumeLayout(false);
			groupBox9.ResumeLayout(false);
			ResumeLayout(false);

		}
		#endregion

		private void button12_Click(object sender, System.EventArgs e)
		{
			if (_Flag_TraceView)
			{
				_Spectrum.SetMarkerState(_SelectMarker, 1);
			}
			else
			{
				// A marker whose _flag_DeltaOn is 1 is put back into position mode before it is
				// turned on, so Normal also leaves delta.
				if (1 == _MkrPara[_SelectMarker - 1]._flag_DeltaOn)
				{
					_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":MODE POSition");
				}
				_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":STATe ON");
				_Flag_UIUP = false;
			}
		}

		private void button17_Click(object sender, System.EventArgs e)
		{
			if (_Flag_TraceView)
			{
				_Spectrum.SetMarkerState(_SelectMarker, 0);
			}
			else
			{
				_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":STATe OFF");
				_Flag_UIUP = true;
			}
		}

		private void button13_Click(object sender, System.EventArgs e)
		{
			if (_Flag_TraceView)
			{
				// Inclusive loop over markers 1 to 6, matching the 1-based numbering.
				for (int i = 1; i <= _MARK_NUM; i++)
				{
					_Spectrum.SetMarkerState(i, 0);
				}
			}
			else
			{
				_Spectrum.InsertSCPI("Std:CALCulate:MARKer:AOFF");
				_Flag_UIUP = true;
			}
		}

		private void button10_Click(object sender, System.EventArgs e)
		{
			if (_Flag_TraceView)
			{
				_Spectrum.SetMarkerDelta(_SelectMarker, 1);
			}
			else
			{
				_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":MODE DELTa");
				// Wraps the reset of Mode to Normal, so the comboBox3 handler does not also send
				// FUNCtion OFF.
				_Flag_UIUP = true;
				comboBox3.SelectedIndex = 0;
				_Flag_UIUP = false;
			}
		}

		private void button20_Click(object sender, System.EventArgs e)
		{
			if (_Flag_TraceView)
			{
				_Spectrum.SetMarkertoPeak(_SelectMarker);
			}
			else
			{
				_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":MAXimum");
				_Flag_UIUP = false;
			}
		}

		private void button21_Click(object sender, System.EventArgs e)
		{
			// Left, Right, Auto, Center Freq and Ref Level always send SCPI; Load disables them in
			// trace-view mode.
			_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":MAXimum LEFT");
			_Flag_UIUP = false;
		}

		private void button22_Click(object sender, System.EventArgs e)
		{
			_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":MAXimum RIGHt");
			_Flag_UIUP = false;
		}

		private void button29_Click(object sender, System.EventArgs e)
		{
			_Spectrum.InsertSCPI("Std:CALCulate:MARKer:ALL");
			_Flag_UIUP = false;
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":CENTer");
			_Flag_UIUP = false;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":RLEVel");
			_Flag_UIUP = false;
		}

		/// <summary>
		/// Converts the text and unit to a whole-number frequency before range checking. For
		/// example, "1.5" with MHz (index 2) gives 1.5 × 1000000 = 1500000, and ToString("0")
		/// rounds away any fraction.
		/// </summary>
		private void button3_Click(object sender, System.EventArgs e)
		{
			double TempFreq;

			try
			{
				TempFreq = Convert.ToDouble(textBox1.Text);
				// If no unit is selected (SelectedIndex -1), no case matches and the typed value
				// is used unscaled and unrounded.
				switch (comboBox1.SelectedIndex) 
				{
					case 0:
						TempFreq = Convert.ToDouble(TempFreq.ToString("0"));
						break;
					case 1:
						TempFreq = Convert.ToDouble((TempFreq * 1000).ToString("0"));
						break;
					case 2:
						TempFreq = Convert.ToDouble((TempFreq * (1000 * 1000)).ToString("0"));
						break;
					case 3:
						// The int product 1000000000 fits within int range before it is widened to
						// double.
						TempFreq = Convert.ToDouble((TempFreq * (1000 * 1000 * 1000)).ToString("0"));
						break;
				}

				// Inclusive bounds. A value outside them resets the box to "0" and sends nothing.
				if (TempFreq < _SpePara.StartFreq || TempFreq > _SpePara.EndFreq)
				{
					MessageBox.Show("frequency vaule is out of range!", "Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					textBox1.Text = "0";
					return;
				}
			} 
			catch 
			{
				MessageBox.Show("Input Error,numerical value only!","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				textBox1.Text = "0";
				return;
			}

			if (_Flag_TraceView)
			{
				_Spectrum.SetMarkerFreq(_SelectMarker, TempFreq);
			}
			else
			{
				// The frequency goes out as a plain integer string with no unit suffix.
				_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":X " + TempFreq.ToString("0"));
			}
		}

		private void cDlgMarkerControl_Load(object sender, System.EventArgs e)
		{
			comboBox3.SelectedIndex = 0;
			comboBox4.SelectedIndex = 0;
			comboBox2.SelectedIndex = 0;
			// In PSD mode the Noise entry (index 2) is removed, leaving only Normal and Freq
			// Count.
			if (_SpePara.flag_PSD == 1)
			{
				comboBox3.Items.RemoveAt(2);
			}
			// Opens on the monitor's current marker and shows that marker's stored mode and trace.
			// Because _Flag_LoadOk is still false, these assignments send no commands.
			comboBox2.SelectedIndex = _Spectrum.CurrentMarker - 1;
			comboBox3.SelectedIndex = _MkrPara[_Spectrum.CurrentMarker - 1]._flag_Mode;
			comboBox4.SelectedIndex = _MkrPara[_Spectrum.CurrentMarker - 1]._flag_Trace;
			_SelectMarker = comboBox2.SelectedIndex + 1;
			if (_Flag_TraceView)
			{
				comboBox3.Enabled = false;
				button1.Enabled = false;
				button2.Enabled = false;
				button21.Enabled = false;
				button22.Enabled = false;
				button29.Enabled = false;
			}
			_Flag_LoadOk = true;
		}

		private void comboBox2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!_Flag_LoadOk)
				return;
			_SelectMarker = comboBox2.SelectedIndex+1;
			// Writing the choice back to the monitor makes it the current marker outside this
			// dialog too.
			_Spectrum.CurrentMarker = _SelectMarker;
			
			// Showing the new marker's stored mode and trace must not re-send them, so both
			// handlers are muted for these two assignments.
			_Flag_UIUP = true;
			comboBox3.SelectedIndex = _MkrPara[_SelectMarker - 1]._flag_Mode;
			comboBox4.SelectedIndex = _MkrPara[_SelectMarker - 1]._flag_Trace;
			_Flag_UIUP = false;
		}

		private void comboBox3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!_Flag_LoadOk)
				return;
			if (_Flag_UIUP)
				return;
			// Maps the list position to a FUNCtion argument: 0 to OFF, 1 to FCOunt, 2 to NOISe.
			switch(comboBox3.SelectedIndex)
			{
				case 0:
					// Normal
					_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":FUNCtion OFF");
					break;
				case 1:
					//Freq Count
					_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":FUNCtion FCOunt");
					break;
				case 2:
					//Noise
					_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":FUNCtion NOISe");
					break;
				default:
					break;
			}
		}

		private void comboBox4_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!_Flag_LoadOk)
				return;
			if (_Flag_UIUP)
				return;
			// Trace-view receives the 0-based list index, while SCPI uses 1-based trace numbers;
			// index 2 sends "TRACe 3".
			if (_Flag_TraceView)
			{
				_Spectrum.SetMarkerTrace(_SelectMarker, comboBox4.SelectedIndex);
			}
			else
			{
				switch (comboBox4.SelectedIndex)
				{
					case 0:
						//Trace1
						_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":TRACe 1");
						break;
					case 1:
						_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":TRACe 2");
						break;
					case 2:
						_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":TRACe 3");
						break;
					case 3:
						_Spectrum.InsertSCPI("Std:CALCulate:MARKer" + _SelectMarker.ToString() + ":TRACe 4");
						break;
					default:
						break;
				}
			}
			
		}
	}
}
