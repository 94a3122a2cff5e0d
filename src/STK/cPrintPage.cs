/*
 * Renders a printable page into an off-screen bitmap. A page setting sizes the bitmap and derives
 * header, body and footer bands from its margin rectangle. A layout pass then paints each band
 * white and draws its gray rule line, the header text and logo, the body title, dashed content
 * cells and the footer texts. Assigning PageSetting runs both steps, but assigning PageLayout only
 * repaints, using whatever band rectangles the new layout already holds. The page number, print
 * time and marker count setters only store values, so they show up on the next layout pass.
 */
namespace Agilent.N9340B.STK
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public class cPrintPage
    {
        /// <summary>
        /// Draws onto _PageBMP. Each time the bitmap is replaced, this must be recreated from the
        /// new bitmap.
        /// </summary>
        private System.Drawing.Graphics _PageGraphic;
        private sPrintPageLayout _PageLayout = new sPrintPageLayout();
        private sPrintPageSetting _PageSetting = new sPrintPageSetting();
        /// <summary>
        /// The origin stays at (0,0). Only the width and height are copied from the bitmap, so this
        /// covers the whole page for the white fill in OnPageLayout.
        /// </summary>
        private System.Drawing.Rectangle _PageRect = new System.Drawing.Rectangle();
        /// <summary>
        /// A 10x10 placeholder gives the constructor a Graphics to create, so text can be measured
        /// before any page setting arrives.
        /// </summary>
        private System.Drawing.Bitmap _PageBMP = new System.Drawing.Bitmap(10, 10);
        /// <summary>
        /// Used to measure and draw all header and footer text. Its one-line height also sets the
        /// header and footer band heights.
        /// </summary>
        private System.Drawing.Font _PrintFont = new Font("Tahoma", 9f);
        /// <summary>
        /// The number of 25-pixel rows cut from the bottom of the body content area on each body
        /// layout.
        /// </summary>
        private int _MarkerLineCount = 0;
        /// <summary>
        /// Used only for the body title text.
        /// </summary>
        private System.Drawing.Font _ThemeFont = new Font("Tahoma", 24f, FontStyle.Bold);

        /// <summary>
        /// The page starts as the 10x10 placeholder with a zero-sized _PageRect, so a layout pass
        /// before any PageSetting whitens nothing.
        /// </summary>
        public cPrintPage()
        {
            this._PageGraphic = System.Drawing.Graphics.FromImage(this._PageBMP);
        }

        /// <summary>
        /// Returns the same font instance that the layout uses, so outside measurements match the
        /// drawn text.
        /// </summary>
        public System.Drawing.Font PrintFont
        {
            get
            {
                return this._PrintFont;
            }
        }

        public System.Drawing.Font ThemeFont
        {
            get
            {
                return this._ThemeFont;
            }
        }

        /// <summary>
        /// Only stores the count. The content area shrinks on the next layout pass, not now.
        /// </summary>
        public int MarkerLineCount
        {
            set
            {
                this._MarkerLineCount = value;
            }
        }

        /// <summary>
        /// Returns the live bitmap. Each PageSetting assignment disposes the previous bitmap and
        /// creates a new one, so a reference taken earlier then points at a disposed image.
        /// </summary>
        public System.Drawing.Bitmap PageBMP
        {
            get
            {
                return this._PageBMP;
            }
        }

        /// <summary>
        /// The setter repaints the whole page from the assigned layout without recomputing band
        /// rectangles. Their positions come from the value as given.
        /// </summary>
        public sPrintPageLayout PageLayout
        {
            get
            {
                return this._PageLayout;
            }
            set
            {
                this._PageLayout = value;
                this.OnPageLayout();
            }
        }

        /// <summary>
        /// Rebuilds the bitmap and band rectangles first, then repaints. The order matters, because
        /// the layout pass draws into the new graphics and uses the new bands.
        /// </summary>
        public sPrintPageSetting PageSetting
        {
            set
            {
                this._PageSetting = value;
                this.OnPageSetting();
                this.OnPageLayout();
            }
        }

        /// <summary>
        /// These footer fields are written in place and read by OnPageFooterLayout when it measures
        /// and places text. Nothing is redrawn until the next layout pass.
        /// </summary>
        public string PageNumber
        {
            set
            {
                this._PageLayout._PageFooter._PageNumber = value;
            }
        }

        public string PrintDateTime
        {
            set
            {
                this._PageLayout._PageFooter._PrintDateTime = value;
            }
        }

        /// <summary>
        /// Writes only the stored X of the page number rectangle. No repaint happens here.
        /// </summary>
        public int PageNumberRectX
        {
            set
            {
                this._PageLayout._PageFooter._PageNumberRect.X = value;
            }
        }

        /// <summary>
        /// Makes the bitmap exactly the size of the setting's page rectangle. The body takes the
        /// margin rectangle, the header sits just above it and the footer starts one pixel below
        /// it, all with the body's width and left edge. Any exception goes to a message box, and
        /// the fields assigned before it keep their new values.
        /// </summary>
        private void OnPageSetting()
        {
            try
            {
                SizeF tTextSize;
                this._PageGraphic.Dispose();
                if (this._PageBMP != null)
                {
                    this._PageBMP.Dispose();
                }
                this._PageBMP = null;
                // The old graphics and bitmap are disposed first. If this constructor throws, for
                // example on a zero width or height, _PageBMP is left null until the next setting.
                this._PageBMP = new System.Drawing.Bitmap(this._PageSetting._PageRect.Width, this._PageSetting._PageRect.Height);
                this._PageRect.Width = this._PageBMP.Width;
                this._PageRect.Height = this._PageBMP.Height;
                this._PageGraphic = System.Drawing.Graphics.FromImage(this._PageBMP);
                // Measuring "Sample" gives one line height of the print font, which the band
                // heights below are scaled from.
                tTextSize = this._PageGraphic.MeasureString("Sample", this._PrintFont);
                this._PageLayout._PageBody._Rect = this._PageSetting._MarginRect;
                this._PageLayout._PageHeader._Rect.Width = this._PageLayout._PageBody._Rect.Width;
                // The header band is 2.5 lines plus 3 pixels. With a measured height of 14.5:
                // (14.5 + 1) × 2.5 = 38.75, which becomes 38, and adding 3 gives 41.
                this._PageLayout._PageHeader._Rect.Height = (int)((tTextSize.Height + 1f) * 2.5) + 3;
                this._PageLayout._PageHeader._Rect.X = this._PageLayout._PageBody._Rect.X;
                // Header.Y + Header.Height equals Body.Top, so the header ends exactly where the
                // body starts and the two white fills do not overlap.
                this._PageLayout._PageHeader._Rect.Y = this._PageLayout._PageBody._Rect.Top - this._PageLayout._PageHeader._Rect.Height;
                this._PageLayout._PageFooter._Rect.Width = this._PageLayout._PageBody._Rect.Width;
                // The footer truncates before multiplying, unlike the header. With a height of
                // 14.5: (int)15.5 = 15, 15 × 3 = 45, plus 3 gives 48. That is room for three
                // stacked text lines.
                this._PageLayout._PageFooter._Rect.Height = (int)(tTextSize.Height + 1f) * 3 + 3;
                this._PageLayout._PageFooter._Rect.X = this._PageLayout._PageBody._Rect.X;
                this._PageLayout._PageFooter._Rect.Y = this._PageLayout._PageBody._Rect.Bottom + 1;

            }
            catch (Exception ex1)
            {
                MessageBox.Show(ex1.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Whitens the full page, then lays out and draws the header, body and footer in that
        /// order. Each of them also whitens its own band before drawing. An exception in any step
        /// is shown in a message box, and the later steps are skipped.
        /// </summary>
        private void OnPageLayout()
        {
            try
            {
                SolidBrush brush1 = new SolidBrush(System.Drawing.Color.White);
                this._PageGraphic.FillRectangle(brush1, this._PageRect);
                brush1.Dispose();
                brush1 = null;
                this.OnPageHeaderLayout();
                this.OnPageBodyLayout();
                this.OnPageFooterLayout();

            }
            catch (Exception ex1)
            {
                MessageBox.Show(ex1.Message, "Print", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Places the header text and logo, then whitens the header band. The rule line, text and
        /// logo are drawn only when the header is visible, and the text and logo each also need
        /// their own flag.
        /// </summary>
        private void OnPageHeaderLayout()
        {
            SizeF tTextSize = new SizeF(0f, 0f);
            tTextSize = this._PageGraphic.MeasureString(this._PageLayout._PageHeader._Text, this._PrintFont);
            this._PageLayout._PageHeader._TextRect.Width = (int)tTextSize.Width;
            this._PageLayout._PageHeader._TextRect.Height = (int)tTextSize.Height;
            if (this._PageLayout._PageHeader._flag_Logo)
            {
                // When a logo is shown, it occupies the left edge, so the text is right-aligned
                // with a 2-pixel inset.
                this._PageLayout._PageHeader._TextRect.X = this._PageLayout._PageHeader._Rect.Right - this._PageLayout._PageHeader._TextRect.Width - 2;
            }
            else
            {
                // Centres the text. For example, with Left 50, band width 700 and text width 100,
                // X = 50 + 300 = 350.
                this._PageLayout._PageHeader._TextRect.X = this._PageLayout._PageHeader._Rect.Left + ((this._PageLayout._PageHeader._Rect.Width - this._PageLayout._PageHeader._TextRect.Width) / 2);
            }
            // Bottom-aligns the text 2 pixels above the band bottom, keeping it just above the
            // rule line drawn at Bottom - 1.
            this._PageLayout._PageHeader._TextRect.Y = this._PageLayout._PageHeader._Rect.Bottom - this._PageLayout._PageHeader._TextRect.Height - 2;
            this._PageLayout._PageHeader._LogoRect.X = this._PageLayout._PageHeader._Rect.Left;
            this._PageLayout._PageHeader._LogoRect.Y = this._PageLayout._PageHeader._Rect.Top + 2;
            // The logo is loaded on every layout pass, even when it is hidden. If the configured
            // path fails, the path is replaced by a default logo under the application folder, and
            // that replacement is kept for later passes. If the default also fails, the exception
            // reaches OnPageLayout. The image of the previous pass is released once a new one loads.
            System.Drawing.Image tOldLogo = this._PageLayout._PageHeader._LogoIMG;
            try
            {
                this._PageLayout._PageHeader._LogoIMG = Image.FromFile(this._PageLayout._PageHeader._LogoPath);
            }
            catch
            {
                this._PageLayout._PageHeader._LogoPath = System.IO.Path.Combine(cSystem._ApplicatinPath, "LOGO", "Keysight.jpg");
                this._PageLayout._PageHeader._LogoIMG = Image.FromFile(this._PageLayout._PageHeader._LogoPath);
            }
            if (tOldLogo != null)
            {
                tOldLogo.Dispose();
            }
            // The logo takes the band height minus 2 pixels at the top and bottom.
            this._PageLayout._PageHeader._LogoRect.Height = this._PageLayout._PageHeader._Rect.Height - 4;
            
            
            // Scales the width by the same factor as the height to keep the aspect ratio. For
            // example, a 400x200 image in a 50-pixel-tall rect gives a scale of 4 and a width of
            // 100.
            float tScale = ((float)this._PageLayout._PageHeader._LogoIMG.Height) / ((float)this._PageLayout._PageHeader._LogoRect.Height);
            this._PageLayout._PageHeader._LogoRect.Width = (int)(this._PageLayout._PageHeader._LogoIMG.Width / tScale);
            SolidBrush brush1 = new SolidBrush(System.Drawing.Color.White);
            // Clears the band even when the header is hidden, so a previous pass's header does not
            // remain in the bitmap.
            this._PageGraphic.FillRectangle(brush1, this._PageLayout._PageHeader._Rect);
            brush1.Dispose();
            brush1 = null;
            if (this._PageLayout._PageHeader._flag_Visible)
            {
                Pen pen1 = new Pen(System.Drawing.Color.Gray, 2f);
                this._PageGraphic.DrawLine(pen1, this._PageLayout._PageHeader._Rect.Left, this._PageLayout._PageHeader._Rect.Bottom - 1, this._PageLayout._PageHeader._Rect.Right, this._PageLayout._PageHeader._Rect.Bottom - 1);
                pen1.Dispose();
                pen1 = null;
                if (this._PageLayout._PageHeader._flag_Text)
                {
                    brush1 = new SolidBrush(System.Drawing.Color.Black);
                    this._PageGraphic.DrawString(this._PageLayout._PageHeader._Text, this._PrintFont, brush1, this._PageLayout._PageHeader._TextRect.X + 1, this._PageLayout._PageHeader._TextRect.Y);
                    brush1.Dispose();
                    brush1 = null;
                }
                if (this._PageLayout._PageHeader._flag_Logo)
                {
                    this._PageGraphic.DrawImage(this._PageLayout._PageHeader._LogoIMG, this._PageLayout._PageHeader._LogoRect);
                }
            }
        }

        /// <summary>
        /// Positions the four footer strings from their measured sizes. It then whitens the band
        /// and, if the footer is visible, draws a gray rule line at its top and each string whose
        /// flag is set. The positions depend on the operator-name and print-time flags, even when
        /// the footer itself is hidden.
        /// </summary>
        private void OnPageFooterLayout()
        {
            SizeF tTextSize = new SizeF(0f, 0f);
            tTextSize = this._PageGraphic.MeasureString(this._PageLayout._PageFooter._OperatorName, this._PrintFont);
            this._PageLayout._PageFooter._OperatorNameRect.Width = (int)tTextSize.Width;
            this._PageLayout._PageFooter._OperatorNameRect.Height = (int)tTextSize.Height;
            this._PageLayout._PageFooter._OperatorNameRect.X = this._PageLayout._PageFooter._Rect.Left;
            this._PageLayout._PageFooter._OperatorNameRect.Y = this._PageLayout._PageFooter._Rect.Top + 2;
            tTextSize = this._PageGraphic.MeasureString(this._PageLayout._PageFooter._PrintDateTime, this._PrintFont);
            this._PageLayout._PageFooter._PrintDataTimeRect.Width = (int)tTextSize.Width;
            this._PageLayout._PageFooter._PrintDataTimeRect.Height = (int)tTextSize.Height;
            this._PageLayout._PageFooter._PrintDataTimeRect.X = this._PageLayout._PageFooter._Rect.Left;
            if (this._PageLayout._PageFooter._flag_OperatorName)
            {
                // The print time stacks directly under the operator name when that name is shown.
                // Otherwise it takes the first line.
                this._PageLayout._PageFooter._PrintDataTimeRect.Y = this._PageLayout._PageFooter._OperatorNameRect.Bottom + 1;
            }
            else
            {
                this._PageLayout._PageFooter._PrintDataTimeRect.Y = this._PageLayout._PageFooter._Rect.Top + 2;
            }
            tTextSize = this._PageGraphic.MeasureString(this._PageLayout._PageFooter._ConfirmSign, this._PrintFont);
            this._PageLayout._PageFooter._ConfirmSignRect.Width = (int)tTextSize.Width;
            this._PageLayout._PageFooter._ConfirmSignRect.Height = (int)tTextSize.Height;
            // The confirm text starts 15 pixels right of the band's horizontal centre.
            this._PageLayout._PageFooter._ConfirmSignRect.X = (this._PageLayout._PageFooter._Rect.Left + (this._PageLayout._PageFooter._Rect.Width / 2)) + 15;
            if (this._PageLayout._PageFooter._flag_OperatorName && this._PageLayout._PageFooter._flag_PrintDateTime)
            {
                // With both left-hand lines shown, this centres the confirm text within two of its
                // own line heights. For example, a height of 14.5 gives (int)29 = 29 and a rect
                // height of 14, so Y = Top + (29 - 14) / 2 = Top + 7.
                this._PageLayout._PageFooter._ConfirmSignRect.Y = this._PageLayout._PageFooter._Rect.Top + (((int)(tTextSize.Height * 2f) - this._PageLayout._PageFooter._ConfirmSignRect.Height) / 2);
            }
            else
            {
                this._PageLayout._PageFooter._ConfirmSignRect.Y = this._PageLayout._PageFooter._Rect.Top + 2;
            }
            tTextSize = this._PageGraphic.MeasureString(this._PageLayout._PageFooter._PageNumber, this._PrintFont);
            this._PageLayout._PageFooter._PageNumberRect.Width = (int)tTextSize.Width;
            this._PageLayout._PageFooter._PageNumberRect.Height = (int)tTextSize.Height;
            // Centres the page number horizontally across the full footer width.
            this._PageLayout._PageFooter._PageNumberRect.X = this._PageLayout._PageFooter._Rect.Left + ((this._PageLayout._PageFooter._Rect.Width - this._PageLayout._PageFooter._PageNumberRect.Width) / 2);
            if (this._PageLayout._PageFooter._flag_OperatorName && this._PageLayout._PageFooter._flag_PrintDateTime)
            {
                // With two left-hand lines in use, the page number goes to the bottom, 3 pixels
                // above the band's lower edge. Otherwise it sits on the second line, one text
                // height plus 2 pixels below the top.
                this._PageLayout._PageFooter._PageNumberRect.Y = (this._PageLayout._PageFooter._Rect.Bottom - this._PageLayout._PageFooter._PageNumberRect.Height) - 3;
            }
            else
            {
                this._PageLayout._PageFooter._PageNumberRect.Y = (this._PageLayout._PageFooter._Rect.Top + ((int)tTextSize.Height)) + 2;
            }
            SolidBrush brush1 = new SolidBrush(System.Drawing.Color.White);
            this._PageGraphic.FillRectangle(brush1, this._PageLayout._PageFooter._Rect);
            brush1.Dispose();
            brush1 = null;
            if (this._PageLayout._PageFooter._flag_Visible)
            {
                Pen pen1 = new Pen(System.Drawing.Color.Gray, 2f);
                this._PageGraphic.DrawLine(pen1, this._PageLayout._PageFooter._Rect.Left, this._PageLayout._PageFooter._Rect.Top + 1, this._PageLayout._PageFooter._Rect.Right, this._PageLayout._PageFooter._Rect.Top + 1);
                pen1.Dispose();
                pen1 = null;
                // A single black brush is shared by all four footer strings and disposed after the
                // last one.
                brush1 = new SolidBrush(System.Drawing.Color.Black);
                if (this._PageLayout._PageFooter._flag_OperatorName)
                {
                    // Every string is drawn 1 pixel right of its computed X.
                    this._PageGraphic.DrawString(this._PageLayout._PageFooter._OperatorName, this._PrintFont, brush1, this._PageLayout._PageFooter._OperatorNameRect.X + 1, this._PageLayout._PageFooter._OperatorNameRect.Y);
                }
                if (this._PageLayout._PageFooter._flag_PrintDateTime)
                {
                    this._PageGraphic.DrawString(this._PageLayout._PageFooter._PrintDateTime, this._PrintFont, brush1, this._PageLayout._PageFooter._PrintDataTimeRect.X + 1, this._PageLayout._PageFooter._PrintDataTimeRect.Y);
                }
                if (this._PageLayout._PageFooter._flag_ConfirmSign)
                {
                    this._PageGraphic.DrawString(this._PageLayout._PageFooter._ConfirmSign, this._PrintFont, brush1, this._PageLayout._PageFooter._ConfirmSignRect.X + 1, this._PageLayout._PageFooter._ConfirmSignRect.Y);
                }
                if (this._PageLayout._PageFooter._flag_PageNumber)
                {
                    this._PageGraphic.DrawString(this._PageLayout._PageFooter._PageNumber, this._PrintFont, brush1, this._PageLayout._PageFooter._PageNumberRect.X + 1, this._PageLayout._PageFooter._PageNumberRect.Y);
                }
                brush1.Dispose();
                brush1 = null;
            }
        }

        /// <summary>
        /// Centres the title at the body top and derives the content area below it. It splits that
        /// area into up to four grid cells, whitens the body, and then draws the title and the
        /// dashed cell outlines when their flags are set.
        /// </summary>
        private void OnPageBodyLayout()
        {
            SizeF tTextSize = new SizeF(0f, 0f);
            tTextSize = this._PageGraphic.MeasureString(this._PageLayout._PageBody._Theme, this._ThemeFont);
            this._PageLayout._PageBody._ThemeRect.Width = (int)tTextSize.Width;
            this._PageLayout._PageBody._ThemeRect.Height = (int)tTextSize.Height;
            this._PageLayout._PageBody._ThemeRect.X = this._PageLayout._PageBody._Rect.Left + ((this._PageLayout._PageBody._Rect.Width - this._PageLayout._PageBody._ThemeRect.Width) / 2);
            this._PageLayout._PageBody._ThemeRect.Y = this._PageLayout._PageBody._Rect.Top;
            if (this._PageLayout._PageBody._flag_Theme)
            {
                this._PageLayout._PageBody._ContentRect.Width = this._PageLayout._PageBody._Rect.Width;
                // The content area loses the title height plus 25 pixels per marker line. Since Y
                // is set from the top, the reserved rows fall at the bottom. For example, with
                // body height 800, title height 39 and 2 marker lines: 800 - 39 - 50 = 711.
                this._PageLayout._PageBody._ContentRect.Height = (this._PageLayout._PageBody._Rect.Height - this._PageLayout._PageBody._ThemeRect.Height) - (0x19 * this._MarkerLineCount);
                this._PageLayout._PageBody._ContentRect.X = this._PageLayout._PageBody._Rect.X;
                this._PageLayout._PageBody._ContentRect.Y = this._PageLayout._PageBody._ThemeRect.Bottom + 1;
            }
            else
            {
                // Without a title, the content area is the whole body, minus the same 25 pixels
                // per marker line.
                this._PageLayout._PageBody._ContentRect = this._PageLayout._PageBody._Rect;
                this._PageLayout._PageBody._ContentRect.Height = this._PageLayout._PageBody._ContentRect.Height - (0x19 * this._MarkerLineCount);
            }
            // All four cells are zeroed first, so cells a grid does not use, or every cell when no
            // case matches, stay empty for callers that read them.
            this._PageLayout._PageBody._ContentRect0.Width = 0;
            this._PageLayout._PageBody._ContentRect0.Height = 0;
            this._PageLayout._PageBody._ContentRect0.X = 0;
            this._PageLayout._PageBody._ContentRect0.Y = 0;
            this._PageLayout._PageBody._ContentRect1.Width = 0;
            this._PageLayout._PageBody._ContentRect1.Height = 0;
            this._PageLayout._PageBody._ContentRect1.X = 0;
            this._PageLayout._PageBody._ContentRect1.Y = 0;
            this._PageLayout._PageBody._ContentRect2.Width = 0;
            this._PageLayout._PageBody._ContentRect2.Height = 0;
            this._PageLayout._PageBody._ContentRect2.X = 0;
            this._PageLayout._PageBody._ContentRect2.Y = 0;
            this._PageLayout._PageBody._ContentRect3.Width = 0;
            this._PageLayout._PageBody._ContentRect3.Height = 0;
            this._PageLayout._PageBody._ContentRect3.X = 0;
            this._PageLayout._PageBody._ContentRect3.Y = 0;
            // Each grid keeps a 2-pixel inset at the outer edges and a 4-pixel gap between cells.
            // That is why 8, 12 or 16 pixels are subtracted before dividing by 2, 3 or 4.
            switch (this._PageLayout._PageBody._PageGrid)
            {
                case ePrintGrid.FixedSingle:
                    this._PageLayout._PageBody._ContentRect0.Width = this._PageLayout._PageBody._ContentRect.Width - 4;
                    this._PageLayout._PageBody._ContentRect0.Height = this._PageLayout._PageBody._ContentRect.Height - 4;
                    this._PageLayout._PageBody._ContentRect0.X = this._PageLayout._PageBody._ContentRect.Left + 2;
                    this._PageLayout._PageBody._ContentRect0.Y = this._PageLayout._PageBody._ContentRect.Top + 2;
                    break;

                case ePrintGrid.Fixed1C2R:
                    this._PageLayout._PageBody._ContentRect0.Width = this._PageLayout._PageBody._ContentRect.Width - 4;
                    this._PageLayout._PageBody._ContentRect0.Height = (this._PageLayout._PageBody._ContentRect.Height - 8) / 2;
                    this._PageLayout._PageBody._ContentRect0.X = this._PageLayout._PageBody._ContentRect.Left + 2;
                    this._PageLayout._PageBody._ContentRect0.Y = this._PageLayout._PageBody._ContentRect.Top + 2;
                    this._PageLayout._PageBody._ContentRect1.Width = this._PageLayout._PageBody._ContentRect0.Width;
                    this._PageLayout._PageBody._ContentRect1.Height = this._PageLayout._PageBody._ContentRect0.Height;
                    this._PageLayout._PageBody._ContentRect1.X = this._PageLayout._PageBody._ContentRect0.X;
                    this._PageLayout._PageBody._ContentRect1.Y = this._PageLayout._PageBody._ContentRect0.Bottom + 4;
                    break;

                case ePrintGrid.Fixed1C3R:
                    this._PageLayout._PageBody._ContentRect0.Width = this._PageLayout._PageBody._ContentRect.Width - 4;
                    // For example, a content height of 712 gives (712 - 12) / 3 = 233 per row. The
                    // rows start at Top+2, Top+239 and Top+476, so the last ends at Top+709,
                    // leaving 3 pixels at the bottom.
                    this._PageLayout._PageBody._ContentRect0.Height = (this._PageLayout._PageBody._ContentRect.Height - 12) / 3;
                    this._PageLayout._PageBody._ContentRect0.X = this._PageLayout._PageBody._ContentRect.Left + 2;
                    this._PageLayout._PageBody._ContentRect0.Y = this._PageLayout._PageBody._ContentRect.Top + 2;
                    this._PageLayout._PageBody._ContentRect1.Width = this._PageLayout._PageBody._ContentRect0.Width;
                    this._PageLayout._PageBody._ContentRect1.Height = this._PageLayout._PageBody._ContentRect0.Height;
                    this._PageLayout._PageBody._ContentRect1.X = this._PageLayout._PageBody._ContentRect0.X;
                    this._PageLayout._PageBody._ContentRect1.Y = this._PageLayout._PageBody._ContentRect0.Bottom + 4;
                    this._PageLayout._PageBody._ContentRect2.Width = this._PageLayout._PageBody._ContentRect1.Width;
                    this._PageLayout._PageBody._ContentRect2.Height = this._PageLayout._PageBody._ContentRect1.Height;
                    this._PageLayout._PageBody._ContentRect2.X = this._PageLayout._PageBody._ContentRect1.X;
                    this._PageLayout._PageBody._ContentRect2.Y = this._PageLayout._PageBody._ContentRect1.Bottom + 4;
                    break;

                case ePrintGrid.Fixed1C4R:
                    this._PageLayout._PageBody._ContentRect0.Width = this._PageLayout._PageBody._ContentRect.Width - 4;
                    this._PageLayout._PageBody._ContentRect0.Height = (this._PageLayout._PageBody._ContentRect.Height - 0x10) / 4;
                    this._PageLayout._PageBody._ContentRect0.X = this._PageLayout._PageBody._ContentRect.Left + 2;
                    this._PageLayout._PageBody._ContentRect0.Y = this._PageLayout._PageBody._ContentRect.Top + 2;
                    this._PageLayout._PageBody._ContentRect1.Width = this._PageLayout._PageBody._ContentRect0.Width;
                    this._PageLayout._PageBody._ContentRect1.Height = this._PageLayout._PageBody._ContentRect0.Height;
                    this._PageLayout._PageBody._ContentRect1.X = this._PageLayout._PageBody._ContentRect0.X;
                    this._PageLayout._PageBody._ContentRect1.Y = this._PageLayout._PageBody._ContentRect0.Bottom + 4;
                    this._PageLayout._PageBody._ContentRect2.Width = this._PageLayout._PageBody._ContentRect1.Width;
                    this._PageLayout._PageBody._ContentRect2.Height = this._PageLayout._PageBody._ContentRect1.Height;
                    this._PageLayout._PageBody._ContentRect2.X = this._PageLayout._PageBody._ContentRect1.X;
                    this._PageLayout._PageBody._ContentRect2.Y = this._PageLayout._PageBody._ContentRect1.Bottom + 4;
                    this._PageLayout._PageBody._ContentRect3.Width = this._PageLayout._PageBody._ContentRect2.Width;
                    this._PageLayout._PageBody._ContentRect3.Height = this._PageLayout._PageBody._ContentRect2.Height;
                    this._PageLayout._PageBody._ContentRect3.X = this._PageLayout._PageBody._ContentRect2.X;
                    this._PageLayout._PageBody._ContentRect3.Y = this._PageLayout._PageBody._ContentRect2.Bottom + 4;
                    break;

                case ePrintGrid.Fixed2C1R:
                    this._PageLayout._PageBody._ContentRect0.Width = (this._PageLayout._PageBody._ContentRect.Width - 8) / 2;
                    this._PageLayout._PageBody._ContentRect0.Height = this._PageLayout._PageBody._ContentRect.Height - 4;
                    this._PageLayout._PageBody._ContentRect0.X = this._PageLayout._PageBody._ContentRect.Left + 2;
                    this._PageLayout._PageBody._ContentRect0.Y = this._PageLayout._PageBody._ContentRect.Top + 2;
                    this._PageLayout._PageBody._ContentRect1.Width = this._PageLayout._PageBody._ContentRect0.Width;
                    this._PageLayout._PageBody._ContentRect1.Height = this._PageLayout._PageBody._ContentRect0.Height;
                    this._PageLayout._PageBody._ContentRect1.X = this._PageLayout._PageBody._ContentRect0.Right + 4;
                    this._PageLayout._PageBody._ContentRect1.Y = this._PageLayout._PageBody._ContentRect0.Y;
                    break;

                // The cells are numbered row by row: 0 top-left, 1 top-right, 2 bottom-left, 3
                // bottom-right.
                case ePrintGrid.Fixed2C2R:
                    this._PageLayout._PageBody._ContentRect0.Width = (this._PageLayout._PageBody._ContentRect.Width - 8) / 2;
                    this._PageLayout._PageBody._ContentRect0.Height = (this._PageLayout._PageBody._ContentRect.Height - 8) / 2;
                    this._PageLayout._PageBody._ContentRect0.X = this._PageLayout._PageBody._ContentRect.Left + 2;
                    this._PageLayout._PageBody._ContentRect0.Y = this._PageLayout._PageBody._ContentRect.Top + 2;
                    this._PageLayout._PageBody._ContentRect1.Width = this._PageLayout._PageBody._ContentRect0.Width;
                    this._PageLayout._PageBody._ContentRect1.Height = this._PageLayout._PageBody._ContentRect0.Height;
                    this._PageLayout._PageBody._ContentRect1.X = this._PageLayout._PageBody._ContentRect0.Right + 4;
                    this._PageLayout._PageBody._ContentRect1.Y = this._PageLayout._PageBody._ContentRect0.Y;
                    this._PageLayout._PageBody._ContentRect2.Width = this._PageLayout._PageBody._ContentRect0.Width;
                    this._PageLayout._PageBody._ContentRect2.Height = this._PageLayout._PageBody._ContentRect0.Height;
                    this._PageLayout._PageBody._ContentRect2.X = this._PageLayout._PageBody._ContentRect0.X;
                    this._PageLayout._PageBody._ContentRect2.Y = this._PageLayout._PageBody._ContentRect0.Bottom + 4;
                    this._PageLayout._PageBody._ContentRect3.Width = this._PageLayout._PageBody._ContentRect0.Width;
                    this._PageLayout._PageBody._ContentRect3.Height = this._PageLayout._PageBody._ContentRect0.Height;
                    this._PageLayout._PageBody._ContentRect3.X = this._PageLayout._PageBody._ContentRect0.Right + 4;
                    this._PageLayout._PageBody._ContentRect3.Y = this._PageLayout._PageBody._ContentRect0.Bottom + 4;
                    break;
            }
            SolidBrush brush1 = new SolidBrush(System.Drawing.Color.White);
            // The white fill happens after the header layout has drawn, but the header band ends
            // at Body.Top, so the header is not overwritten.
            this._PageGraphic.FillRectangle(brush1, this._PageLayout._PageBody._Rect);
            brush1.Dispose();
            brush1 = null;
            if (this._PageLayout._PageBody._flag_Theme)
            {
                brush1 = new SolidBrush(System.Drawing.Color.Black);
                // The title is drawn 2 pixels below the top of its measured rectangle.
                this._PageGraphic.DrawString(this._PageLayout._PageBody._Theme, this._ThemeFont, brush1, this._PageLayout._PageBody._ThemeRect.X, this._PageLayout._PageBody._ThemeRect.Y + 2);
                brush1.Dispose();
                brush1 = null;
            }
            if (this._PageLayout._PageBody._flag_PrintGrid)
            {
                // All four cells are outlined with the same 4-pixel dashed gray pen, whichever
                // grid is in use.
                Pen pen1 = new Pen(System.Drawing.Color.Gray, 4f);
                pen1.DashStyle = DashStyle.Dash;
                this._PageGraphic.DrawRectangle(pen1, this._PageLayout._PageBody._ContentRect0);
                this._PageGraphic.DrawRectangle(pen1, this._PageLayout._PageBody._ContentRect1);
                this._PageGraphic.DrawRectangle(pen1, this._PageLayout._PageBody._ContentRect2);
                this._PageGraphic.DrawRectangle(pen1, this._PageLayout._PageBody._ContentRect3);
                pen1.Dispose();
                pen1 = null;
            }
        }
    }
}
