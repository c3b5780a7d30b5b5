/*
 * Builds a borderless window that draws its own frame, title bar and content area, and lets
 * callers put controls into that content area. The constructor runs the designer setup and then
 * syteriaCustomForm, which docks a body panel, four 1-pixel edge strips and a table-based title
 * bar. The title bar holds an icon, a title label, an online/offline indicator and minimize,
 * maximize and close buttons. The Enable properties and DisableAllButton show or hide those
 * buttons. The shared drag flag and start_point let the mouse handlers on the title bar and label
 * move the window.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace EltaTec
{
    /// <summary>
    /// SyteriaForm based on the Form class
    /// </summary>
    public class SyteriaForm : Form
    {
        private SyteriaButton sb_close_app;
        private SyteriaButton sb_max_app;
        private SyteriaButton sb_min_app;
        private Label statusColor;
        private PictureBox appIcon;
        private Panel top, Body, left, right, bottom, pane_title;
        private System.ComponentModel.IContainer components = null;
        private Size sz_btn_title = new Size( 30, 20);
        private TableLayoutPanel tlp = new TableLayoutPanel();
        private string form_title = "SyteriaForm";
        private Label lb_title = new Label();
        /// <summary>
        /// Both status images are scaled to 20x20 once, and setStatusColor and initSyteriaTitleBar
        /// reuse them.
        /// </summary>
        private Image ic_online = new Bitmap(Properties.Resources.ic_status_online, 20, 20);
        private Image ic_offline = new Bitmap(Properties.Resources.ic_status_offline, 20, 20);
        private Color cl_title_bg = SyteriaColor.grey_bg;
        private Color cl_form_bg = SyteriaColor.grey_bg;
        private Point start_point = new Point(0, 0);
        /// <summary>
        /// Set by Form_MouseDown and cleared by Form_MouseUp; Form_MouseMove moves the window only
        /// while it is true.
        /// </summary>
        private bool drag = false;
        private Boolean _EnableDrag = true;
        private Boolean _EnableMinimize = true;
        private Boolean _EnableMaximize = true;
        private Boolean _EnableCloseButton = true;
        private Boolean _DisableAllButton;
        private Font sFont = FontClass._defaultFont;
        public SyteriaForm()
        {
            // Designer setup runs first, so the custom layout below is built on top of its size
            // and name settings.
            InitializeComponent();
            syteriaCustomForm();
        }


        private void SyteriaForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Write-only, so the current position can only be read through Location.
        /// </summary>
        public Point setLocation
        {
            set
            {
                // StartPosition must become Manual, otherwise the CenterScreen set in
                // syteriaCustomForm would replace this Location when the form is shown.
                this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                this.Location = value;
            }
        }

        /// <summary>
        /// Turning this on or off sets all four Enable properties to the same value, overwriting
        /// any earlier individual settings.
        /// </summary>
        public Boolean DisableAllButton
        {
            get { return _DisableAllButton; }
            set
            {
                _DisableAllButton = value;
                if (_DisableAllButton)
                {
                    EnableCloseButton = false;
                    EnableDrag = false;
                    EnableMaximize = false;
                    EnableMinimize = false;
                }
                else
                {
                    EnableCloseButton = true;
                    EnableDrag = true;
                    EnableMaximize = true;
                    EnableMinimize = true;
                }
            }

        }

        public Boolean EnableMaximize
        {
            get { return _EnableMaximize; }
            set
            {
                _EnableMaximize = value;
                // Hiding the button keeps its 50-pixel absolute column in the title table, so the
                // other buttons do not shift.
                if (_EnableMaximize)
                {
                    sb_max_app.Visible = true;
                }
                else
                {
                    sb_max_app.Visible = false;
                }
            }
        }

        public Boolean EnableCloseButton
        {
            get { return _EnableCloseButton; }
            set
            {
                _EnableCloseButton = value;
                if (_EnableCloseButton)
                {
                    sb_close_app.Visible = true;
                }
                else
                {
                    sb_close_app.Visible = false;
                }
            }
        }


        /// <summary>
        /// Only a flag: nothing is hidden, but the mouse handlers and the title-bar cursor check it
        /// on every event.
        /// </summary>
        public Boolean EnableDrag
        {
            get { return _EnableDrag; }
            set
            {
                _EnableDrag = value;
            }
        }

        public Boolean EnableMinimize
        {
            get { return _EnableMinimize; }
            set
            {
                _EnableMinimize = value;
                if (_EnableMinimize)
                {
                    sb_min_app.Visible = true;
                }
                else
                {
                    sb_min_app.Visible = false;
                }
            }
        }



        private void syteriaCustomForm()
        {
            this.Font = this.sFont;
            this.ForeColor = SyteriaColor.grey_1;
            this.StartPosition = FormStartPosition.CenterScreen;
            // With no system border the form draws its own outline and handles moving and
            // maximizing through the custom title bar.
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = cl_form_bg;
            // The 2-pixel padding keeps docked children off the outline drawn in Paint.
            this.Padding = new Padding(2);

            this.Paint += (object s, PaintEventArgs e) =>
            {
                // The rectangle is one pixel smaller than the client area because DrawRectangle
                // covers width+1 by height+1 pixels; at the default 442x288 client size it spans
                // 0,0 to 441,287.
                using (Pen border = new Pen(SyteriaColor.grey_1, 2)) e.Graphics.DrawRectangle(border, new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1));
            };

            this.Deactivate += (object s, EventArgs e) =>
            {
                // The window turns half transparent whenever it loses focus, and Activated
                // restores full opacity.
                this.Opacity = 0.5;
            };

            this.Activated += (object s, EventArgs e) =>
            {
                this.Opacity = 1;
            };

            ///////// create body panel
            Body = new Panel();
            Body.Dock = DockStyle.Fill;

            ///////// create top bottom left right panel
            top = new Panel();
            // Each edge strip is 1 pixel thick, and docking stretches it along its side.
            top.Size = new Size(0, 1);
            top.BackColor = cl_title_bg;
            top.Dock = DockStyle.Top;
            left = new Panel();
            left.Size = new Size(1, 0);
            left.BackColor = cl_title_bg;
            left.Dock = DockStyle.Left;
            right = new Panel();
            right.Size = new Size(1, 0);
            right.BackColor = cl_title_bg;
            right.Dock = DockStyle.Right;
            bottom = new Panel();
            bottom.Size = new Size(0, 1);
            bottom.BackColor = cl_title_bg;
            bottom.Dock = DockStyle.Bottom;

            // Body is added before the others because WinForms lays out docked controls from the
            // last added back to the first. The edge strips and title bar therefore claim their
            // space first, and the Fill panel takes what remains.
            this.Controls.Add(Body);
            initSyteriaTitleBar();
            this.Controls.Add(top); 
            this.Controls.Add(bottom);
            this.Controls.Add(right);
            this.Controls.Add(left);
        }


        private ToolTip statusTip;
        /// <summary>
        /// Every call sets the text of the same ToolTip. Calling this is what makes the indicator visible.
        /// </summary>
        public void setStatusColor(Boolean isOnline)
        {
            // The ToolTip is created on the first call and kept in statusTip for later calls.
            ToolTip t = statusTip ?? (statusTip = new ToolTip());
            statusColor.Visible = true;
            if (isOnline)
            {
                statusColor.Image = ic_online;
                t.SetToolTip(this.statusColor, "Online");
            }
            else
            {
                statusColor.Image = ic_offline;
                t.SetToolTip(this.statusColor, "Offline");
            }
        }

        public void EnableDefaultAppIcon()
        {
            appIcon.Visible = true;
        }


        public void setAppIcon(Image ic_image)
        {
            appIcon.BackgroundImage = ic_image;
            appIcon.Visible = true;
        }
        public void setTitle(string title)
        {
            lb_title.Text = title;
            // Besides the text, this switches the label to bold, Fill docking and middle-left
            // alignment, replacing the Left docking and bottom-left alignment set in
            // initSyteriaTitleBar.
            lb_title.Font = new Font(FontClass._defaultFont, FontStyle.Bold);
            lb_title.Dock = DockStyle.Fill;
            lb_title.ForeColor = SyteriaColor.grey_1;
            lb_title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        }


        private void initSyteriaTitleBar()
        {
            sb_close_app = new SyteriaButton(Properties.Resources.bt_close_app, 15, 15);
            sb_close_app.Dock = DockStyle.Fill;
            sb_close_app.Click += (object s, EventArgs e) =>
            {
                // Application.Exit ends the whole application, not just this form, and only after
                // the Yes answer.
                DialogResult dr = SyteriaMessageBox.Show("กรุณายืนยันการปิดโปรแกรม", MessageBoxButtons.YesNo);
                if (dr == DialogResult.Yes)
                {
                    Application.Exit();
                }
            };
            sb_max_app = new SyteriaButton(Properties.Resources.bt_max, 15, 15);
            sb_max_app.Dock = DockStyle.Fill;
            sb_max_app.Click += (object s, EventArgs e) =>
            {

                // Clicking again restores the normal size and centers the window on the screen.
                if (WindowState != FormWindowState.Maximized)
                {
                    WindowState = FormWindowState.Maximized;
                }
                else
                {
                    WindowState = FormWindowState.Normal;
                    CenterToScreen();
                }

            };
            sb_min_app = new SyteriaButton(Properties.Resources.bt_min, 15, 15);
            sb_min_app.Dock = DockStyle.Fill;
            sb_min_app.Click += (object s, EventArgs e) =>
            {
                WindowState = FormWindowState.Minimized;
                CenterToScreen();
            };

            ///// create panel title
            pane_title = new Panel();
            // Holds the icon, title and status indicator in column 0 of the title table, the one
            // column that stretches.
            pane_title.Size = new Size(34,34);
            pane_title.Dock = DockStyle.Fill;

            ///// create label title
            lb_title.Text = form_title;
            // Docked left after appIcon in layout order, because appIcon is added to pane_title
            // later and is therefore docked first.
            lb_title.Dock = DockStyle.Left;
            lb_title.ForeColor = SyteriaColor.grey_1;
            lb_title.TextAlign = System.Drawing.ContentAlignment.BottomLeft;

            ToolTip t = new ToolTip();
            ///// create Status Color
            statusColor = new Label();
            // The indicator image reflects the connection at construction time and changes only
            // when setStatusColor is called.
            if (SyteriaFucntion.hasInternetConnection())
            {
                statusColor.Image = ic_online;
                t.SetToolTip(this.statusColor, "Online");
            }
            else
            {
                statusColor.Image = ic_offline;
                t.SetToolTip(this.statusColor, "Offline");
            }
            statusColor.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            statusColor.Dock = DockStyle.Right;
            // The indicator stays hidden until setStatusColor is called.
            statusColor.Visible = false;
            statusColor.AutoSize = false;
            statusColor.Size = new Size(34, 34);

            ///// create AppIcon
            appIcon = new PictureBox();
            // Hidden by default; EnableDefaultAppIcon shows this bundled image, and setAppIcon
            // replaces it.
            appIcon.Dock = DockStyle.Left;
            appIcon.Size = new Size(28, 28);
            appIcon.BackgroundImage = new Bitmap(Properties.Resources.ic_app_pc_icon, 28, 28);
            appIcon.Visible = false;
            appIcon.BackgroundImageLayout = ImageLayout.Stretch;


            pane_title.Controls.Add(statusColor);
            pane_title.Controls.Add(lb_title);
            pane_title.Controls.Add(appIcon);
            tlp.Dock = DockStyle.Top;
            // The 45-pixel height is the sum of the three rows: 1 + 34 + 10.
            tlp.Size = new Size(this.Width, 45);
            tlp.BackColor = this.cl_title_bg;
            tlp.ColumnCount = 4;
            tlp.RowCount = 3;

            // Column 0 takes all width left after the three 50-pixel button columns; on a
            // 442-pixel-wide client that leaves about 292 pixels, before padding and edge strips.
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tlp.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tlp.RowStyles.Add(new RowStyle(SizeType.Absolute, 1F));
            tlp.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
            tlp.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));

            tlp.Controls.Add(pane_title,0,1);

            Panel p = new Panel();
            p.Dock = DockStyle.Fill;
            p.BackColor = SyteriaColor.grey_2;
            p.Size = new Size(10, 10);
            // A 10-pixel grey_2 strip in the bottom row spans all four columns and separates the
            // title bar from the body.
            tlp.Controls.Add(p,0,2);
            tlp.Controls.Add(sb_min_app, 1,1);
            tlp.Controls.Add(sb_max_app, 2, 1);
            tlp.Controls.Add(sb_close_app, 3, 1);
            tlp.SetColumnSpan(p, 4);
            this.Controls.Add(tlp);

            // Double-clicking the title bar toggles maximize the same way the maximize button
            // does, but only while maximizing is enabled.
            tlp.MouseDoubleClick += (object s, MouseEventArgs e) =>
            {
                if (_EnableMaximize)
                {
                    if (WindowState != FormWindowState.Maximized)
                    {
                        WindowState = FormWindowState.Maximized;
                    }
                    else
                    {
                        WindowState = FormWindowState.Normal;
                        CenterToScreen();
                    }
                }
            };
            tlp.MouseEnter += (object s, EventArgs e) =>
            {
                // The move cursor appears only when dragging is enabled and the window is not
                // maximized.
                if (_EnableDrag && WindowState != FormWindowState.Maximized)
                {
                    this.Cursor = Cursors.SizeAll;
                }
            };
            tlp.MouseLeave += (object s, EventArgs e) =>
            {
                this.Cursor = Cursors.Arrow;
            };
            // The title table and the title label share these three handlers, so a press on either
            // one starts a drag.
            tlp.MouseDown += new MouseEventHandler(Form_MouseDown);
            tlp.MouseMove += new MouseEventHandler(Form_MouseMove);
            tlp.MouseUp += new MouseEventHandler(Form_MouseUp);
            lb_title.MouseDoubleClick += (object s, MouseEventArgs e) =>
            {
                if (_EnableMaximize)
                {
                    if (WindowState != FormWindowState.Maximized)
                    {
                        WindowState = FormWindowState.Maximized;
                    }
                    else
                    {
                        WindowState = FormWindowState.Normal;
                        CenterToScreen();
                    }
                }
            };
            lb_title.MouseEnter += (object s, EventArgs e) =>
            {
                if (_EnableDrag && WindowState != FormWindowState.Maximized)
                {
                    this.Cursor = Cursors.SizeAll;
                }
            };
            lb_title.MouseLeave += (object s, EventArgs e) =>
            {
                this.Cursor = Cursors.Arrow;

            };
            // The label covers much of the title area, so it needs the same drag handlers as the
            // table, or a press on the text would not start a drag.
            lb_title.MouseDown += new MouseEventHandler(Form_MouseDown);
            lb_title.MouseMove += new MouseEventHandler(Form_MouseMove);
            lb_title.MouseUp += new MouseEventHandler(Form_MouseUp);
        }

        public void addBody(Control ct)
        {
            // Callers place their content here instead of in Controls, so it sits inside the frame
            // and below the title bar.
            this.Body.Controls.Add(ct);
        }
        

        //////////////////////////////////////////////////////////////////////////////////////////
        //////////////////////////////////// form drag ///////////////////////////////////////
        //////////////////////////////////////////////////////////////////////////////////////////

        private void Form_MouseDown(object sender, MouseEventArgs e)
        {
            // start_point is the press position relative to the control that was clicked, and it
            // is the grab point kept under the cursor while dragging.
            if (_EnableDrag)
            {
                drag = true;
                start_point = new Point(e.X, e.Y);
            }
        }

        private void Form_MouseUp(object sender, MouseEventArgs e)
        {
            // The flag is cleared only while dragging is enabled, but Form_MouseMove checks
            // _EnableDrag as well, so disabling drag stops movement either way.
            if (_EnableDrag)
            {
                drag = false;
            }
        }

        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (_EnableDrag)
            {
                if (drag)
                {
                    // With no border, the client origin equals Location. Example: form at
                    // (100,100), press at (10,5), pointer moves 3 right so e is (13,5);
                    // PointToScreen gives (113,105), and subtracting start_point gives (103,100),
                    // moving the window 3 pixels with the cursor.
                    Point p1 = new Point(e.X, e.Y);
                    Point p2 = PointToScreen(p1);
                    Point p3 = new Point(p2.X - this.start_point.X,
                                         p2.Y - this.start_point.Y);
                    this.Location = p3;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components stays null unless designer-created components are added, so only the base
            // disposal runs in that case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets a 442x288 default client size and wires the empty Load handler. ResumeLayout(false)
        /// applies the changes without forcing an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SyteriaForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(442, 288);
            this.Name = "SyteriaForm";
            this.Text = "SyteriaForm";
            this.Load += new System.EventHandler(this.SyteriaForm_Load);
            this.ResumeLayout(false);
        }

    }
}
