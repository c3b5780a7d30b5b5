/*
 * Shows a message in a borderless, always-on-top modal window with either an OK button or Yes and
 * No buttons, and reports which button closed it. Each constructor stores the message and button
 * type, then calls initSyteriaCustomUI. That method sets the fixed 300 by 150 size and then calls
 * initTableLayoutPanel, which measures the text, grows the height and adds the controls. A button
 * click writes the public _result field before closing. The static SyteriaMessageBox methods build
 * a form, show it with ShowDialog, read _result and dispose the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace EltaTec{
    public class SyteriaMessageForm : Form
    {
        private string _msg = null;
        private MessageBoxButtons _type;
        private static Size default_size = new Size(300,150);
        /// <summary>
        /// Starts as No, so if the form closes without any button click, Show returns No even for
        /// an OK-only box. Each button handler overwrites it before calling Close.
        /// </summary>
        public DialogResult _result = DialogResult.No;
        private Color cl_msg_font = SyteriaColor.grey_1;
        private Color cl_button_border_hi = Color.FromArgb(63,188,239);
        private Color cl_button_hilight = Color.FromArgb(235,235,235);
        private Color cl_border = SyteriaColor.grey_1;

        /// <summary>
        /// Created when the field is initialised, so it already exists when the constructor runs
        /// initSyteriaCustomUI. It holds both the message row and the button row.
        /// </summary>
        private TableLayoutPanel tlp = new TableLayoutPanel();
        private Font sFont = FontClass._defaultFont;

        /// <summary>
        /// Without a button type the box gets a single OK button.
        /// </summary>
        public SyteriaMessageForm(string message)
        {
            this._msg = message;
            this._type = MessageBoxButtons.OK;

            // Must come after _msg and _type are set, because building the layout reads both.
            this.initSyteriaCustomUI();
        }

        public SyteriaMessageForm(string message, MessageBoxButtons button_type)
        {
            this._msg = message;
            this._type = button_type;

            this.initSyteriaCustomUI();
        }

        private void initTableLayoutPanel()
        {
            Label msg = new Label();
            msg.Text = this._msg;
            msg.Dock = DockStyle.Fill;
            msg.ForeColor = this.cl_msg_font;
            msg.TextAlign = ContentAlignment.TopCenter;
            // The text is measured before the label is placed in any container, so it is measured
            // with the label's own font, not the form font set in initSyteriaCustomUI.
            Graphics measure = msg.CreateGraphics();
            SizeF textSize = measure.MeasureString(msg.Text,
                                                                msg.Font);
            measure.Dispose();
            // The cast applies to the width before the integer division. The result counts how
            // many extra lines the unwrapped text needs at the current form width. Example: text
            // 650 px wide on a 300 px form gives 650 / 300 = 2.
            int lineCnt = (int)textSize.Width / this.Width;
            // Each wrapped line adds 21 px on top of the measured height, which already counts
            // explicit line breaks. Example: lineCnt 2 and measured height 15 give 3 * 21 + 15 =
            // 78.
            int textHeight = (lineCnt+1) * 21 + (int)textSize.Height;
            // The height equals the four absolute rows added up: 20 + textHeight + 30 + 30. The
            // width stays at the 300 px set by initSyteriaCustomUI, so only the height grows.
            this.Size = new Size(this.Width, 60 + textHeight+20);

            // A 3 px inset on every side leaves a margin where the Paint handler draws the 2 px
            // frame.
            this.tlp.Size = new Size(this.Width-6,this.Height-6);
            this.tlp.Location = new Point(3,3);
            // The middle column takes 80% of the width and holds both the message and the buttons.
            // Row 0 is a top gap, row 1 the message, row 2 the buttons and row 3 a bottom gap.
            this.tlp.ColumnCount = 3;
            this.tlp.RowCount = 4;
            this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,10));
            this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,80));
            this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,10));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute,20));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute,textHeight));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute,30));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute,30));

            // The 33/34/33 split centres a lone OK button in column 1, while Yes and No sit in the
            // outer columns 0 and 2.
            TableLayoutPanel buttonPanel = new TableLayoutPanel();
            buttonPanel.ColumnCount = 3;
            buttonPanel.RowCount = 1;
            buttonPanel.Dock = DockStyle.Fill;
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,33f));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,34f));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,33f));
            buttonPanel.RowStyles.Add(new RowStyle(SizeType.Percent,100f));
            // YesNo gets Yes and No. Every other MessageBoxButtons value gets the OK button, so
            // the box, which has no border or control box, can always be closed.
            if(this._type != MessageBoxButtons.YesNo){
                SyteriaButton okButton = new SyteriaButton(SyteriaColor.grey_bg,
                                                        "Ok",
                                                        this.cl_msg_font);
                okButton.Dock = DockStyle.Fill;
                // The result is stored before Close, so it is already set when ShowDialog returns
                // to the caller.
                okButton.Click += (s,e) => {
                    this._result = DialogResult.OK;
                    this.Close();
                };
                buttonPanel.Controls.Add(okButton,1,0);
            }else if(this._type == MessageBoxButtons.YesNo){
                // Yes and No use the parameterless SyteriaButton constructor, so their colours
                // come from that class rather than from this form's fields.
                SyteriaButton yesButton = new SyteriaButton();
                yesButton.Text="Yes";
                yesButton.Dock = DockStyle.Fill;
                yesButton.Click += (s,e) => {
                    this._result = DialogResult.Yes;
                    this.Close();
                };
                SyteriaButton noButton = new SyteriaButton();
                noButton.Text="No";
                noButton.Dock = DockStyle.Fill;
                noButton.Click += (s,e) => {
                    this._result = DialogResult.No;
                    this.Close();
                };

                buttonPanel.Controls.Add(yesButton,0,0);
                buttonPanel.Controls.Add(noButton,2,0);
            }

            // Cells are given as column, row: the message goes in the middle column of row 1 and
            // the buttons in row 2.
            this.tlp.Controls.Add(msg,1,1);
            this.tlp.Controls.Add(buttonPanel,1,2);
            this.Controls.Add(this.tlp);
        }

        private void initSyteriaCustomUI()
        {
            this.Font = this.sFont;
            TopMost = true;
            // This has to run before initTableLayoutPanel, because the line count there divides by
            // this.Width.
            this.Size = SyteriaMessageForm.default_size;
            StartPosition = FormStartPosition.CenterScreen;
            // With no system border or title bar, the only frame is the rectangle drawn in the
            // Paint handler. The only way to close the box is a button.
            FormBorderStyle = FormBorderStyle.None;
            this.BackColor = SyteriaColor.grey_bg;

            this.initTableLayoutPanel();

            this.SizeChanged += (s,e) => {
            };

            this.Paint+= (s,e) => {
                Pen p = new Pen(this.cl_border,2);
                Graphics g = e.Graphics;

                // Subtracting 1 keeps the right and bottom edges of the rectangle inside the form.
                // The pen is created and disposed on every paint.
                g.DrawRectangle(p,new Rectangle(0,0,this.Width-1,this.Height-1));
                p.Dispose();
            };
        }

        private void SyteriaMessageForm_Load(object sender, EventArgs e)
        {

        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // SyteriaMessageForm
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "SyteriaMessageForm";
            this.Load += new System.EventHandler(this.SyteriaMessageForm_Load);
            this.ResumeLayout(false);

        }

        private static IContainer components = null;
    }

    /// <summary>
    /// This has the same layout and sizing as SyteriaMessageForm. The message goes in a borderless
    /// multiline TextBox, so its text can be selected.
    /// </summary>
    public class SyteriaMessageDebugForm : Form
    {
        private string _msg = null;
        private MessageBoxButtons _type;
        private static Size default_size = new Size(300,150);
        public DialogResult _result = DialogResult.No;
        private Color cl_msg_font = SyteriaColor.grey_1;
        private Color cl_button_border_hi = Color.FromArgb(63,188,239);
        private Color cl_button_hilight = Color.FromArgb(235,235,235);
        private Color cl_border = SyteriaColor.grey_1;

        private TableLayoutPanel tlp = new TableLayoutPanel();
        private Font sFont = FontClass._defaultFont;

        public SyteriaMessageDebugForm(string message)
        {
            this._msg = message;
            this._type = MessageBoxButtons.OK;

            this.initSyteriaCustomUI();
        }

        public SyteriaMessageDebugForm(string message, MessageBoxButtons button_type)
        {
            this._msg = message;
            this._type = button_type;

            this.initSyteriaCustomUI();
        }

        private void initTableLayoutPanel()
        {
            // A multiline, borderless TextBox takes the place of the Label, which lets the message
            // text be selected. Its alignment is left at the TextBox default instead of
            // top-centre.
            TextBox msg = new TextBox();
            msg.Text = this._msg;
            msg.Dock = DockStyle.Fill;
            msg.ForeColor = this.cl_msg_font;
            msg.Multiline = true;
            msg.BorderStyle = BorderStyle.None;
            // The same sizing formula as SyteriaMessageForm is used, but the text is measured with
            // the TextBox font.
            Graphics measure = msg.CreateGraphics();
            SizeF textSize = measure.MeasureString(msg.Text,
                                                                msg.Font);
            measure.Dispose();
            int lineCnt = (int)textSize.Width / this.Width;
            int textHeight = (lineCnt+1) * 21 + (int)textSize.Height;
            // The height again equals the four absolute rows added up: 20 + textHeight + 30 + 30.
            this.Size = new Size(this.Width, 60 + textHeight+20);

            this.tlp.Size = new Size(this.Width-6,this.Height-6);
            this.tlp.Location = new Point(3,3);
            this.tlp.ColumnCount = 3;
            this.tlp.RowCount = 4;
            this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,10));
            this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,80));
            this.tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,10));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute,20));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute,textHeight));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute,30));
            this.tlp.RowStyles.Add(new RowStyle(SizeType.Absolute,30));

            TableLayoutPanel buttonPanel = new TableLayoutPanel();
            buttonPanel.ColumnCount = 3;
            buttonPanel.RowCount = 1;
            buttonPanel.Dock = DockStyle.Fill;
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,33f));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,34f));
            buttonPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,33f));
            buttonPanel.RowStyles.Add(new RowStyle(SizeType.Percent,100f));
            // The button choice is the same as in SyteriaMessageForm. YesNo gets Yes and No, and
            // every other value gets a single OK button.
            if(this._type != MessageBoxButtons.YesNo){
                SyteriaButton okButton = new SyteriaButton(SyteriaColor.grey_bg,
                                                        "Ok",
                                                        this.cl_msg_font);
                okButton.Dock = DockStyle.Fill;
                okButton.Click += (s,e) => {
                    this._result = DialogResult.OK;
                    this.Close();
                };
                buttonPanel.Controls.Add(okButton,1,0);
            }else if(this._type == MessageBoxButtons.YesNo){
                SyteriaButton yesButton = new SyteriaButton();
                yesButton.Text="Yes";
                yesButton.Dock = DockStyle.Fill;
                // Each handler sets _result before Close, so ShowDebug can read the value after
                // ShowDialog returns.
                yesButton.Click += (s,e) => {
                    this._result = DialogResult.Yes;
                    this.Close();
                };
                SyteriaButton noButton = new SyteriaButton();
                noButton.Text="No";
                noButton.Dock = DockStyle.Fill;
                noButton.Click += (s,e) => {
                    this._result = DialogResult.No;
                    this.Close();
                };

                buttonPanel.Controls.Add(yesButton,0,0);
                buttonPanel.Controls.Add(noButton,2,0);
            }

            this.tlp.Controls.Add(msg,1,1);
            this.tlp.Controls.Add(buttonPanel,1,2);
            this.Controls.Add(this.tlp);
        }

        private void initSyteriaCustomUI()
        {
            this.Font = this.sFont;
            TopMost = true;
            // Like SyteriaMessageForm, the width must be set here before initTableLayoutPanel
            // divides by it.
            this.Size = SyteriaMessageDebugForm.default_size;
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.None;
            this.BackColor = SyteriaColor.grey_bg;

            this.initTableLayoutPanel();

            this.SizeChanged += (s,e) => {
            };

            this.Paint+= (s,e) => {
                Pen p = new Pen(this.cl_border,2);
                Graphics g = e.Graphics;

                g.DrawRectangle(p,new Rectangle(0,0,this.Width-1,this.Height-1));
                p.Dispose();
            };
        }

        private void SyteriaMessageForm_Load(object sender, EventArgs e)
        {

        }

    }

    /// <summary>
    /// Wraps each form in a blocking call. The caller's thread waits inside ShowDialog until a
    /// button closes the window.
    /// </summary>
    public static class SyteriaMessageBox{
        public static void Show(string message){
            // The using block disposes the form once ShowDialog returns. This overload discards
            // the result, so it suits plain notices.
            using(SyteriaMessageForm f = new SyteriaMessageForm(message)){
                f.ShowDialog();
            }
        }
        /// <summary>
        /// Works like Show, but uses the TextBox-based form so the user can select the message
        /// text.
        /// </summary>
        public static void ShowDebug(string message){
            using(SyteriaMessageDebugForm f = new SyteriaMessageDebugForm(message)){
                f.ShowDialog();
            }
        }
        /// <summary>
        /// The result is read inside the using block, before the form is disposed. Any value other
        /// than YesNo shows an OK button and returns OK when it is clicked.
        /// </summary>
        public static DialogResult Show(string message,MessageBoxButtons button_type){
            using(SyteriaMessageForm f = new SyteriaMessageForm(message,button_type)){
                f.ShowDialog();
                return f._result;
            }
        }
        /// <summary>
        /// Works like the two-argument Show, including the default of No when the form closes
        /// without a click, but uses the selectable-text form.
        /// </summary>
        public static DialogResult ShowDebug(string message,MessageBoxButtons button_type){
            using(SyteriaMessageDebugForm f = new SyteriaMessageDebugForm(message,button_type)){
                f.ShowDialog();
                return f._result;
            }
        }
    }
}
