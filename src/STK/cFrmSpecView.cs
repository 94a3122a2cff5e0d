/*
 * Shows a saved spectrogram file in an MDI child window and plays its frames back. The constructor
 * builds a cSpecMonitor from the file, and the monitor fills the parameter, spectrogram and marker
 * fields. Load fits the monitor's drawing area below the toolbar and starts a 300 ms timer that
 * keeps repainting. Paint, mouse and arrow-key input go to the monitor. The Play, Pause and Stop
 * buttons drive the monitor's playback, with _Paused tracking the pause state. Closing stops the
 * timer and any playback, removes the path from cFileHandle and disposes the monitor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Spectrogram viewer: shows a saved spectrogram file (.SPE) through cSpecMonitor in file
	/// mode, and plays its frames back.
	/// </summary>
	public class cFrmSpecView : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton buttonPlay;
		private System.Windows.Forms.ToolStripButton buttonPause;
		private System.Windows.Forms.ToolStripButton buttonStop;
		private System.Windows.Forms.ToolStripLabel labelInterval;
		private System.Windows.Forms.ToolStripComboBox comboInterval;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton buttonExportCSV;
		private System.Windows.Forms.ToolStripButton buttonPrint;
		private System.Windows.Forms.ToolStripButton buttonPrintPreview;
		private System.Windows.Forms.Timer timer1;

		private cInstrumentPara _SpePara;
		private cSPEPara _Spectrogram;
		private cSPEMarker[] _Markers;
		private cSpecMonitor _Monitor;
		private string _FilePath;
		/// <summary>
		/// The monitor only exposes PlaybackFlag, so this flag tells the Pause button whether to
		/// pause or continue and which label to show.
		/// </summary>
		private bool _Paused = false;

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
			this.components = new System.ComponentModel.Container();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.buttonPlay = new System.Windows.Forms.ToolStripButton();
			this.buttonPause = new System.Windows.Forms.ToolStripButton();
			this.buttonStop = new System.Windows.Forms.ToolStripButton();
			this.labelInterval = new System.Windows.Forms.ToolStripLabel();
			this.comboInterval = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.buttonExportCSV = new System.Windows.Forms.ToolStripButton();
			this.buttonPrint = new System.Windows.Forms.ToolStripButton();
			this.buttonPrintPreview = new System.Windows.Forms.ToolStripButton();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.AllowMerge = false;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.buttonPlay,
			this.buttonPause,
			this.buttonStop,
			this.labelInterval,
			this.comboInterval,
			this.toolStripSeparator1,
			this.buttonExportCSV,
			this.buttonPrint,
			this.buttonPrintPreview});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(1000, 25);
			this.toolStrip1.TabIndex = 0;
			// 
			// buttonPlay
			// 
			this.buttonPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.buttonPlay.Name = "buttonPlay";
			this.buttonPlay.Text = "Play";
			this.buttonPlay.Click += new System.EventHandler(this.buttonPlay_Click);
			// 
			// buttonPause
			// 
			this.buttonPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.buttonPause.Enabled = false;
			this.buttonPause.Name = "buttonPause";
			this.buttonPause.Text = "Pause";
			this.buttonPause.Click += new System.EventHandler(this.buttonPause_Click);
			// 
			// buttonStop
			// 
			this.buttonStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.buttonStop.Enabled = false;
			this.buttonStop.Name = "buttonStop";
			this.buttonStop.Text = "Stop";
			this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
			// 
			// labelInterval
			// 
			this.labelInterval.Name = "labelInterval";
			this.labelInterval.Text = "Interval (ms)";
			// 
			// comboInterval
			// 
			this.comboInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboInterval.Items.AddRange(new object[] {
			"100",
			"200",
			"500",
			"1000",
			"2000"});
			this.comboInterval.Name = "comboInterval";
			this.comboInterval.Size = new System.Drawing.Size(75, 25);
			this.comboInterval.SelectedIndexChanged += new System.EventHandler(this.comboInterval_SelectedIndexChanged);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// buttonExportCSV
			// 
			this.buttonExportCSV.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.buttonExportCSV.Name = "buttonExportCSV";
			this.buttonExportCSV.Text = "Export CSV";
			this.buttonExportCSV.Click += new System.EventHandler(this.buttonExportCSV_Click);
			// 
			// buttonPrint
			// 
			this.buttonPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.buttonPrint.Name = "buttonPrint";
			this.buttonPrint.Text = "Print";
			this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
			// 
			// buttonPrintPreview
			// 
			this.buttonPrintPreview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.buttonPrintPreview.Name = "buttonPrintPreview";
			this.buttonPrintPreview.Text = "Print Preview";
			this.buttonPrintPreview.Click += new System.EventHandler(this.buttonPrintPreview_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 300;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// cFrmSpecView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = cSpecMonitor._BGColor;
			this.ClientSize = new System.Drawing.Size(1000, 640);
			this.Controls.Add(this.toolStrip1);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.KeyPreview = true;
			this.Name = "cFrmSpecView";
			this.Text = "Spectrogram View";
			this.Load += new System.EventHandler(this.cFrmSpecView_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmSpecView_FormClosed);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.cFrmSpecView_Paint);
			this.Resize += new System.EventHandler(this.cFrmSpecView_Resize);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cFrmSpecView_KeyDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cFrmSpecView_MouseMove);
			this.Click += new System.EventHandler(this.cFrmSpecView_Click);
			this.DoubleClick += new System.EventHandler(this.cFrmSpecView_DoubleClick);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public cFrmSpecView(Form tMDIForm, string tFilePath, string tSaveTime)
		{
			InitializeComponent();

			if (tMDIForm != null)
			{
				MdiParent = tMDIForm;
			}
			_FilePath = tFilePath;
			// The title is the bare file name, two spaces and the save time; for example
			// C:\data\a.SPE gives "a.SPE  " followed by tSaveTime. PrintGraph passes this title
			// on.
			Text = Path.GetFileName(tFilePath) + "  " + tSaveTime;

			// The monitor reads the file and points the three fields at its own objects.
			_Monitor = new cSpecMonitor(false, "", ref _SpePara, ref _Spectrogram, ref _Markers, tFilePath, "");
			_Monitor.ViewType = eSpecViewType.SpecAndTrace;
			// Index 2 is "500". Setting it raises SelectedIndexChanged, which sets
			// PlaybackInterval to 500, so this line must come after _Monitor exists.
			comboInterval.SelectedIndex = 2;
		}

		public void PrintGraph(bool preview)
		{
			// Print fills the shared cFrmMain._Print._PrtSpectrum by ref first, then PrintMonitor
			// prints or previews it, passing the window title.
			_Monitor.Print(ref cFrmMain._Print._PrtSpectrum);
			cFrmMain.PrintMonitor(Text, preview);
		}

		private void SetDisplayRect()
		{
			// Auto-scaling resizes the form before the monitor exists.
			if (null == _Monitor)
			{
				return;
			}
			Rectangle tRect = ClientRectangle;
			// The toolbar sits at the top, so the monitor's area starts below it. A 1000x640
			// client area with a 25-pixel strip gives (0, 25, 1000, 615).
			tRect.Y += toolStrip1.Height;
			tRect.Height -= toolStrip1.Height;
			// A minimized or collapsed window has no usable size, so the previous rectangle is
			// kept, but a repaint is still requested.
			if ((tRect.Width > 0) && (tRect.Height > 0))
			{
				_Monitor.DisplayRect = tRect;
			}
			Invalidate();
		}

		private void SetButtons()
		{
			// Play is enabled only while nothing plays, and Pause and Stop only while playback
			// runs. The Pause button reads "Continue" while paused.
			buttonPlay.Enabled = !_Monitor.PlaybackFlag;
			buttonPause.Enabled = _Monitor.PlaybackFlag;
			buttonStop.Enabled = _Monitor.PlaybackFlag;
			buttonPause.Text = _Paused ? "Continue" : "Pause";
		}

		private void cFrmSpecView_Load(object sender, EventArgs e)
		{
			SetDisplayRect();
			// This timer only drives repaints; it is separate from the playback interval chosen in
			// the combo box.
			timer1.Start();
		}

		private void cFrmSpecView_Resize(object sender, EventArgs e)
		{
			SetDisplayRect();
		}

		private void cFrmSpecView_Paint(object sender, PaintEventArgs e)
		{
			_Monitor.OnPaint(e.Graphics);
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Playback raises no event, so the window is redrawn on a timer.
			Invalidate();
		}

		private void cFrmSpecView_MouseMove(object sender, MouseEventArgs e)
		{
			// No Invalidate here; any change the monitor makes shows up on the next timer repaint.
			_Monitor.OnMouseMove(e);
		}

		private void cFrmSpecView_Click(object sender, EventArgs e)
		{
			_Monitor.OnClick();
			Invalidate();
		}

		private void cFrmSpecView_DoubleClick(object sender, EventArgs e)
		{
			_Monitor.OnDoubleClick();
			Invalidate();
		}

		/// <summary>
		/// Up, Down, PgUp, PgDn, Home and End scroll the waterfall (Up shows older frames).
		/// </summary>
		private void cFrmSpecView_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Up: _Monitor.SpecView = eSpecView.Up; break;
				case Keys.Down: _Monitor.SpecView = eSpecView.Down; break;
				case Keys.PageUp: _Monitor.SpecView = eSpecView.PageUp; break;
				case Keys.PageDown: _Monitor.SpecView = eSpecView.PageDown; break;
				case Keys.Home: _Monitor.SpecView = eSpecView.Home; break;
				case Keys.End: _Monitor.SpecView = eSpecView.End; break;
				// Other keys leave the view as it is and skip the repaint.
				default: return;
			}
			Invalidate();
		}

		private void buttonPlay_Click(object sender, EventArgs e)
		{
			_Monitor.PlayBackPlay();
			// A fresh playback starts unpaused, so the Pause button reads "Pause" again.
			_Paused = false;
			SetButtons();
		}

		private void buttonPause_Click(object sender, EventArgs e)
		{
			if (_Paused)
			{
				_Monitor.PlayBackContinue();
			}
			else
			{
				_Monitor.PlayBackPause();
			}
			// The flag flips after the call, so after a pause the button reads "Continue" and the
			// next click continues.
			_Paused = !_Paused;
			SetButtons();
		}

		private void buttonStop_Click(object sender, EventArgs e)
		{
			StopPlayback();
			SetButtons();
		}

		/// <summary>
		/// A paused playback is continued first: stopping a thread that is still being
		/// suspended throws.
		/// </summary>
		private void StopPlayback()
		{
			if (_Paused)
			{
				_Monitor.PlayBackContinue();
				_Paused = false;
			}
			// _Paused is false here in every case, so a later Play starts from a clean state.
			_Monitor.PlayBackStop();
		}

		private void comboInterval_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The list is DropDownList, so the item is one of the five listed strings; for example
			// "1000" becomes 1000.
			_Monitor.PlaybackInterval = Convert.ToInt32(comboInterval.SelectedItem);
		}

		private void buttonExportCSV_Click(object sender, EventArgs e)
		{
			_Monitor.ExportDateCSV();
		}

		private void buttonPrint_Click(object sender, EventArgs e)
		{
			PrintGraph(false);
		}

		private void buttonPrintPreview_Click(object sender, EventArgs e)
		{
			PrintGraph(true);
		}

		private void cFrmSpecView_FormClosed(object sender, FormClosedEventArgs e)
		{
			timer1.Stop();
			// The playback thread is a foreground thread that loops until stopped.
			if (_Monitor.PlaybackFlag)
			{
				StopPlayback();
			}
			// This is the same path the constructor gave the monitor.
			cFileHandle.RemoveOpenFile(_FilePath);
			_Monitor.Dispose();
		}
	}
}
