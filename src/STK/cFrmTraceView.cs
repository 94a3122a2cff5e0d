/*
 * Shows a saved trace file in an MDI child window. The constructor builds a cMonitor from the
 * file, which fills the parameter and marker fields, and starts with a single pane. Load fits the
 * panes below the menu and starts a 200 ms repaint timer. Paint and mouse input go to the monitor.
 * The Layout items share one handler that maps the clicked item to a grid. The Marker Control
 * dialog works on the same monitor and marker parameters. Closing stops the timer, disposes the
 * monitor and removes the path from cFileHandle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Trace viewer: shows a saved trace file (.DAT) through cMonitor in file mode.
	/// </summary>
	public class cFrmTraceView : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuStrip menuStrip1;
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
			this.components = new System.ComponentModel.Container();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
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
			this.menuPrint.Text = "&Print";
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
			// cFrmTraceView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = cMonitor._BGColor;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.menuStrip1);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "cFrmTraceView";
			this.Text = "Trace View";
			this.Load += new System.EventHandler(this.cFrmTraceView_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmTraceView_FormClosed);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.cFrmTraceView_Paint);
			this.Resize += new System.EventHandler(this.cFrmTraceView_Resize);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cFrmTraceView_MouseMove);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cFrmTraceView_MouseClick);
			this.DoubleClick += new System.EventHandler(this.cFrmTraceView_DoubleClick);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public cFrmTraceView(Form tMDIForm, string tFilePath, string tSaveTime)
		{
			InitializeComponent();

			if (tMDIForm != null)
			{
				MdiParent = tMDIForm;
			}
			_FilePath = tFilePath;
			// The title is the bare file name, two spaces and the save time, and it is passed on
			// to PrintMonitor when printing.
			Text = Path.GetFileName(tFilePath) + "  " + tSaveTime;

			// The monitor reads the file and points the three fields at its own objects.
			_Monitor = new cMonitor(false, "", ref _SpePara, ref _Markers, ref _MkrPara, tFilePath);
			// This is the same grid the Layout handler picks for "Single".
			_Monitor.GraphGrid = eMonitorGrid.FixedSingle;
		}

		public void PrintGraph(bool preview)
		{
			// The monitor fills the shared print object by ref before PrintMonitor prints or
			// previews it under this window's title.
			_Monitor.Print(ref cFrmMain._Print._PrtSpectrum);
			cFrmMain.PrintMonitor(Text, preview);
		}

		/// <summary>
		/// The panes fill the client area below the menu.
		/// </summary>
		private void SetDisplayRect()
		{
			// Auto-scaling resizes the form before the monitor exists.
			if (null == _Monitor)
			{
				return;
			}
			Rectangle tRect = ClientRectangle;
			// An 800x600 client area with a 24-pixel menu gives panes in (0, 24, 800, 576).
			tRect.Y += menuStrip1.Height;
			tRect.Height -= menuStrip1.Height;
			// A zero-size client area, as when minimized, keeps the previous rectangle.
			if ((tRect.Width > 0) && (tRect.Height > 0))
			{
				_Monitor.DisplayRect = tRect;
			}
			Invalidate();
		}

		private void cFrmTraceView_Load(object sender, EventArgs e)
		{
			SetDisplayRect();
			timer1.Start();
		}

		private void cFrmTraceView_Resize(object sender, EventArgs e)
		{
			SetDisplayRect();
		}

		private void cFrmTraceView_Paint(object sender, PaintEventArgs e)
		{
			_Monitor.OnPaint(e.Graphics);
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Marker changes made from the Marker Control dialog raise no event.
			Invalidate();
		}

		private void cFrmTraceView_MouseMove(object sender, MouseEventArgs e)
		{
			// Nothing is invalidated here; the timer repaint shows any change.
			_Monitor.OnMouseMove(e);
		}

		private void cFrmTraceView_MouseClick(object sender, MouseEventArgs e)
		{
			_Monitor.OnClick();
			// MouseClick supplies the click point in client coordinates, which places the cursor
			// marker after the monitor's general click handling.
			_Monitor.TraceViewCursorMarker(e.Location);
			Invalidate();
		}

		private void cFrmTraceView_DoubleClick(object sender, EventArgs e)
		{
			_Monitor.OnDoubleClick();
			Invalidate();
		}

		private void menuLayout_Click(object sender, EventArgs e)
		{
			// All four items share this handler and are told apart by reference. Any sender other
			// than the three named items, including menuLayoutSingle, selects the single pane.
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
			// The dialog gets the same objects the monitor filled, so its marker edits show on the
			// next repaint.
			cDlgMarkerControl tDlg = new cDlgMarkerControl(_SpePara, _Monitor, _MkrPara, true);
			tDlg.ShowDialog(this);
			// ShowDialog does not dispose the form when it closes, so it is disposed here.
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

		private void cFrmTraceView_FormClosed(object sender, FormClosedEventArgs e)
		{
			// The timer stops first so that no more repaints are requested while the monitor is
			// being disposed.
			timer1.Stop();
			_Monitor.Dispose();
			cFileHandle.RemoveOpenFile(_FilePath);
		}
	}
}
