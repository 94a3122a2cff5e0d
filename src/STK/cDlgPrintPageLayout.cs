/*
 * Lets the user edit a print page layout while watching a preview of it. The caller sets
 * PageLayout and PageSetting, then shows the dialog. Load copies each layout field into its
 * control, builds the paper rectangles from PageSetting, and binds layout and paper to _PrintPage,
 * whose bitmap the picture box shows. After Load, control changes go to OnLayoutChanged, which
 * reads every control back into _PageLayout and repaints the preview. Set reads the controls once
 * more and closes with OK, while Cancel closes through the button's DialogResult.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Agilent.N9340B.STK
{
	/// <summary>
	/// Page Layout: edits the header, body and footer fields of the printed page and shows the
	/// page as it will be laid out on the current paper.
	/// </summary>
	public class cDlgPrintPageLayout : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.CheckBox checkBox5;
        private System.Windows.Forms.CheckBox checkBox6;
        private System.Windows.Forms.CheckBox checkBox7;
        private System.Windows.Forms.CheckBox checkBox8;
        private System.Windows.Forms.CheckBox checkBox9;
        private System.Windows.Forms.CheckBox checkBox10;
        private System.Windows.Forms.CheckBox checkBox11;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.TextBox textBox5;
        private System.Windows.Forms.TextBox textBox6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;

        /// <summary>
        /// Holds the edited layout. The preview handlers write to it while the user edits, not only
        /// when Set is pressed.
        /// </summary>
        private sPrintPageLayout _PageLayout = new sPrintPageLayout();
        /// <summary>
        /// Stays null until the PageSetting setter runs. Load reads it, so it must be set before
        /// the dialog is shown.
        /// </summary>
        private PageSettings _PageSetting;
        /// <summary>
        /// Draws the preview sheet from the layout and paper handed to it in Load and
        /// OnLayoutChanged.
        /// </summary>
        private cPrintPage _PrintPage = new cPrintPage();
        /// <summary>
        /// Set while the controls are being filled, so their change events do not redraw the
        /// preview with half-filled fields.
        /// </summary>
        private bool _Loading = true;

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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox6 = new System.Windows.Forms.CheckBox();
            this.checkBox7 = new System.Windows.Forms.CheckBox();
            this.checkBox8 = new System.Windows.Forms.CheckBox();
            this.checkBox9 = new System.Windows.Forms.CheckBox();
            this.checkBox10 = new System.Windows.Forms.CheckBox();
            this.checkBox11 = new System.Windows.Forms.CheckBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.textBox6 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.checkBox2);
            this.groupBox1.Controls.Add(this.textBox1);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.checkBox3);
            this.groupBox1.Controls.Add(this.textBox2);
            this.groupBox1.Location = new System.Drawing.Point(7, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(320, 105);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Header";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(10, 20);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.TabIndex = 1;
            this.checkBox1.Text = "Show header";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(10, 47);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.TabIndex = 2;
            this.checkBox2.Text = "Logo";
            this.checkBox2.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(95, 45);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(180, 22);
            this.textBox1.TabIndex = 3;
            this.textBox1.Leave += new System.EventHandler(this.OnLayoutChanged);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(280, 42);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(30, 28);
            this.button3.TabIndex = 4;
            this.button3.Text = "...";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new System.Drawing.Point(10, 76);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.TabIndex = 5;
            this.checkBox3.Text = "Text";
            this.checkBox3.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(95, 74);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(215, 22);
            this.textBox2.TabIndex = 6;
            this.textBox2.TextChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBox4);
            this.groupBox2.Controls.Add(this.textBox3);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.comboBox1);
            this.groupBox2.Controls.Add(this.checkBox5);
            this.groupBox2.Controls.Add(this.checkBox6);
            this.groupBox2.Location = new System.Drawing.Point(7, 110);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(320, 130);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Body";
            // 
            // checkBox4
            // 
            this.checkBox4.AutoSize = true;
            this.checkBox4.Location = new System.Drawing.Point(10, 22);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.TabIndex = 1;
            this.checkBox4.Text = "Title";
            this.checkBox4.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // textBox3
            // 
            this.textBox3.Location = new System.Drawing.Point(95, 20);
            this.textBox3.Name = "textBox3";
            this.textBox3.Size = new System.Drawing.Size(215, 22);
            this.textBox3.TabIndex = 2;
            this.textBox3.TextChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 52);
            this.label1.Name = "label1";
            this.label1.TabIndex = 3;
            this.label1.Text = "Graphs/page";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] {
            "1",
            "1 Column x 2 Rows",
            "1 Column x 3 Rows",
            "1 Column x 4 Rows",
            "2 Columns x 1 Row",
            "2 Columns x 2 Rows"});
            this.comboBox1.Location = new System.Drawing.Point(95, 49);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(215, 22);
            this.comboBox1.TabIndex = 4;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // checkBox5
            // 
            this.checkBox5.AutoSize = true;
            this.checkBox5.Location = new System.Drawing.Point(10, 79);
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.TabIndex = 5;
            this.checkBox5.Text = "Cell outlines";
            this.checkBox5.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // checkBox6
            // 
            this.checkBox6.AutoSize = true;
            this.checkBox6.Location = new System.Drawing.Point(10, 104);
            this.checkBox6.Name = "checkBox6";
            this.checkBox6.TabIndex = 6;
            this.checkBox6.Text = "Print related info";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.checkBox7);
            this.groupBox3.Controls.Add(this.checkBox8);
            this.groupBox3.Controls.Add(this.textBox4);
            this.groupBox3.Controls.Add(this.textBox5);
            this.groupBox3.Controls.Add(this.checkBox9);
            this.groupBox3.Controls.Add(this.checkBox10);
            this.groupBox3.Controls.Add(this.textBox6);
            this.groupBox3.Controls.Add(this.checkBox11);
            this.groupBox3.Location = new System.Drawing.Point(7, 243);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(320, 160);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Footer";
            // 
            // checkBox7
            // 
            this.checkBox7.AutoSize = true;
            this.checkBox7.Location = new System.Drawing.Point(10, 20);
            this.checkBox7.Name = "checkBox7";
            this.checkBox7.TabIndex = 1;
            this.checkBox7.Text = "Show footer";
            this.checkBox7.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // checkBox8
            // 
            this.checkBox8.AutoSize = true;
            this.checkBox8.Location = new System.Drawing.Point(10, 47);
            this.checkBox8.Name = "checkBox8";
            this.checkBox8.TabIndex = 2;
            this.checkBox8.Text = "Operator";
            this.checkBox8.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // textBox4
            // 
            this.textBox4.Location = new System.Drawing.Point(110, 45);
            this.textBox4.Name = "textBox4";
            this.textBox4.Size = new System.Drawing.Size(90, 22);
            this.textBox4.TabIndex = 3;
            this.textBox4.TextChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // textBox5
            // 
            this.textBox5.Location = new System.Drawing.Point(205, 45);
            this.textBox5.Name = "textBox5";
            this.textBox5.Size = new System.Drawing.Size(105, 22);
            this.textBox5.TabIndex = 4;
            this.textBox5.TextChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // checkBox9
            // 
            this.checkBox9.AutoSize = true;
            this.checkBox9.Location = new System.Drawing.Point(10, 75);
            this.checkBox9.Name = "checkBox9";
            this.checkBox9.TabIndex = 5;
            this.checkBox9.Text = "Print date/time";
            this.checkBox9.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // checkBox10
            // 
            this.checkBox10.AutoSize = true;
            this.checkBox10.Location = new System.Drawing.Point(10, 103);
            this.checkBox10.Name = "checkBox10";
            this.checkBox10.TabIndex = 6;
            this.checkBox10.Text = "Sign field";
            this.checkBox10.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // textBox6
            // 
            this.textBox6.Location = new System.Drawing.Point(110, 101);
            this.textBox6.Name = "textBox6";
            this.textBox6.Size = new System.Drawing.Size(200, 22);
            this.textBox6.TabIndex = 7;
            this.textBox6.TextChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // checkBox11
            // 
            this.checkBox11.AutoSize = true;
            this.checkBox11.Location = new System.Drawing.Point(10, 131);
            this.checkBox11.Name = "checkBox11";
            this.checkBox11.TabIndex = 8;
            this.checkBox11.Text = "Page number";
            this.checkBox11.CheckedChanged += new System.EventHandler(this.OnLayoutChanged);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Location = new System.Drawing.Point(335, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(278, 395);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(463, 410);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(70, 28);
            this.button1.TabIndex = 20;
            this.button1.Text = "&Set";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(543, 410);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(70, 28);
            this.button2.TabIndex = 21;
            this.button2.Text = "&Cancel";
            // 
            // cDlgPrintPageLayout
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(620, 446);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "cDlgPrintPageLayout";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Page Layout";
            this.Load += new System.EventHandler(this.cDlgPrintPageLayout_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        public cDlgPrintPageLayout()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Set before the dialog is shown; read back after OK.
        /// </summary>
        public sPrintPageLayout PageLayout
        {
            get { return _PageLayout; }
            set { _PageLayout = value; }
        }

        /// <summary>
        /// The document's page settings; the preview sheet is laid out on this paper.
        /// </summary>
        public PageSettings PageSetting
        {
            set { _PageSetting = value; }
        }

        private void cDlgPrintPageLayout_Load(object sender, EventArgs e)
        {
            // Each assignment below raises the control's change event, but _Loading is still true,
            // so OnLayoutChanged returns at once.
            checkBox1.Checked = _PageLayout._PageHeader._flag_Visible;
            checkBox2.Checked = _PageLayout._PageHeader._flag_Logo;
            textBox1.Text = _PageLayout._PageHeader._LogoPath;
            checkBox3.Checked = _PageLayout._PageHeader._flag_Text;
            textBox2.Text = _PageLayout._PageHeader._Text;

            checkBox4.Checked = _PageLayout._PageBody._flag_Theme;
            textBox3.Text = _PageLayout._PageBody._Theme;
            // The ePrintGrid values map by position to the six combo items, from 0 for one graph
            // to 5 for 2 columns x 2 rows. A value outside 0 to 5 makes this assignment throw.
            comboBox1.SelectedIndex = (int)_PageLayout._PageBody._PageGrid;
            checkBox5.Checked = _PageLayout._PageBody._flag_PrintGrid;
            checkBox6.Checked = _PageLayout._PageBody._flag_PirntRelatedInfo;

            checkBox7.Checked = _PageLayout._PageFooter._flag_Visible;
            checkBox8.Checked = _PageLayout._PageFooter._flag_OperatorName;
            textBox4.Text = _PageLayout._PageFooter._OperatorName0;
            textBox5.Text = _PageLayout._PageFooter._OperatorName1;
            checkBox9.Checked = _PageLayout._PageFooter._flag_PrintDateTime;
            checkBox10.Checked = _PageLayout._PageFooter._flag_ConfirmSign;
            textBox6.Text = _PageLayout._PageFooter._ConfirmSign;
            checkBox11.Checked = _PageLayout._PageFooter._flag_PageNumber;

            // The sheet is built as cPrint.SetPageSettings builds the printed page, so the preview
            // matches the print.
            sPrintPageSetting tPPSet = new sPrintPageSetting();
            tPPSet._PageRect = _PageSetting.Bounds;
            tPPSet._MarginRect.X = _PageSetting.Margins.Left;
            tPPSet._MarginRect.Y = _PageSetting.Margins.Top;
            // The margins are subtracted from the page size to give the printable area. A page of
            // 850 by 1100 hundredths of an inch with 100 on each side gives a rectangle at (100,
            // 100) of 650 by 900.
            tPPSet._MarginRect.Width = _PageSetting.Bounds.Width - _PageSetting.Margins.Right - _PageSetting.Margins.Left;
            tPPSet._MarginRect.Height = _PageSetting.Bounds.Height - _PageSetting.Margins.Top - _PageSetting.Margins.Bottom;
            tPPSet._Landscape = _PageSetting.Landscape;
            _PrintPage.PageLayout = _PageLayout;
            _PrintPage.PageSetting = tPPSet;
            // The image is assigned only here. OnLayoutChanged just invalidates the box, so the
            // preview repaints from this same reference.
            pictureBox1.Image = _PrintPage.PageBMP;
            // Cleared last, once both the controls and _PrintPage are filled, so every later event
            // redraws a complete page.
            _Loading = false;
        }

        /// <summary>
        /// Copies the controls into the layout. The page draws _OperatorName, while the layout
        /// file stores only its two parts, so it is rebuilt from them here.
        /// </summary>
        private void ReadControls()
        {
            _PageLayout._PageHeader._flag_Visible = checkBox1.Checked;
            _PageLayout._PageHeader._flag_Logo = checkBox2.Checked;
            _PageLayout._PageHeader._LogoPath = textBox1.Text;
            _PageLayout._PageHeader._flag_Text = checkBox3.Checked;
            _PageLayout._PageHeader._Text = textBox2.Text;

            _PageLayout._PageBody._flag_Theme = checkBox4.Checked;
            _PageLayout._PageBody._Theme = textBox3.Text;
            // Reverses the cast in Load and relies on the same item order.
            _PageLayout._PageBody._PageGrid = (ePrintGrid)comboBox1.SelectedIndex;
            _PageLayout._PageBody._flag_PrintGrid = checkBox5.Checked;
            _PageLayout._PageBody._flag_PirntRelatedInfo = checkBox6.Checked;

            _PageLayout._PageFooter._flag_Visible = checkBox7.Checked;
            _PageLayout._PageFooter._flag_OperatorName = checkBox8.Checked;
            _PageLayout._PageFooter._OperatorName0 = textBox4.Text;
            _PageLayout._PageFooter._OperatorName1 = textBox5.Text;
            // The parts are joined with no separator, so "ab" and "cd" print as "abcd".
            _PageLayout._PageFooter._OperatorName = _PageLayout._PageFooter._OperatorName0 + _PageLayout._PageFooter._OperatorName1;
            _PageLayout._PageFooter._flag_PrintDateTime = checkBox9.Checked;
            _PageLayout._PageFooter._flag_ConfirmSign = checkBox10.Checked;
            _PageLayout._PageFooter._ConfirmSign = textBox6.Text;
            _PageLayout._PageFooter._flag_PageNumber = checkBox11.Checked;
        }

        /// <summary>
        /// Wired to the check boxes, the combo box and most text boxes. The logo path box calls it
        /// only on Leave, so a typed path redraws the preview only once focus moves on.
        /// </summary>
        private void OnLayoutChanged(object sender, EventArgs e)
        {
            if (_Loading)
                return;
            ReadControls();
            // The page receives the updated layout before the box is invalidated, so the repaint
            // shows the new fields.
            _PrintPage.PageLayout = _PageLayout;
            pictureBox1.Invalidate();
        }

        /// <summary>
        /// Browses for a logo image. Setting textBox1.Text raises no preview update, because that
        /// box listens only to Leave, so OnLayoutChanged is called here. On Cancel the path is left
        /// as it was.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            OpenFileDialog tDlg = new OpenFileDialog();
            tDlg.Filter = "Image files (*.jpg;*.bmp;*.png;*.gif)|*.jpg;*.jpeg;*.bmp;*.png;*.gif|All files (*.*)|*.*";
            if (tDlg.ShowDialog() == DialogResult.OK)
            {
                textBox1.Text = tDlg.FileName;
                OnLayoutChanged(sender, e);
            }
            tDlg.Dispose();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Reads every control again. This also catches a logo path still being typed and the
            // related-info box, which has no change handler.
            ReadControls();
            DialogResult = DialogResult.OK;
            Close();
        }
	}
}
