/*
 * Hosts a live spectrogram display for one instrument address as an MDI child window and forwards
 * the user's input to the cSpecMonitor it owns. The constructor passes three objects to the
 * monitor by reference: the instrument parameters, the spectrogram data and the two markers. The
 * form then reads frame counts and marker state from those objects. On Load the display area is
 * set and a 300 ms timer starts. Each tick refreshes the Run/Pause caption and the scroll bar,
 * then repaints through the monitor's OnPaint. Mouse, wheel, keys and menus act on the monitor. On
 * close the timer stops first, then StopThread runs, then Dispose.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// Live spectrogram monitor of one instrument (MDI child hosting cSpecMonitor).
    /// </summary>
    public class cFrmSpecMonitor : System.Windows.Forms.Form
    {
        /// <summary>
        /// Owns timer1, so disposing it in Dispose also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem runToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem spectrogramToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem traceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bothToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem paletteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem colorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem grayToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem markerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker1ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker1OnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker1PeakAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker1PeakFrameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker1ToFrameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker1ToFreqToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker1ExportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker2OnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker2PeakAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker2PeakFrameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker2ToFrameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker2ToFreqToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem marker2ExportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem autoSaveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem capturePageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportCSVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printPreviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem parametersToolStripMenuItem;
        private System.Windows.Forms.VScrollBar vScrollBar1;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Stays null until the constructor has finished InitializeComponent, which is why Resize
        /// checks it.
        /// </summary>
        private cSpecMonitor _SpecMonitor;
        /// <summary>
        /// Passed by ref to the monitor, so after construction this field refers to whatever object
        /// the monitor assigned.
        /// </summary>
        private cInstrumentPara _SpePara = new cInstrumentPara();
        /// <summary>
        /// Shared with the monitor; frameCount is read here to size the scroll bar, to validate
        /// frame input and to enable marker menu items.
        /// </summary>
        private cSPEPara _Spectrogram = new cSPEPara();
        /// <summary>
        /// Two markers. The index matches the Tag of each marker menu item (0 or 1) and the values
        /// of _ActiveMarker.
        /// </summary>
        private cSPEMarker[] _Markers = new cSPEMarker[2];
        /// <summary>
        /// Kept so the parameters dialog can be built with the same header the monitor was given.
        /// </summary>
        private string _SCPIHeader = "";
        /// <summary>
        /// The form's own copy of the view type, used for menu check marks and the scroll-bar rule.
        /// SetViewType updates it together with the monitor's value.
        /// </summary>
        private eSpecViewType _ViewType = eSpecViewType.SpecAndTrace;
        private ePaletteType _PaletteType = ePaletteType.Color;
        /// <summary>
        /// Also set by every marker menu action, so keyboard moves follow the marker last used from
        /// the menu.
        /// </summary>
        private int _ActiveMarker = 0;      //marker moved by mouse and arrow keys
        /// <summary>
        /// Set only when a left press lands while the active marker is on, and cleared on any
        /// button release.
        /// </summary>
        private bool _Dragging = false;

        /// <summary>
        /// Disposes only the designer container (the timer); the monitor is stopped and disposed in
        /// FormClosed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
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
            this.runToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.spectrogramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.traceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bothToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paletteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.colorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.grayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.markerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker1OnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker1PeakAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker1PeakFrameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker1ToFrameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker1ToFreqToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker1ExportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker2OnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker2PeakAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker2PeakFrameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker2ToFrameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker2ToFreqToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.marker2ExportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoSaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.capturePageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportCSVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.parametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.AllowMerge = false;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.runToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.paletteToolStripMenuItem,
            this.markerToolStripMenuItem,
            this.fileToolStripMenuItem,
            this.parametersToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1100, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // runToolStripMenuItem
            // 
            this.runToolStripMenuItem.Name = "runToolStripMenuItem";
            this.runToolStripMenuItem.Text = "&Pause";
            this.runToolStripMenuItem.Click += new System.EventHandler(this.runToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.spectrogramToolStripMenuItem,
            this.traceToolStripMenuItem,
            this.bothToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Text = "&View";
            this.viewToolStripMenuItem.DropDownOpening += new System.EventHandler(this.menu_DropDownOpening);
            // 
            // spectrogramToolStripMenuItem
            // 
            this.spectrogramToolStripMenuItem.Name = "spectrogramToolStripMenuItem";
            this.spectrogramToolStripMenuItem.Text = "&Spectrogram";
            this.spectrogramToolStripMenuItem.Click += new System.EventHandler(this.spectrogramToolStripMenuItem_Click);
            // 
            // traceToolStripMenuItem
            // 
            this.traceToolStripMenuItem.Name = "traceToolStripMenuItem";
            this.traceToolStripMenuItem.Text = "&Trace";
            this.traceToolStripMenuItem.Click += new System.EventHandler(this.traceToolStripMenuItem_Click);
            // 
            // bothToolStripMenuItem
            // 
            this.bothToolStripMenuItem.Name = "bothToolStripMenuItem";
            this.bothToolStripMenuItem.Text = "&Both";
            this.bothToolStripMenuItem.Click += new System.EventHandler(this.bothToolStripMenuItem_Click);
            // 
            // paletteToolStripMenuItem
            // 
            this.paletteToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.colorToolStripMenuItem,
            this.grayToolStripMenuItem});
            this.paletteToolStripMenuItem.Name = "paletteToolStripMenuItem";
            this.paletteToolStripMenuItem.Text = "Pa&lette";
            this.paletteToolStripMenuItem.DropDownOpening += new System.EventHandler(this.menu_DropDownOpening);
            // 
            // colorToolStripMenuItem
            // 
            this.colorToolStripMenuItem.Name = "colorToolStripMenuItem";
            this.colorToolStripMenuItem.Text = "&Color";
            this.colorToolStripMenuItem.Click += new System.EventHandler(this.colorToolStripMenuItem_Click);
            // 
            // grayToolStripMenuItem
            // 
            this.grayToolStripMenuItem.Name = "grayToolStripMenuItem";
            this.grayToolStripMenuItem.Text = "&Gray";
            this.grayToolStripMenuItem.Click += new System.EventHandler(this.grayToolStripMenuItem_Click);
            // 
            // markerToolStripMenuItem
            // 
            this.markerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.marker1ToolStripMenuItem,
            this.marker2ToolStripMenuItem});
            this.markerToolStripMenuItem.Name = "markerToolStripMenuItem";
            this.markerToolStripMenuItem.Text = "&Marker";
            this.markerToolStripMenuItem.DropDownOpening += new System.EventHandler(this.menu_DropDownOpening);
            // 
            // marker1ToolStripMenuItem
            // 
            this.marker1ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.marker1OnToolStripMenuItem,
            this.marker1PeakAllToolStripMenuItem,
            this.marker1PeakFrameToolStripMenuItem,
            this.marker1ToFrameToolStripMenuItem,
            this.marker1ToFreqToolStripMenuItem,
            this.marker1ExportToolStripMenuItem});
            this.marker1ToolStripMenuItem.Name = "marker1ToolStripMenuItem";
            this.marker1ToolStripMenuItem.Text = "Marker &1";
            // 
            // marker1OnToolStripMenuItem
            // 
            this.marker1OnToolStripMenuItem.Name = "marker1OnToolStripMenuItem";
            this.marker1OnToolStripMenuItem.Tag = 0;
            this.marker1OnToolStripMenuItem.Text = "&On";
            this.marker1OnToolStripMenuItem.Click += new System.EventHandler(this.markerOn_Click);
            // 
            // marker1PeakAllToolStripMenuItem
            // 
            this.marker1PeakAllToolStripMenuItem.Name = "marker1PeakAllToolStripMenuItem";
            this.marker1PeakAllToolStripMenuItem.Tag = 0;
            this.marker1PeakAllToolStripMenuItem.Text = "&Peak (All Frames)";
            this.marker1PeakAllToolStripMenuItem.Click += new System.EventHandler(this.markerPeakAll_Click);
            // 
            // marker1PeakFrameToolStripMenuItem
            // 
            this.marker1PeakFrameToolStripMenuItem.Name = "marker1PeakFrameToolStripMenuItem";
            this.marker1PeakFrameToolStripMenuItem.Tag = 0;
            this.marker1PeakFrameToolStripMenuItem.Text = "Peak (Its &Frame)";
            this.marker1PeakFrameToolStripMenuItem.Click += new System.EventHandler(this.markerPeakFrame_Click);
            // 
            // marker1ToFrameToolStripMenuItem
            // 
            this.marker1ToFrameToolStripMenuItem.Name = "marker1ToFrameToolStripMenuItem";
            this.marker1ToFrameToolStripMenuItem.Tag = 0;
            this.marker1ToFrameToolStripMenuItem.Text = "To F&rame...";
            this.marker1ToFrameToolStripMenuItem.Click += new System.EventHandler(this.markerToFrame_Click);
            // 
            // marker1ToFreqToolStripMenuItem
            // 
            this.marker1ToFreqToolStripMenuItem.Name = "marker1ToFreqToolStripMenuItem";
            this.marker1ToFreqToolStripMenuItem.Tag = 0;
            this.marker1ToFreqToolStripMenuItem.Text = "To Fre&quency...";
            this.marker1ToFreqToolStripMenuItem.Click += new System.EventHandler(this.markerToFreq_Click);
            // 
            // marker1ExportToolStripMenuItem
            // 
            this.marker1ExportToolStripMenuItem.Name = "marker1ExportToolStripMenuItem";
            this.marker1ExportToolStripMenuItem.Tag = 0;
            this.marker1ExportToolStripMenuItem.Text = "&Export Trace to CSV...";
            this.marker1ExportToolStripMenuItem.Click += new System.EventHandler(this.markerExport_Click);
            // 
            // marker2ToolStripMenuItem
            // 
            this.marker2ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.marker2OnToolStripMenuItem,
            this.marker2PeakAllToolStripMenuItem,
            this.marker2PeakFrameToolStripMenuItem,
            this.marker2ToFrameToolStripMenuItem,
            this.marker2ToFreqToolStripMenuItem,
            this.marker2ExportToolStripMenuItem});
            this.marker2ToolStripMenuItem.Name = "marker2ToolStripMenuItem";
            this.marker2ToolStripMenuItem.Text = "Marker &2";
            // 
            // marker2OnToolStripMenuItem
            // 
            this.marker2OnToolStripMenuItem.Name = "marker2OnToolStripMenuItem";
            this.marker2OnToolStripMenuItem.Tag = 1;
            this.marker2OnToolStripMenuItem.Text = "&On";
            this.marker2OnToolStripMenuItem.Click += new System.EventHandler(this.markerOn_Click);
            // 
            // marker2PeakAllToolStripMenuItem
            // 
            this.marker2PeakAllToolStripMenuItem.Name = "marker2PeakAllToolStripMenuItem";
            this.marker2PeakAllToolStripMenuItem.Tag = 1;
            this.marker2PeakAllToolStripMenuItem.Text = "&Peak (All Frames)";
            this.marker2PeakAllToolStripMenuItem.Click += new System.EventHandler(this.markerPeakAll_Click);
            // 
            // marker2PeakFrameToolStripMenuItem
            // 
            this.marker2PeakFrameToolStripMenuItem.Name = "marker2PeakFrameToolStripMenuItem";
            this.marker2PeakFrameToolStripMenuItem.Tag = 1;
            this.marker2PeakFrameToolStripMenuItem.Text = "Peak (Its &Frame)";
            this.marker2PeakFrameToolStripMenuItem.Click += new System.EventHandler(this.markerPeakFrame_Click);
            // 
            // marker2ToFrameToolStripMenuItem
            // 
            this.marker2ToFrameToolStripMenuItem.Name = "marker2ToFrameToolStripMenuItem";
            this.marker2ToFrameToolStripMenuItem.Tag = 1;
            this.marker2ToFrameToolStripMenuItem.Text = "To F&rame...";
            this.marker2ToFrameToolStripMenuItem.Click += new System.EventHandler(this.markerToFrame_Click);
            // 
            // marker2ToFreqToolStripMenuItem
            // 
            this.marker2ToFreqToolStripMenuItem.Name = "marker2ToFreqToolStripMenuItem";
            this.marker2ToFreqToolStripMenuItem.Tag = 1;
            this.marker2ToFreqToolStripMenuItem.Text = "To Fre&quency...";
            this.marker2ToFreqToolStripMenuItem.Click += new System.EventHandler(this.markerToFreq_Click);
            // 
            // marker2ExportToolStripMenuItem
            // 
            this.marker2ExportToolStripMenuItem.Name = "marker2ExportToolStripMenuItem";
            this.marker2ExportToolStripMenuItem.Tag = 1;
            this.marker2ExportToolStripMenuItem.Text = "&Export Trace to CSV...";
            this.marker2ExportToolStripMenuItem.Click += new System.EventHandler(this.markerExport_Click);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem,
            this.autoSaveToolStripMenuItem,
            this.capturePageToolStripMenuItem,
            this.exportCSVToolStripMenuItem,
            this.printToolStripMenuItem,
            this.printPreviewToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            this.fileToolStripMenuItem.DropDownOpening += new System.EventHandler(this.menu_DropDownOpening);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Text = "&Save...";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // autoSaveToolStripMenuItem
            // 
            this.autoSaveToolStripMenuItem.Name = "autoSaveToolStripMenuItem";
            this.autoSaveToolStripMenuItem.Text = "&Auto Save...";
            this.autoSaveToolStripMenuItem.Click += new System.EventHandler(this.autoSaveToolStripMenuItem_Click);
            // 
            // capturePageToolStripMenuItem
            // 
            this.capturePageToolStripMenuItem.Name = "capturePageToolStripMenuItem";
            this.capturePageToolStripMenuItem.Text = "&Capture Page...";
            this.capturePageToolStripMenuItem.Click += new System.EventHandler(this.capturePageToolStripMenuItem_Click);
            // 
            // exportCSVToolStripMenuItem
            // 
            this.exportCSVToolStripMenuItem.Name = "exportCSVToolStripMenuItem";
            this.exportCSVToolStripMenuItem.Text = "&Export CSV...";
            this.exportCSVToolStripMenuItem.Click += new System.EventHandler(this.exportCSVToolStripMenuItem_Click);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Text = "&Print...";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Text = "Print Pre&view...";
            this.printPreviewToolStripMenuItem.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click);
            // 
            // parametersToolStripMenuItem
            // 
            this.parametersToolStripMenuItem.Name = "parametersToolStripMenuItem";
            this.parametersToolStripMenuItem.Text = "Spectrogram Pa&rameters...";
            this.parametersToolStripMenuItem.Click += new System.EventHandler(this.parametersToolStripMenuItem_Click);
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Location = new System.Drawing.Point(0, 24);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(17, 200);
            this.vScrollBar1.TabIndex = 1;
            this.vScrollBar1.TabStop = false;
            this.vScrollBar1.Visible = false;
            this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
            // 
            // timer1
            // 
            this.timer1.Interval = 300;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // cFrmSpecMonitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = cSpecMonitor._BGColor;
            this.ClientSize = new System.Drawing.Size(1100, 700);
            this.Controls.Add(this.vScrollBar1);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(1000, 640);
            this.Name = "cFrmSpecMonitor";
            this.Text = "Spectrogram Monitor";
            this.Load += new System.EventHandler(this.cFrmSpecMonitor_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.cFrmSpecMonitor_FormClosed);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.cFrmSpecMonitor_Paint);
            this.Resize += new System.EventHandler(this.cFrmSpecMonitor_Resize);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cFrmSpecMonitor_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cFrmSpecMonitor_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cFrmSpecMonitor_MouseUp);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.cFrmSpecMonitor_MouseWheel);
            this.Click += new System.EventHandler(this.cFrmSpecMonitor_Click);
            this.DoubleClick += new System.EventHandler(this.cFrmSpecMonitor_DoubleClick);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Opens the monitor on the instrument at tAddress. tSCPIHeader is ":MEAS:SPEC:" or
        /// ":XDSL:". The monitor removes the address from the open list when it is disposed.
        /// </summary>
        public cFrmSpecMonitor(Form tMDIForm, string tAddress, string tSCPIHeader)
        {
            InitializeComponent();

            // The form becomes a child of the given MDI window.
            MdiParent = tMDIForm;
            _SCPIHeader = tSCPIHeader;
            Text = "Spectrogram Monitor - " + tAddress;

            // The monitor points the three fields at its own live objects.
            _SpecMonitor = new cSpecMonitor(true, tAddress, ref _SpePara, ref _Spectrogram, ref _Markers, "", tSCPIHeader);
            // The monitor and its graph start with different view types until one is set.
            _SpecMonitor.ViewType = _ViewType;
            _SpecMonitor.PaletteType = _PaletteType;
        }

        private void ExportCSV()
        {
            // The comm lock keeps the frame list still while it is written.
            bool tLocked = _SpecMonitor.TryMonitorComm();
            // Runs whether or not the lock was obtained.
            _SpecMonitor.ExportDateCSV();
            // The lock is released only when TryMonitorComm reported taking it, which keeps each
            // Exit paired with a successful Try.
            if (tLocked)
            {
                _SpecMonitor.ExitMonitorComm();
            }
        }

        /// <summary>
        /// The monitor draws into the shared print object in cFrmMain. cFrmMain then prints it
        /// under this window's title, showing a preview first when preview is true.
        /// </summary>
        public void PrintGraph(bool preview)
        {
            _SpecMonitor.Print(ref cFrmMain._Print._PrtSpectrum);
            cFrmMain.PrintMonitor(Text, preview);
        }

        /// <summary>
        /// Gives the monitor the client area below the menu strip. Example: a 1100x700 client area
        /// with a 24-pixel menu yields the rectangle (0, 24, 1100, 676).
        /// </summary>
        private void SetDisplayRect()
        {
            Rectangle tRect = ClientRectangle;
            tRect.Y += menuStrip1.Height;
            tRect.Height -= menuStrip1.Height;
            // A minimized window has an empty client area. The update is skipped so the monitor
            // keeps its last usable rectangle.
            if ((tRect.Width > 0) && (tRect.Height > 0))
            {
                _SpecMonitor.DisplayRect = tRect;
            }
            // Repaints even when the rectangle was not changed.
            Invalidate();
        }

        /// <summary>
        /// Shows the scroll bar beside the waterfall once the frames no longer fit in it (one
        /// pixel row per frame), and keeps it on the last displayed frame.
        /// </summary>
        private void AdjustScrollBar()
        {
            Rectangle tSpecRect = _SpecMonitor.SpecRect;
            // The bar is never shown in trace-only view, nor when the waterfall has no height.
            bool tShow = (_ViewType != eSpecViewType.TraceOnly) && (tSpecRect.Height > 0) && (_Spectrogram.frameCount > tSpecRect.Height);
            if (tShow != vScrollBar1.Visible)
            {
                vScrollBar1.Visible = tShow;
                // The monitor is told about the bar as well, so its state matches the control's
                // visibility.
                _SpecMonitor.ScrollBarVisible = tShow;
            }
            if (!tShow)
            {
                return;
            }
            // Places the bar 3 pixels right of the waterfall, with the same top and height.
            vScrollBar1.Bounds = new Rectangle(tSpecRect.Right + 3, tSpecRect.Top, vScrollBar1.Width, tSpecRect.Height);
            // The value is the last displayed frame; a full window of frames lies below the
            // first value, and the thumb is one window high.
            int tLast = _Spectrogram.frameCount - 1;
            // Worked example: height 200 and 500 frames give tLast 499, tMin 199, Maximum 698 and
            // LargeChange 200. The highest value scrolling can reach is Maximum - LargeChange + 1
            // = 499, the newest frame.
            int tMin = tSpecRect.Height - 1;
            // WinForms pushes Minimum down when Maximum is set below it, and pushes Maximum up
            // when Minimum is set above it. Dropping Minimum to 0 first lets both limits land on
            // the intended values whatever the previous range was.
            vScrollBar1.Minimum = 0;
            vScrollBar1.Maximum = tLast + tSpecRect.Height - 1;
            vScrollBar1.Minimum = tMin;
            vScrollBar1.LargeChange = tSpecRect.Height;
            // Value must lie inside Minimum..Maximum or the setter throws. Clamping to tMin..tLast
            // keeps it valid; tMin is below tLast because the bar only shows when frameCount
            // exceeds the height.
            vScrollBar1.Value = Math.Max(tMin, Math.Min(_SpecMonitor.LastDispFrameIndex, tLast));
        }

        private void cFrmSpecMonitor_Load(object sender, EventArgs e)
        {
            SetDisplayRect();
            // The timer starts only after the monitor has a display rectangle to paint into.
            timer1.Start();
        }

        private void cFrmSpecMonitor_Resize(object sender, EventArgs e)
        {
            // Auto-scaling in InitializeComponent resizes the form before the monitor exists.
            if (null == _SpecMonitor)
            {
                return;
            }
            SetDisplayRect();
        }

        private void cFrmSpecMonitor_Paint(object sender, PaintEventArgs e)
        {
            // All drawing is done by the monitor on the form's own double-buffered surface.
            _SpecMonitor.OnPaint(e.Graphics);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The monitor threads raise no event, so the window is redrawn on a timer.
            runToolStripMenuItem.Text = _SpecMonitor.SpecRunFlag ? "&Pause" : "&Run";
            // frameCount grows while the monitor runs, so the scroll range is recomputed on every
            // tick.
            AdjustScrollBar();
            Invalidate();
        }

        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            // Given the range set in AdjustScrollBar, NewValue is the index of the last frame to
            // show.
            _SpecMonitor.LastDispFrameIndex = e.NewValue;
            Invalidate();
        }

        private void cFrmSpecMonitor_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stopped first so no tick reaches the monitor while it is being torn down.
            timer1.Stop();
            // StopThread resumes a paused monitor first; Dispose alone fails on paused threads
            // and would leave the instrument open.
            _SpecMonitor.StopThread();
            _SpecMonitor.Dispose();
        }

        #region Mouse and keys
        private void cFrmSpecMonitor_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            // A click on a marker symbol makes that marker the one to move.
            Point[] tSpecPoints = _SpecMonitor.SpecMarkerPoint;
            Point[] tTracePoints = _SpecMonitor.TraceMarkerPoint;
            // Marker 0 is tested before marker 1, so where the symbols overlap, marker 0 is
            // picked. A symbol counts in either the waterfall or the trace.
            for (int i = 0; i < _Markers.Length; i++)
            {
                if (1 == _Markers[i].stateFlag && (NearSymbol(tSpecPoints[i], e.Location) || NearSymbol(tTracePoints[i], e.Location)))
                {
                    _ActiveMarker = i;
                    break;
                }
            }
            // When no symbol was hit, the current active marker is still moved to the click point,
            // provided it is on.
            if (1 == _Markers[_ActiveMarker].stateFlag)
            {
                _SpecMonitor.CursorMarker(_ActiveMarker, e.Location);
                _Dragging = true;
                Invalidate();
            }
        }

        /// <summary>
        /// The symbol is a triangle above its tip.
        /// </summary>
        private bool NearSymbol(Point tTip, Point tLocation)
        {
            // Example: for a tip at (100, 50), points with X from 94 to 106 and Y from 38 to 52
            // count as a hit.
            return Math.Abs(tLocation.X - tTip.X) <= 6 && tLocation.Y >= tTip.Y - 12 && tLocation.Y <= tTip.Y + 2;
        }

        private void cFrmSpecMonitor_MouseMove(object sender, MouseEventArgs e)
        {
            // The monitor sees every move, not only moves during a drag.
            _SpecMonitor.OnMouseMove(e);
            if (_Dragging && e.Button == MouseButtons.Left)
            {
                // The button is rechecked because a release outside the window may not clear
                // _Dragging.
                _SpecMonitor.CursorMarker(_ActiveMarker, e.Location);
                Invalidate();
            }
        }

        private void cFrmSpecMonitor_MouseUp(object sender, MouseEventArgs e)
        {
            // Any button release ends the drag.
            _Dragging = false;
        }

        private void cFrmSpecMonitor_MouseWheel(object sender, MouseEventArgs e)
        {
            // Up shows older frames.
            _SpecMonitor.SpecMouseWheel(e.Delta > 0 ? eSpecView.Up : eSpecView.Down);
            Invalidate();
        }

        private void cFrmSpecMonitor_Click(object sender, EventArgs e)
        {
            _SpecMonitor.OnClick();
            Invalidate();
        }

        private void cFrmSpecMonitor_DoubleClick(object sender, EventArgs e)
        {
            _SpecMonitor.OnDoubleClick();
            Invalidate();
        }

        /// <summary>
        /// Up, Down, PgUp, PgDn, Home and End scroll the waterfall (Up shows older frames, End the
        /// newest); Left and Right move the active marker one point.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Handled here, before any focused control sees the key. Handled keys return true and
            // are not passed on.
            switch (keyData)
            {
                case Keys.Up: _SpecMonitor.SpecView = eSpecView.Up; break;
                case Keys.Down: _SpecMonitor.SpecView = eSpecView.Down; break;
                case Keys.PageUp: _SpecMonitor.SpecView = eSpecView.PageUp; break;
                case Keys.PageDown: _SpecMonitor.SpecView = eSpecView.PageDown; break;
                case Keys.Home: _SpecMonitor.SpecView = eSpecView.Home; break;
                case Keys.End: _SpecMonitor.SpecView = eSpecView.End; break;
                // No range check or stateFlag check is made here; the index one below or above the
                // current xindex goes straight to the monitor.
                case Keys.Left: _SpecMonitor.SetMarkFreqXindex(_ActiveMarker, _Markers[_ActiveMarker].xindex - 1); break;
                case Keys.Right: _SpecMonitor.SetMarkFreqXindex(_ActiveMarker, _Markers[_ActiveMarker].xindex + 1); break;
                default: return base.ProcessCmdKey(ref msg, keyData);
            }
            Invalidate();
            return true;
        }
        #endregion

        #region Menus
        private void menu_DropDownOpening(object sender, EventArgs e)
        {
            // Shared by the View, Palette, Marker and File menus. All check and enabled states are
            // rebuilt whenever any of them opens.
            spectrogramToolStripMenuItem.Checked = (_ViewType == eSpecViewType.SpecOnly);
            traceToolStripMenuItem.Checked = (_ViewType == eSpecViewType.TraceOnly);
            bothToolStripMenuItem.Checked = (_ViewType == eSpecViewType.SpecAndTrace);
            colorToolStripMenuItem.Checked = (_PaletteType == ePaletteType.Color);
            grayToolStripMenuItem.Checked = (_PaletteType == ePaletteType.Gray);
            autoSaveToolStripMenuItem.Checked = _SpecMonitor.AutoSaveFlag;
            SetMarkerItems(0, marker1OnToolStripMenuItem, marker1PeakAllToolStripMenuItem, marker1PeakFrameToolStripMenuItem, marker1ToFrameToolStripMenuItem, marker1ToFreqToolStripMenuItem, marker1ExportToolStripMenuItem);
            SetMarkerItems(1, marker2OnToolStripMenuItem, marker2PeakAllToolStripMenuItem, marker2PeakFrameToolStripMenuItem, marker2ToFrameToolStripMenuItem, marker2ToFreqToolStripMenuItem, marker2ExportToolStripMenuItem);
        }

        /// <summary>
        /// A marker's actions need the marker on and a frame under it.
        /// </summary>
        private void SetMarkerItems(int tMarkerIndex, ToolStripMenuItem tOn, params ToolStripMenuItem[] tActions)
        {
            tOn.Checked = (1 == _Markers[tMarkerIndex].stateFlag);
            // Example: with marker 1 on but frameCount 0, its On item is checked and its five
            // action items are disabled.
            bool tEnabled = tOn.Checked && (_Spectrogram.frameCount > 0);
            foreach (ToolStripMenuItem tItem in tActions)
            {
                tItem.Enabled = tEnabled;
            }
        }

        private void runToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_SpecMonitor.SpecRunFlag)
            {
                // Either way, the caption is updated at once below rather than waiting for the
                // next timer tick.
                _SpecMonitor.Pause();
            }
            else
            {
                _SpecMonitor.Run();
            }
            runToolStripMenuItem.Text = _SpecMonitor.SpecRunFlag ? "&Pause" : "&Run";
        }

        private void SetViewType(eSpecViewType tViewType)
        {
            _ViewType = tViewType;
            _SpecMonitor.ViewType = _ViewType;
            // The view type decides whether the scroll bar may show, so it is recomputed straight
            // away.
            AdjustScrollBar();
            Invalidate();
        }

        private void spectrogramToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetViewType(eSpecViewType.SpecOnly);
        }

        private void traceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetViewType(eSpecViewType.TraceOnly);
        }

        private void bothToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetViewType(eSpecViewType.SpecAndTrace);
        }

        private void colorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _PaletteType = ePaletteType.Color;
            _SpecMonitor.PaletteType = _PaletteType;
            Invalidate();
        }

        private void grayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _PaletteType = ePaletteType.Gray;
            _SpecMonitor.PaletteType = _PaletteType;
            Invalidate();
        }

        private void markerOn_Click(object sender, EventArgs e)
        {
            // The Tags were set to boxed ints 0 and 1 in InitializeComponent, which makes this
            // unboxing cast valid.
            int tIndex = (int)((ToolStripItem)sender).Tag;
            _ActiveMarker = tIndex;
            // Toggles the marker: a stateFlag of 1 becomes 0, and any other value becomes 1.
            _SpecMonitor.SetMarkState(tIndex, (byte)(1 == _Markers[tIndex].stateFlag ? 0 : 1));
            Invalidate();
        }

        private void markerPeakAll_Click(object sender, EventArgs e)
        {
            int tIndex = (int)((ToolStripItem)sender).Tag;
            _ActiveMarker = tIndex;
            _SpecMonitor.SetMarkSpecPeak(tIndex);
            Invalidate();
        }

        private void markerPeakFrame_Click(object sender, EventArgs e)
        {
            int tIndex = (int)((ToolStripItem)sender).Tag;
            _ActiveMarker = tIndex;
            _SpecMonitor.SetMarkTracePeak(tIndex);
            Invalidate();
        }

        private void markerToFrame_Click(object sender, EventArgs e)
        {
            int tIndex = (int)((ToolStripItem)sender).Tag;
            _ActiveMarker = tIndex;
            // Frame numbers are shown from 1.
            string tValue = InputValue("Marker " + (tIndex + 1).ToString() + " Frame Number", (_Markers[tIndex].frameNum + 1).ToString());
            if (null == tValue)
            {
                return;
            }
            int tFrame;
            // Example: with 50 frames, "50" is accepted and sent as index 49; "0", "51" and
            // non-numbers bring up the warning instead.
            if (!int.TryParse(tValue, out tFrame) || tFrame < 1 || tFrame > _Spectrogram.frameCount)
            {
                MessageBox.Show("The frame number must be from 1 to " + _Spectrogram.frameCount.ToString() + ".", "Warning");
                return;
            }
            _SpecMonitor.SetMarkFrame(tIndex, tFrame - 1);
            Invalidate();
        }

        private void markerToFreq_Click(object sender, EventArgs e)
        {
            int tIndex = (int)((ToolStripItem)sender).Tag;
            _ActiveMarker = tIndex;
            // The current frequency is shown rounded to whole Hz using the invariant culture.
            string tValue = InputValue("Marker " + (tIndex + 1).ToString() + " Frequency (Hz)", _Markers[tIndex].freq.ToString("0", CultureInfo.InvariantCulture));
            if (null == tValue)
            {
                return;
            }
            double tFreq;
            // The invariant culture means "1e9" and "1000000000" parse, while a comma decimal
            // separator does not. No range check is made here.
            if (!double.TryParse(tValue, NumberStyles.Float, CultureInfo.InvariantCulture, out tFreq))
            {
                MessageBox.Show("The frequency must be a number in Hz.", "Warning");
                return;
            }
            _SpecMonitor.SetMarkFreq(tIndex, tFreq);
            Invalidate();
        }

        private void markerExport_Click(object sender, EventArgs e)
        {
            int tIndex = (int)((ToolStripItem)sender).Tag;
            _ActiveMarker = tIndex;
            string tFileName = "";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "CSV Text (*.CSV)|*.CSV";
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                tFileName = saveFileDialog.FileName;
            }
            saveFileDialog.Dispose();
            // An empty name means the save dialog was cancelled.
            if ("" == tFileName)
            {
                return;
            }
            // Yes exports with the header, No without it, and Cancel stops the export.
            DialogResult tResult = MessageBox.Show("Do you need export head information into the CSV file?", "Notice", MessageBoxButtons.YesNoCancel);
            if (DialogResult.Cancel == tResult)
            {
                return;
            }
            // The CSV is written for the chosen marker's trace to the selected file.
            _SpecMonitor.CaptureMarkerTrace(tIndex, tFileName, DialogResult.Yes == tResult);
        }

        /// <summary>
        /// Asks for one value in a small dialog; null when it is closed without Set.
        /// </summary>
        private string InputValue(string tTitle, string tValue)
        {
            // A throwaway dialog with one text box and a Set button, opened at the mouse position.
            Form tDlg = new Form();
            TextBox tTextBox = new TextBox();
            Button tButton = new Button();
            tTextBox.Location = new Point(7, 6);
            tTextBox.Size = new Size(200, 22);
            tTextBox.Text = tValue;
            tButton.Location = new Point(72, 36);
            tButton.Size = new Size(65, 23);
            tButton.Text = "&Set";
            tButton.DialogResult = DialogResult.OK;
            tDlg.ClientSize = new Size(214, 66);
            tDlg.Controls.Add(tTextBox);
            tDlg.Controls.Add(tButton);
            tDlg.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            tDlg.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            tDlg.ShowIcon = false;
            tDlg.ShowInTaskbar = false;
            tDlg.StartPosition = FormStartPosition.Manual;
            tDlg.Location = Cursor.Position;
            tDlg.Text = tTitle;
            // Enter acts as Set and Esc closes.
            tDlg.AcceptButton = tButton;
            tDlg.KeyPreview = true;
            // Closing with Esc leaves the dialog result as Cancel, so the method returns null.
            tDlg.KeyDown += delegate(object s, KeyEventArgs k) { if (k.KeyCode == Keys.Escape) tDlg.Close(); };
            string tResult = null;
            if (tDlg.ShowDialog(this) == DialogResult.OK)
            {
                // Surrounding spaces are removed before the caller parses the text.
                tResult = tTextBox.Text.Trim();
            }
            tDlg.Dispose();
            return tResult;
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog edits the monitor's save settings; it opens at the mouse position.
            cFrmSaveFile tSaveFile = new cFrmSaveFile(_SpecMonitor, _SpecMonitor.SaveFilePara);
            tSaveFile.Left = Cursor.Position.X;
            tSaveFile.Top = Cursor.Position.Y;
            tSaveFile.ShowDialog();
            tSaveFile.Dispose();
        }

        private void autoSaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFrmSaveFile tSaveFile = new cFrmSaveFile(_SpecMonitor, _SpecMonitor.SaveFilePara);
            // The same dialog as Save, opened on its auto-save page. The form repaints after it
            // closes, which the plain Save path does not do.
            tSaveFile.SetToAutoSavePage();
            tSaveFile.Left = Cursor.Position.X;
            tSaveFile.Top = Cursor.Position.Y;
            tSaveFile.ShowDialog();
            tSaveFile.Dispose();
            Invalidate();
        }

        private void capturePageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The comm lock keeps the page still while it is captured.
            bool tLocked = _SpecMonitor.TryMonitorComm();
            _SpecMonitor.CapturePage();
            // As in ExportCSV, the lock is released only if it was taken; the capture runs either
            // way.
            if (tLocked)
            {
                _SpecMonitor.ExitMonitorComm();
            }
        }

        private void exportCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExportCSV();
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PrintGraph(false);
        }

        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PrintGraph(true);
        }

        private void parametersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog queues its commands through the monitor.
            cSpectrogramPara tSpectrogramPara = new cSpectrogramPara(_SpecMonitor, null, _Spectrogram, _SCPIHeader);
            tSpectrogramPara.Left = Cursor.Position.X;
            tSpectrogramPara.Top = Cursor.Position.Y;
            // Modal, so the form's menus and keys are blocked until the dialog closes; the timer
            // keeps repainting.
            tSpectrogramPara.ShowDialog();
            tSpectrogramPara.Dispose();
        }
        #endregion
    }
}
