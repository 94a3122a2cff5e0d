/*
 * Hosts the application's MDI child windows and routes each menu command to cFileHandle, to
 * _Instrument or to the shared print object. The constructor first sets cSystem._ApplicatinPath,
 * because the layout file path is built from it. It then creates the file handler, the instrument
 * object and the static _Print, and loads the saved page layout into _Print. File items open,
 * create, save or convert files by file type; Save and Save As act on the active child. Print and
 * preview dispatch on the active child's type. Each Instrument item asks _Instrument to connect
 * for one kind of window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
    /// <summary>
    /// The MDI main window: file, instrument and window menus. It owns the application-wide printer.
    /// </summary>
    public class cFrmMain : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openDATToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openSPEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openJPGToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openMSKToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openANTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openSTDToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newMSKToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newANTToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newSTDToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exportCSVToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem esaToLimToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem limToEsaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem combineSPEToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem pageSetupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pageLayoutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printPreviewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem instrumentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem monitorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem specMonitorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scpiDebugToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem upgradeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cascadeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tileToolStripMenuItem;

        /// <summary>
        /// Static so that the static PrintMonitor can reach it. It is assigned in the constructor,
        /// so it stays null until the main window has been built.
        /// </summary>
        public static cPrint _Print;
        private cInstrument _Instrument;
        /// <summary>
        /// Built once from the application folder. It is read at start-up and written again each
        /// time the Page Layout dialog closes.
        /// </summary>
        private string _LayoutPath;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openDATToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openSPEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openJPGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openMSKToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openANTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openSTDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newMSKToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newANTToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newSTDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exportCSVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.esaToLimToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.limToEsaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.combineSPEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.pageSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pageLayoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.instrumentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.monitorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.specMonitorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scpiDebugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.upgradeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cascadeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.instrumentToolStripMenuItem,
            this.windowToolStripMenuItem});
            this.menuStrip1.MdiWindowListItem = this.windowToolStripMenuItem;
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.newToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.toolStripSeparator1,
            this.exportCSVToolStripMenuItem,
            this.esaToLimToolStripMenuItem,
            this.limToEsaToolStripMenuItem,
            this.combineSPEToolStripMenuItem,
            this.toolStripSeparator2,
            this.pageSetupToolStripMenuItem,
            this.pageLayoutToolStripMenuItem,
            this.printPreviewToolStripMenuItem,
            this.printToolStripMenuItem,
            this.toolStripSeparator3,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openDATToolStripMenuItem,
            this.openSPEToolStripMenuItem,
            this.openJPGToolStripMenuItem,
            this.openMSKToolStripMenuItem,
            this.openANTToolStripMenuItem,
            this.openSTDToolStripMenuItem});
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "&Open";
            // 
            // openDATToolStripMenuItem
            // 
            this.openDATToolStripMenuItem.Name = "openDATToolStripMenuItem";
            this.openDATToolStripMenuItem.Text = "&Trace (*.DAT)...";
            this.openDATToolStripMenuItem.Click += new System.EventHandler(this.openDATToolStripMenuItem_Click);
            // 
            // openSPEToolStripMenuItem
            // 
            this.openSPEToolStripMenuItem.Name = "openSPEToolStripMenuItem";
            this.openSPEToolStripMenuItem.Text = "&Spectrogram (*.SPE)...";
            this.openSPEToolStripMenuItem.Click += new System.EventHandler(this.openSPEToolStripMenuItem_Click);
            // 
            // openJPGToolStripMenuItem
            // 
            this.openJPGToolStripMenuItem.Name = "openJPGToolStripMenuItem";
            this.openJPGToolStripMenuItem.Text = "&Picture (*.JPG)...";
            this.openJPGToolStripMenuItem.Click += new System.EventHandler(this.openJPGToolStripMenuItem_Click);
            // 
            // openMSKToolStripMenuItem
            // 
            this.openMSKToolStripMenuItem.Name = "openMSKToolStripMenuItem";
            this.openMSKToolStripMenuItem.Text = "&Limit (*.LIM, *.MSK)...";
            this.openMSKToolStripMenuItem.Click += new System.EventHandler(this.openMSKToolStripMenuItem_Click);
            // 
            // openANTToolStripMenuItem
            // 
            this.openANTToolStripMenuItem.Name = "openANTToolStripMenuItem";
            this.openANTToolStripMenuItem.Text = "&Antenna (*.ANT)...";
            this.openANTToolStripMenuItem.Click += new System.EventHandler(this.openANTToolStripMenuItem_Click);
            // 
            // openSTDToolStripMenuItem
            // 
            this.openSTDToolStripMenuItem.Name = "openSTDToolStripMenuItem";
            this.openSTDToolStripMenuItem.Text = "ST&D (*.STD)...";
            this.openSTDToolStripMenuItem.Click += new System.EventHandler(this.openSTDToolStripMenuItem_Click);
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newMSKToolStripMenuItem,
            this.newANTToolStripMenuItem,
            this.newSTDToolStripMenuItem});
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Text = "&New";
            // 
            // newMSKToolStripMenuItem
            // 
            this.newMSKToolStripMenuItem.Name = "newMSKToolStripMenuItem";
            this.newMSKToolStripMenuItem.Text = "&Limit";
            this.newMSKToolStripMenuItem.Click += new System.EventHandler(this.newMSKToolStripMenuItem_Click);
            // 
            // newANTToolStripMenuItem
            // 
            this.newANTToolStripMenuItem.Name = "newANTToolStripMenuItem";
            this.newANTToolStripMenuItem.Text = "&Antenna";
            this.newANTToolStripMenuItem.Click += new System.EventHandler(this.newANTToolStripMenuItem_Click);
            // 
            // newSTDToolStripMenuItem
            // 
            this.newSTDToolStripMenuItem.Name = "newSTDToolStripMenuItem";
            this.newSTDToolStripMenuItem.Text = "ST&D";
            this.newSTDToolStripMenuItem.Click += new System.EventHandler(this.newSTDToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Text = "Save &As...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // exportCSVToolStripMenuItem
            // 
            this.exportCSVToolStripMenuItem.Name = "exportCSVToolStripMenuItem";
            this.exportCSVToolStripMenuItem.Text = "&Export to CSV...";
            this.exportCSVToolStripMenuItem.Click += new System.EventHandler(this.exportCSVToolStripMenuItem_Click);
            // 
            // esaToLimToolStripMenuItem
            // 
            this.esaToLimToolStripMenuItem.Name = "esaToLimToolStripMenuItem";
            this.esaToLimToolStripMenuItem.Text = "ESA Limit to &Instrument Limit...";
            this.esaToLimToolStripMenuItem.Click += new System.EventHandler(this.esaToLimToolStripMenuItem_Click);
            // 
            // limToEsaToolStripMenuItem
            // 
            this.limToEsaToolStripMenuItem.Name = "limToEsaToolStripMenuItem";
            this.limToEsaToolStripMenuItem.Text = "Instrument Limit to ES&A Limit...";
            this.limToEsaToolStripMenuItem.Click += new System.EventHandler(this.limToEsaToolStripMenuItem_Click);
            // 
            // combineSPEToolStripMenuItem
            // 
            this.combineSPEToolStripMenuItem.Name = "combineSPEToolStripMenuItem";
            this.combineSPEToolStripMenuItem.Text = "&Combine SPE Files...";
            this.combineSPEToolStripMenuItem.Click += new System.EventHandler(this.combineSPEToolStripMenuItem_Click);
            // 
            // pageSetupToolStripMenuItem
            // 
            this.pageSetupToolStripMenuItem.Name = "pageSetupToolStripMenuItem";
            this.pageSetupToolStripMenuItem.Text = "Page Set&up...";
            this.pageSetupToolStripMenuItem.Click += new System.EventHandler(this.pageSetupToolStripMenuItem_Click);
            // 
            // pageLayoutToolStripMenuItem
            // 
            this.pageLayoutToolStripMenuItem.Name = "pageLayoutToolStripMenuItem";
            this.pageLayoutToolStripMenuItem.Text = "Page &Layout...";
            this.pageLayoutToolStripMenuItem.Click += new System.EventHandler(this.pageLayoutToolStripMenuItem_Click);
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Text = "Print Pre&view...";
            this.printPreviewToolStripMenuItem.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Text = "&Print...";
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // instrumentToolStripMenuItem
            // 
            this.instrumentToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.monitorToolStripMenuItem,
            this.specMonitorToolStripMenuItem,
            this.fileManagerToolStripMenuItem,
            this.scpiDebugToolStripMenuItem,
            this.upgradeToolStripMenuItem});
            this.instrumentToolStripMenuItem.Name = "instrumentToolStripMenuItem";
            this.instrumentToolStripMenuItem.Text = "&Instrument";
            // 
            // monitorToolStripMenuItem
            // 
            this.monitorToolStripMenuItem.Name = "monitorToolStripMenuItem";
            this.monitorToolStripMenuItem.Text = "&Monitor...";
            this.monitorToolStripMenuItem.Click += new System.EventHandler(this.monitorToolStripMenuItem_Click);
            // 
            // specMonitorToolStripMenuItem
            // 
            this.specMonitorToolStripMenuItem.Name = "specMonitorToolStripMenuItem";
            this.specMonitorToolStripMenuItem.Text = "&Spectrogram Monitor...";
            this.specMonitorToolStripMenuItem.Click += new System.EventHandler(this.specMonitorToolStripMenuItem_Click);
            // 
            // fileManagerToolStripMenuItem
            // 
            this.fileManagerToolStripMenuItem.Name = "fileManagerToolStripMenuItem";
            this.fileManagerToolStripMenuItem.Text = "&File Manager...";
            this.fileManagerToolStripMenuItem.Click += new System.EventHandler(this.fileManagerToolStripMenuItem_Click);
            // 
            // scpiDebugToolStripMenuItem
            // 
            this.scpiDebugToolStripMenuItem.Name = "scpiDebugToolStripMenuItem";
            this.scpiDebugToolStripMenuItem.Text = "SCPI &Debug...";
            this.scpiDebugToolStripMenuItem.Click += new System.EventHandler(this.scpiDebugToolStripMenuItem_Click);
            // 
            // upgradeToolStripMenuItem
            // 
            this.upgradeToolStripMenuItem.Name = "upgradeToolStripMenuItem";
            this.upgradeToolStripMenuItem.Text = "&Upgrade...";
            this.upgradeToolStripMenuItem.Click += new System.EventHandler(this.upgradeToolStripMenuItem_Click);
            // 
            // windowToolStripMenuItem
            // 
            this.windowToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cascadeToolStripMenuItem,
            this.tileToolStripMenuItem});
            this.windowToolStripMenuItem.Name = "windowToolStripMenuItem";
            this.windowToolStripMenuItem.Text = "&Window";
            // 
            // cascadeToolStripMenuItem
            // 
            this.cascadeToolStripMenuItem.Name = "cascadeToolStripMenuItem";
            this.cascadeToolStripMenuItem.Text = "&Cascade";
            this.cascadeToolStripMenuItem.Click += new System.EventHandler(this.cascadeToolStripMenuItem_Click);
            // 
            // tileToolStripMenuItem
            // 
            this.tileToolStripMenuItem.Name = "tileToolStripMenuItem";
            this.tileToolStripMenuItem.Text = "&Tile";
            this.tileToolStripMenuItem.Click += new System.EventHandler(this.tileToolStripMenuItem_Click);
            // 
            // cFrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.menuStrip1);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "cFrmMain";
            this.Text = "Spectrum Analyzer PC Software";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public cFrmMain()
        {
            InitializeComponent();

            // The folder of the running assembly; it must be set before _LayoutPath is combined
            // from it.
            cSystem._ApplicatinPath = Path.GetDirectoryName(typeof(cFrmMain).Assembly.Location);
            // The new object is not kept here; this form is passed to its constructor.
            new cFileHandle(this);
            _Instrument = new cInstrument(this);
            _Print = new cPrint();
            _LayoutPath = Path.Combine(cSystem._ApplicatinPath, "PageLayout.lay");
            // The layout is loaded only after _Print exists, because _Print is passed by ref and
            // the result is stored in its PageLayout.
            _Print.PageLayout = cFileHandle.LoadLayoutFile(_LayoutPath, ref _Print);
        }

        /// <summary>
        /// Prints or previews what a window's monitor has handed to _Print._PrtSpectrum.
        /// </summary>
        public static void PrintMonitor(string tDocName, bool tPreview)
        {
            // These three preparation calls run in this order before either dialog opens. Only the
            // preview dialog is given the document name.
            _Print.GetMarkerInf();
            _Print.AdjustPageSetting();
            _Print.AccountPageNum();
            if (tPreview)
                _Print.ShowPrintPreviewDialog(tDocName);
            else
                _Print.ShowPrintDialog();
        }

        /// <summary>
        /// Prints or previews the active monitor or viewer window.
        /// </summary>
        private void PrintActiveWindow(bool tPreview)
        {
            // A null ActiveMdiChild fails every type test, as does an editor window. In either
            // case, Print and Print Preview do nothing.
            Form tChild = ActiveMdiChild;
            if (tChild is cFrmMonitor)
                ((cFrmMonitor)tChild).PrintGraph(tPreview);
            else if (tChild is cFrmSpecMonitor)
                ((cFrmSpecMonitor)tChild).PrintGraph(tPreview);
            else if (tChild is cFrmTraceView)
                ((cFrmTraceView)tChild).PrintGraph(tPreview);
            else if (tChild is cFrmSpecView)
                ((cFrmSpecView)tChild).PrintGraph(tPreview);
        }

        private void openDATToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.OpenFile(eFileType.DAT);
        }

        private void openSPEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.OpenFile(eFileType.SPE);
        }

        private void openJPGToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.OpenFile(eFileType.JPG);
        }

        /// <summary>
        /// Both .LIM and .MSK files are opened through the MSK file type, as the menu text lists
        /// both.
        /// </summary>
        private void openMSKToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.OpenFile(eFileType.MSK);
        }

        private void openANTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.OpenFile(eFileType.ANT);
        }

        private void openSTDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.OpenFile(eFileType.STD);
        }

        /// <summary>
        /// New exists only for the three editable types: MSK, ANT and STD.
        /// </summary>
        private void newMSKToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.NewFile(eFileType.MSK);
        }

        private void newANTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.NewFile(eFileType.ANT);
        }

        private void newSTDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.NewFile(eFileType.STD);
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no child window open, Save and Save As do nothing. Otherwise cFileHandle
            // receives the active child itself.
            if (ActiveMdiChild != null) cFileHandle.SaveFile(ActiveMdiChild);
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ActiveMdiChild != null) cFileHandle.SaveAsFile(ActiveMdiChild);
        }

        private void exportCSVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The conversion and combine commands take no arguments and do not depend on which
            // window is active.
            cFileHandle.ConvertDATs2CSVs();
        }

        private void esaToLimToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.ConvertToN9340Lim();
        }

        private void limToEsaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.ConvertToESALim();
        }

        private void combineSPEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cFileHandle.CombineSPEFile();
        }

        private void pageSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _Print.ShowPageSetupDialog();
        }

        private void pageLayoutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _Print.ShowPageLayoutDialog();
            // The layout is written back each time this dialog closes, so the constructor loads
            // the same layout on the next start.
            cFileHandle.SaveLayoutFile(_LayoutPath, _Print);
        }

        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PrintActiveWindow(true);
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PrintActiveWindow(false);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Closing the MDI parent also closes its children, so handlers such as the File
            // Manager's FormClosed run and release their handles.
            Close();
        }

        private void monitorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each Instrument item differs only in the eInstrumentHandleType it passes, which
            // names the kind of window to connect for.
            _Instrument.ConectInstrument(eInstrumentHandleType.Monitor);
        }

        private void specMonitorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _Instrument.ConectInstrument(eInstrumentHandleType.SpecMonitor);
        }

        private void fileManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _Instrument.ConectInstrument(eInstrumentHandleType.FileManager);
        }

        private void scpiDebugToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _Instrument.ConectInstrument(eInstrumentHandleType.SCPIDebug);
        }

        private void upgradeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _Instrument.ConectInstrument(eInstrumentHandleType.Upgrade);
        }

        private void cascadeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LayoutMdi(MdiLayout.Cascade);
        }

        private void tileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Tile arranges the child windows horizontally.
            LayoutMdi(MdiLayout.TileHorizontal);
        }
    }
}
