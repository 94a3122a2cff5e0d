using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Agilent.N9340B.UserLib
{
    /// <summary>
    /// Shows the standard print, preview and page setup dialogs for one PrintDocument. The
    /// document's pages are passed on through OnPrintPage, and the document is listened to only
    /// while a Show call runs, so a later job never reaches an earlier caller's handler.
    /// </summary>
    public class CWINFROMPRINT
    {
        private PrintDocument _PrintDoc;

        public event PrintPageEventHandler OnPrintPage;

        public CWINFROMPRINT(PrintDocument tPrintDoc)
        {
            _PrintDoc = tPrintDoc;
        }

        private void PrintDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (OnPrintPage != null)
                OnPrintPage(sender, e);
        }

        /// <summary>
        /// Modal preview; its own print button prints through the same handler.
        /// </summary>
        public void ShowPrintPreviewDialog()
        {
            PrintPreviewDialog tDlg = new PrintPreviewDialog();
            // Mono's dialogs leave their own controller on the document, so each job starts anew.
            _PrintDoc.PrintController = new StandardPrintController();
            _PrintDoc.PrintPage += new PrintPageEventHandler(PrintDoc_PrintPage);
            try
            {
                tDlg.Document = _PrintDoc;
                // Screen-sized, so the pages are shown large enough to read.
                tDlg.StartPosition = FormStartPosition.Manual;
                tDlg.Bounds = Screen.PrimaryScreen.WorkingArea;
                tDlg.ShowDialog();
            }
            catch (InvalidPrinterException e)
            {
                MessageBox.Show(e.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                _PrintDoc.PrintPage -= new PrintPageEventHandler(PrintDoc_PrintPage);
                tDlg.Dispose();
            }
        }

        /// <summary>
        /// Prints the document when the user confirms the dialog with OK.
        /// </summary>
        public void ShowPrintDialog()
        {
            PrintDialog tDlg = new PrintDialog();
            _PrintDoc.PrintController = new StandardPrintController();
            _PrintDoc.PrintPage += new PrintPageEventHandler(PrintDoc_PrintPage);
            try
            {
                tDlg.Document = _PrintDoc;
                if (tDlg.ShowDialog() == DialogResult.OK)
                    _PrintDoc.Print();
            }
            catch (InvalidPrinterException e)
            {
                MessageBox.Show(e.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                _PrintDoc.PrintPage -= new PrintPageEventHandler(PrintDoc_PrintPage);
                tDlg.Dispose();
            }
        }

        /// <summary>
        /// Edits the document's DefaultPageSettings in place.
        /// </summary>
        public void ShowPageSetupDialog()
        {
            PageSetupDialog tDlg = new PageSetupDialog();
            try
            {
                tDlg.Document = _PrintDoc;
                // Without this, .NET shows the margins in inches and converts them back wrongly
                // in metric locales.
                tDlg.EnableMetric = true;
                tDlg.ShowDialog();
            }
            catch (InvalidPrinterException e)
            {
                MessageBox.Show(e.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                tDlg.Dispose();
            }
        }
    }
}
