/*
 * Displays an instrument's screen live by handing the form's Graphics to a cMonitor that the
 * constructor creates from a device address. If creating it fails, the address is dropped from the
 * instrument list and Load posts a close. A 200 ms timer only invalidates the form, and each Paint
 * redraws from the monitor. The mouse, layout, marker, export and print handlers forward to the
 * monitor and then repaint. Closing stops the timer, then stops the monitor's thread before
 * disposing it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Live monitor: shows an instrument's screen through cMonitor in live mode.
	/// </summary>
	public class cFrmMonitor : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem menuRun;
		private System.Windows.Forms.ToolStripMenuItem menuLayout;
		private System.Windows.Forms.ToolStripMenuItem menuLayoutSingle;
		private System.Windows.Forms.ToolStripMenuItem menuLayout1C2R;
		private System.Windows.Forms.ToolStripMenuItem menuLayout2C1R;
		private System.Windows.Forms.ToolStripMenuItem menuLayout2C2R;
		private System.Windows.Forms.ToolStripMenuItem menuMarker;
		private System.Windows.Forms.ToolStripMenuItem menuExportCSV;
		private System.Windows.Forms.ToolStripMenuItem menuPrint;
		private System.Windows.Forms.ToolStripMenuItem menuPrintPreview;
		private System.Windows.Forms.Timer timer1;

		private cInstrumentPara _SpePara;
		private cMarkerData[] _Markers;
		private cMarkerPara[] _MkrPara;
		private cMonitor _Monitor;
		/// <summary>
		/// Matches the menu text: false while the item reads Pause, which is its text when the
		/// window opens.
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
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.menuRun = new System.Windows.Forms.ToolStripMenuItem();
			this.menuLayout = new System.Windows.Forms.ToolStripMenuItem();
			this.menuLayoutSingle = new System.Windows.Forms.ToolStripMenuItem();
			this.menuLayout1C2R = new System.Windows.Forms.ToolStripMenuItem();
			this.menuLayout2C1R = new System.Windows.Forms.ToolStripMenuItem();
			this.menuLayout2C2R = new System.Windows.Forms.ToolStripMenuItem();
			this.menuMarker = new System.Windows.Forms.ToolStripMenuItem();
			this.menuExportCSV = new System.Windows.Forms.ToolStripMenuItem();
			this.menuPrint = new System.Windows.Forms.ToolStripMenuItem();
			this.menuPrintPreview = new System.Windows.Forms.ToolStripMenuItem();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.AllowMerge = false;
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuRun,
			this.menuLayout,
			this.menuMarker,
			this.menuExportCSV,
			this.menuPrint,
			this.menuPrintPreview});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(800, 24);
			this.menuStrip1.TabIndex = 0;
			// 
			// menuRun
			// 
			this.menuRun.Name = "menuRun";
			this.menuRun.Text = "&Pause";
			this.menuRun.Click += new System.EventHandler(this.menuRun_Click);
			// 
			// menuLayout
			// 
			this.menuLayout.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuLayoutSingle,
			this.menuLayout1C2R,
			this.menuLayout2C1R,
			this.menuLayout2C2R});
			this.menuLayout.Name = "menuLayout";
			this.menuLayout.Text = "&Layout";
			// 
			// menuLayoutSingle
			// 
			this.menuLayoutSingle.Name = "menuLayoutSingle";
			this.menuLayoutSingle.Text = "Single";
			this.menuLayoutSingle.Click += new System.EventHandler(this.menuLayout_Click);
			// 
			// menuLayout1C2R
			// 
			this.menuLayout1C2R.Name = "menuLayout1C2R";
			this.menuLayout1C2R.Text = "1 Column x 2 Rows";
			this.menuLayout1C2R.Click += new System.EventHandler(this.menuLayout_Click);
			// 
			// menuLayout2C1R
			// 
			this.menuLayout2C1R.Name = "menuLayout2C1R";
			this.menuLayout2C1R.Text = "2 Columns x 1 Row";
			this.menuLayout2C1R.Click += new System.EventHandler(this.menuLayout_Click);
			// 
			// menuLayout2C2R
			// 
			this.menuLayout2C2R.Name = "menuLayout2C2R";
			this.menuLayout2C2R.Text = "2 Columns x 2 Rows";
			this.menuLayout2C2R.Click += new System.EventHandler(this.menuLayout_Click);
			// 
			// menuMarker
			// 
			this.menuMarker.Name = "menuMarker";
			this.menuMarker.Text = "&Marker Control...";
			this.menuMarker.Click += new System.EventHandler(this.menuMarker_Click);
			// 
			// menuExportCSV
			// 
			this.menuExportCSV.Name = "menuExportCSV";
			this.menuExportCSV.Text = "&Export CSV";
			this.menuExportCSV.Click += new System.EventHandler(this.menuExportCSV_Click);
			// 
			// menuPrint
			// 
			this.menuPrint.Name = "menuPrint";
			this.menuPrint.Text = "P&rint";
			this.menuPrint.Click += new System.EventHandler(this.menuPrint_Click);
			// 
			// menuPrintPreview
			// 
			this.menuPrintPreview.Name = "menuPrintPreview";
			this.menuPrintPreview.Text = "Print Pre&view";
			this.menuPrintPreview.Click += new System.EventHandler(this.menuPrintPreview_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 200;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// cFrmMonitor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = cMonitor._BGColor;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.menuStrip1);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "cFrmMonitor";
			this.Text = "Monitor";
			this.Load += new System.EventHandler(this.cFrmMonitor_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.cFrmMonitor_FormClosing);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.cFrmMonitor_Paint);
			this.Resize += new System.EventHandler(this.cFrmMonitor_Resize);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cFrmMonitor_MouseMove);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cFrmMonitor_MouseClick);
			this.DoubleClick += new System.EventHandler(this.cFrmMonitor_DoubleClick);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public cFrmMonitor(Form tMDIForm, string tVIDeviceAddress)
		{
			InitializeComponent();

			if (tMDIForm != null)
			{
				MdiParent = tMDIForm;
			}
			Text = "Monitor  " + tVIDeviceAddress;

			// The monitor opens the instrument, reads *IDN? and points the three fields at its own
			// objects. An unreadable *IDN? reply throws; the window then closes on Load.
			try
			{
				_Monitor = new cMonitor(true, tVIDeviceAddress, ref _SpePara, ref _Markers, ref _MkrPara, "");
				_Monitor.GraphGrid = eMonitorGrid.FixedSingle;
			}
			catch
			{
				_Monitor = null;
				MessageBox.Show("Fail to connect to instrument!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// The instrument list added the address before this window opened.
				cInstrument.RemoveIST(tVIDeviceAddress);
			}
		}

		/// <summary>
		/// The monitor first renders into the print spectrum that cFrmMain holds, so the later
		/// print or preview uses the current graph under this window's title.
		/// </summary>
		public void PrintGraph(bool preview)
		{
			_Monitor.Print(ref cFrmMain._Print._PrtSpectrum);
			cFrmMain.PrintMonitor(Text, preview);
		}

		/// <summary>
		/// The panes fill the client area below the menu.
		/// </summary>
		private void SetDisplayRect()
		{
			if (_Monitor == null)
				return;
			// Example: an 800 x 600 client area with a 24-pixel menu gives Y = 24 and a height of
			// 576.
			Rectangle tRect = ClientRectangle;
			tRect.Y += menuStrip1.Height;
			tRect.Height -= menuStrip1.Height;
			// A minimised window has a zero-size client area, so the last good rectangle is kept
			// instead.
			if ((tRect.Width > 0) && (tRect.Height > 0))
			{
				_Monitor.DisplayRect = tRect;
			}
			Invalidate();
		}

		private void cFrmMonitor_Load(object sender, EventArgs e)
		{
			// Null here means the constructor failed to connect, and the window must not stay
			// open.
			if (_Monitor == null)
			{
				// Closing inside Load breaks the MDI window manager under Mono, so it is posted.
				BeginInvoke(new MethodInvoker(Close));
				return;
			}
			SetDisplayRect();
			// The timer starts only after a rectangle is set, so the first ticks paint into a
			// laid-out area.
			timer1.Start();
		}

		private void cFrmMonitor_Resize(object sender, EventArgs e)
		{
			SetDisplayRect();
		}

		private void cFrmMonitor_Paint(object sender, PaintEventArgs e)
		{
			if (_Monitor != null)
			{
				_Monitor.OnPaint(e.Graphics);
			}
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// The communication thread updates the data but raises no event.
			Invalidate();
		}

		private void cFrmMonitor_MouseMove(object sender, MouseEventArgs e)
		{
			_Monitor.OnMouseMove(e);
			Invalidate();
		}

		private void cFrmMonitor_MouseClick(object sender, MouseEventArgs e)
		{
			_Monitor.OnClick();
			_Monitor.CursorMarker(e.Location);
			Invalidate();
		}

		private void cFrmMonitor_DoubleClick(object sender, EventArgs e)
		{
			_Monitor.OnDoubleClick();
			Invalidate();
		}

		private void menuRun_Click(object sender, EventArgs e)
		{
			// Run is only valid after Pause, so the item toggles between the two.
			if (_Paused)
			{
				_Monitor.Run();
				menuRun.Text = "&Pause";
			}
			else
			{
				_Monitor.Pause();
				menuRun.Text = "&Run";
			}
			// The flag flips after the call, so the text always names the next action.
			_Paused = !_Paused;
		}

		private void menuLayout_Click(object sender, EventArgs e)
		{
			// Any other sender, Single included, falls through to the single-pane layout.
			if (sender == menuLayout1C2R)
				_Monitor.GraphGrid = eMonitorGrid.Fixed1C2R;
			else if (sender == menuLayout2C1R)
				_Monitor.GraphGrid = eMonitorGrid.Fixed2C1R;
			else if (sender == menuLayout2C2R)
				_Monitor.GraphGrid = eMonitorGrid.Fixed2C2R;
			else
				_Monitor.GraphGrid = eMonitorGrid.FixedSingle;
			Invalidate();
		}

		private void menuMarker_Click(object sender, EventArgs e)
		{
			// The dialog gets the instrument and marker parameter fields the monitor constructor
			// filled, along with the monitor itself; the repaint after it closes shows any marker
			// change.
			cDlgMarkerControl tDlg = new cDlgMarkerControl(_SpePara, _Monitor, _MkrPara);
			tDlg.ShowDialog(this);
			tDlg.Dispose();
			Invalidate();
		}

		private void menuExportCSV_Click(object sender, EventArgs e)
		{
			_Monitor.ExportDateCSV();
		}

		private void menuPrint_Click(object sender, EventArgs e)
		{
			PrintGraph(false);
		}

		private void menuPrintPreview_Click(object sender, EventArgs e)
		{
			PrintGraph(true);
		}

		private void cFrmMonitor_FormClosing(object sender, FormClosingEventArgs e)
		{
			timer1.Stop();
			// This is null when the connection failed and the close came from Load, so there is
			// nothing to stop.
			if (_Monitor != null)
			{
				// StopThread resumes a paused monitor first, so Dispose can close the sessions
				// and remove the address from the open list.
				_Monitor.StopThread();
				_Monitor.Dispose();
				// Clearing the field makes a Paint that arrives during closing skip the disposed
				// monitor.
				_Monitor = null;
			}
		}
	}
}
