/*
 * Builds a read-only details dialog for one item. It shows a 300×400 cover on the left, caption
 * and value rows for title, author, expiry date, time remaining and a scrolling description, and a
 * Close button across the bottom. All controls are created in the constructor. It sizes the title
 * row from the measured width of the title text and works out the remaining days and hours by
 * comparing the expiry string with the current clock.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EltaTec;


namespace FenleTia
{
    /// <summary>
    /// Opened modally from the main window's shelf. Closing it only closes this dialog and leaves
    /// the shelf as it was.
    /// </summary>
    public class ViewDetails : SyteriaForm
    {
        /// <summary>
        /// Captions for the 80-pixel middle column, listed in row order from title down to
        /// description.
        /// </summary>
        string title_key = "ชื่อเรื่อง : ";
        string author_key = "ผู้แต่ง : ";
        string expire_date_key = "วันหมดอายุ : ";
        string remain_date_key = "เวลาที่เหลือ : ";
        string desc_key = "รายละเอียด :";
        /// <summary>
        /// Cover box. It gets an image only when img_path names an existing file, and it spans the
        /// first six rows of the left column.
        /// </summary>
        PictureBox pb = new PictureBox();
        /// <summary>
        /// A single font shared by the title, author and description captions and their values. The
        /// title row height is measured with it, so changing it also changes that height.
        /// </summary>
        Font _font = new Font("Tahoma", 10F, FontStyle.Regular);

        private System.ComponentModel.IContainer components = null;

        public ViewDetails(string title, string author, string img_path, string item_url,string desc,string expire_date)
        {
            // InitializeComponent must run first. initSyteriaCustomUI then overrides its start
            // position and size, and the title measurement below reads the 611-pixel width set
            // there.
            InitializeComponent();
            this.initSyteriaCustomUI();
            this.initForm();
            if (System.IO.File.Exists(img_path))
            {
                try
                {
                  // Copies the file into a new 300×400 bitmap and disposes the loaded image, so
                  // the cover file is not held open while the dialog is shown.
                  using (Image cover = Image.FromFile(img_path)) pb.Image = new Bitmap(cover,300,400);
                }
                catch (Exception)
                {
                    // A file that exists but cannot be read as an image shows the blank thumbnail
                    // at the same 300×400 size.
                    pb.Image = new Bitmap(Properties.Resources.blank_thumbnails, 300, 400);
                }
               
            }
            pb.Dock = DockStyle.Fill;
            // Stretches the 300×400 bitmap to fill the 300-pixel column, however tall the rows end
            // up.
            pb.SizeMode = PictureBoxSizeMode.StretchImage;
            
            // Convert.ToDateTime parses with the current culture and throws on text it cannot
            // read. A null string gives DateTime.MinValue, which the check below shows as 0 days 0
            // hours.
            DateTime dt = Convert.ToDateTime(expire_date);
            DateTime current_Time = DateTime.Now;
            // A date with no time part parses as midnight, so the span runs from now to the start
            // of that day. A negative span means the expiry has passed.
            TimeSpan span = dt.Subtract(current_Time);
            // Whole days and the hours beyond them: 2 days 5 hours left shows 2 days 5 hours.
            int days = span.Days;
            int hours = 0;
            // Once the expiry has passed, no time is left: 0 days 0 hours.
            if (span.Ticks < 0)
            {
                days = 0;
            }
            else
            {
                // Hours is the 0–23 part left over after whole days. For example, a span of 53
                // hours gives 2 days and 5 hours.
                hours = span.Hours;
            }
            Label l_title = new Label();
            l_title.Text = title_key;
            l_title.Font = _font;
          
            Label l_author = new Label();
            l_author.Text = author_key;
            l_author.Font = _font;
            
            Label l_expdate = new Label();
            l_expdate.Text = expire_date_key;
          
            Label l_desc = new Label();
            l_desc.Text = desc_key;
            l_desc.Dock = DockStyle.Fill;
            l_desc.Font = _font;


            Label l_remain = new Label();
            l_remain.Text = remain_date_key;
  
            Label tmp_title = new Label();
            tmp_title.Text = title;
            tmp_title.Dock = DockStyle.Fill;
            tmp_title.Font = _font;
            // Measures the title in the shared font before the form is shown, then releases the
            // Graphics object straight away.
            Graphics measure = tmp_title.CreateGraphics();
            SizeF sizef = measure.MeasureString(tmp_title.Text, tmp_title.Font);
            measure.Dispose();
            // Counts how many half-widths of the form the title needs. The form is 611 wide, so
            // the half-width is 305. A title 700 pixels wide gives 700 / 305 = 2.
            int w = (int)(sizef.Width / ((this.Width / 2)));
            // Allows 21 pixels for each wrapped line plus one text height. With w = 2 and a
            // measured height of 17, the row is 3 × 21 + 17 = 80 pixels.
            int row_height = (w + 1) * 21 + (int)sizef.Height;
            Label tmp_author = new Label();
            tmp_author.Text = author;
            tmp_author.Dock = DockStyle.Fill;
            tmp_author.Font = _font;
            TextBox tmp_desc = new TextBox();
            // The two leading spaces indent the first line of the description.
            tmp_desc.Text = "  " + desc;
            tmp_desc.Dock = DockStyle.Fill;
            tmp_desc.Font = _font;
            tmp_desc.ForeColor = SyteriaColor.grey_1;
            tmp_desc.Multiline = true;
            tmp_desc.BorderStyle = BorderStyle.None;
            // Read-only, borderless and scrollable, so a long description scrolls inside its row
            // instead of growing the form.
            tmp_desc.ScrollBars = ScrollBars.Vertical;
            tmp_desc.ReadOnly = true;
            tmp_desc.BackColor = SyteriaColor.grey_bg;

            // Places the caret at the start with nothing selected.
            tmp_desc.SelectionStart = 0;
            tmp_desc.SelectionLength = 0;

            Label tmp_expdate = new Label();
            tmp_expdate.Text = dt.ToShortDateString();
            tmp_expdate.Dock = DockStyle.Fill;


            Label tmp_remain = new Label();
            // Shows the days and hours worked out above, each followed by its unit word.
            tmp_remain.Text = days + " วัน  " + hours + " ชั่วโมง";
            tmp_remain.Dock = DockStyle.Fill;

            SyteriaButton tmp_btn = new SyteriaButton("Close");
            tmp_btn.Dock = DockStyle.Fill;
            // Closes only this dialog.
            tmp_btn.Click += (s, e) => { this.Close(); };

            // Three columns: the cover at 300 pixels, captions at 80 pixels, and values taking the
            // rest. Seven rows: a 10-pixel top gap, the measured title row, three 20-pixel rows,
            // the description filling the remaining height, and a 30-pixel button row.
            TableLayoutPanel mainTableLayout = new TableLayoutPanel();
            mainTableLayout.ColumnCount = 3;
            mainTableLayout.RowCount = 7;
            mainTableLayout.BackColor = SyteriaColor.grey_bg;
            mainTableLayout.ForeColor = SyteriaColor.grey_1;
            mainTableLayout.Dock = DockStyle.Fill;
            mainTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300)); 
            mainTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            mainTableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            mainTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            mainTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, row_height));
            mainTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
            mainTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
            mainTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20));
            mainTableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            mainTableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
            // Captions go in column 1 and their values in column 2, on matching rows from 1 to 5.
            mainTableLayout.Controls.Add(l_title, 1, 1);
            mainTableLayout.Controls.Add(l_author, 1, 2);
            mainTableLayout.Controls.Add(l_expdate, 1, 3);
            mainTableLayout.Controls.Add(l_remain, 1, 4);
            mainTableLayout.Controls.Add(l_desc, 1, 5);
            mainTableLayout.Controls.Add(tmp_title, 2, 1);
            mainTableLayout.Controls.Add(tmp_author, 2, 2);
            mainTableLayout.Controls.Add(tmp_expdate, 2, 3);
            mainTableLayout.Controls.Add(tmp_remain, 2, 4);
            mainTableLayout.Controls.Add(tmp_desc, 2, 5);
            // The cover starts at the top-left cell and spans six rows, so it runs down beside
            // every caption row.
            mainTableLayout.Controls.Add(pb, 0, 0);
            mainTableLayout.SetRowSpan(pb, 6);
            // The Close button sits on the last row and spans all three columns, under the cover
            // as well.
            mainTableLayout.Controls.Add(tmp_btn, 0, 6);
            mainTableLayout.SetRowSpan(tmp_btn, 2);
            mainTableLayout.SetColumnSpan(tmp_btn, 3);



            // Hands the finished table to the base form's body.
            this.addBody(mainTableLayout);
        }
        #region init Syteria UI Method
        /// <summary>
        /// Replaces the designer's CenterParent and client size with a centred 611×470 window. The
        /// title measurement in the constructor depends on this width.
        /// </summary>
        private void initSyteriaCustomUI()
        {
            this.setTitle("รายละเอียดเอกสาร"); //set title for Syteria-UI
            this.DisableAllButton = true;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Size = new Size(611, 470);
        }
        private void initForm()
        {
            // Keeps the dialog out of the taskbar, so it appears only as a child of its owner
            // window.
            this.ShowInTaskbar = false;
        }
        #endregion
        private void ViewDetails_Load(object sender, EventArgs e)
        {
            this.initControls();
        }

        /// <summary>
        /// Init UI Component
        /// </summary>
        private void initControls()
        {
          
        }
        
        private void radButton1_Click(object sender, EventArgs e)
        {
            this.Close();
        }



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only when the form is disposed directly, not from a
            // finalizer.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            this.SuspendLayout();
            // 
            // ViewDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(602, 400);
            this.Name = "ViewDetails";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "View Details";
            this.ResumeLayout(false);

        }
        
        #endregion

        
    }
}
