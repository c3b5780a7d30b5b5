/*
 * A Label that acts as a two-state toggle button. Each constructor sets up colours, text or a
 * scaled image, and then calls initSyteriaCustomUI, which subscribes the event handlers. In the
 * untoggled state the control uses cl_button_bg with cl_font_text. In the toggled state the
 * highlight blue becomes the background and cl_button_bg becomes the text colour. A click flips
 * the state and raises ToggleChanged, while setting ToggleState only applies the colours. Paint
 * always draws a thin grey frame, and hovering over an untoggled button draws a thicker blue frame
 * straight onto the screen, which MouseLeave clears with Invalidate.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
namespace EltaTec
{
    /// <summary>
    /// Summary description for SyteriaToggleButton.
    /// </summary>
    public class SyteriaToggleButton : Label
    {
            //Toggle
        private Color cl_button_bg = SyteriaColor.grey_bg;
        /// <summary>
        /// This colour serves as the hover frame, the pressed background and the toggled
        /// background.
        /// </summary>
        private Color cl_button_border_hi = Color.FromArgb(63, 188, 239);
        private Color cl_button_border = Color.White;
        private Color cl_button_hilight = Color.FromArgb(235, 235, 235);
        private Color cl_font_text = SyteriaColor.grey_1;

        private Font sFont = FontClass._defaultFont;
        //Image
        private Image img_button;

        private bool _isToggled = false;
        /// <summary>
        /// Assigning this applies the matching colours but does not raise ToggleChanged; only a
        /// click does.
        /// </summary>
        public bool ToggleState
        {
            get { return _isToggled; }
            set
            {
                _isToggled = value;

                if (!_isToggled)
                {
                    BackColor = cl_button_bg;
                    ForeColor = cl_font_text;
                }
                else
                {
                    BackColor = cl_button_border_hi;
                    ForeColor = cl_button_bg;
                }
            }
        }
        public event ToggleChangedEventHandler ToggleChanged;
        /// <summary>
        /// This is the raiser of the event ToggleChangeEventHandler
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected virtual void OnChanged(EventArgs e)
        {
            if (ToggleChanged != null)
                ToggleChanged(this, e);

        }




        // CONSTRUCTORS

        public SyteriaToggleButton(Color cl_bg)
            : base()
        {
            // Assigned before initSyteriaCustomUI so the background set there, and every later
            // reset to the untoggled look, uses this colour.
            cl_button_bg = cl_bg;
            // Paint derives its frame from Width and Height, so the frame follows any later resize
            // of this small starting size.
            Size = new Size(5, 5);
            InitializeComponent();
            initSyteriaCustomUI();        
        }
        public SyteriaToggleButton()
            : base()
        {
            Size = new Size(5, 5);
            InitializeComponent();
            initSyteriaCustomUI();

        }
        public SyteriaToggleButton(String text)
        {
            InitializeComponent();

            Text = text;
            ForeColor = cl_font_text;
            TextAlign = ContentAlignment.MiddleCenter;
            initSyteriaCustomUI();
        }
        public SyteriaToggleButton(String text, Color cl_text, Color cl_bg)
        {

            // Stored before initSyteriaCustomUI so that untoggling restores these colours, and so
            // that toggled text is drawn in this background colour.
            cl_button_bg = cl_bg;
            cl_font_text = cl_text;
            InitializeComponent();

            Text = text;
            ForeColor = cl_text;

            TextAlign = ContentAlignment.MiddleCenter;


            initSyteriaCustomUI();

        }
        public SyteriaToggleButton(Image img, int img_width, int img_height)
        {
            // Overwritten with the same colour by initSyteriaCustomUI, so its place before
            // InitializeComponent has no effect.
            BackColor = cl_button_bg;
            InitializeComponent();

            initImage(img, img_width, img_height);

            ImageAlign = ContentAlignment.MiddleCenter;
            initSyteriaCustomUI();

        }
        public SyteriaToggleButton(Image img, int img_width, int img_height, String text)
        {
            InitializeComponent();

            Text = text;


            BackColor =  cl_button_bg;

            initImage(img, img_width, img_height);


            ForeColor = cl_font_text;
            TextAlign = ContentAlignment.MiddleCenter;
            ImageAlign = ContentAlignment.MiddleCenter;

            initSyteriaCustomUI();
        }

        private void initImage(Image img, int width, int height)
        {
            // The Bitmap constructor scales the image to width by height, and this control owns
            // the copy and disposes it in Dispose.
            img_button = new Bitmap(img, width, height);
            Image = img_button;
        }

        private void initSyteriaCustomUI()
        {
            Font = sFont;
            // This handler restores the state colours only when the control is re-enabled;
            // disabling leaves the colours unchanged.
            EnabledChanged += new EventHandler((s, e) =>
            {
                if (Enabled)
                {
                    if (!_isToggled)
                    {
                        BackColor = cl_button_bg;
                    }
                    else
                    {
                        BackColor = cl_button_border_hi;
                    }
                }


            });
            Paint += new PaintEventHandler((s, e) =>
            {
                // Width - 1 and Height - 1 keep the one-pixel pen inside the client area; for a
                // 100 by 30 control the frame spans pixels 0 to 99 and 0 to 29.
                using (Pen border = new Pen(cl_button_hilight, 1)) e.Graphics.DrawRectangle(border, new Rectangle(0, 0, Width - 1, Height - 1));

            });
            BackColor = cl_button_bg;

            MouseEnter += new EventHandler((s, e) =>
            {
                // A toggled button shows no hover cursor or frame, since it already uses the
                // highlight background.
                if (!_isToggled)
                {
                    Cursor = Cursors.Hand;
                    createRec(3, new Point(0, 0), Size);
                }
            });
            MouseDown += new MouseEventHandler((s, e) =>
            {
                // This sets the pressed look on any mouse button. Click then sets the final
                // colours for the new state.
                BackColor = cl_button_border_hi;
            });
            MouseUp += new MouseEventHandler((s, e) =>
            {
            });
            MouseLeave += new EventHandler((s, e) =>
            {
                if (!_isToggled)
                {
                    Cursor = Cursors.Arrow;
                    // The hover frame from createRec is not drawn in Paint, so repainting removes
                    // it.
                    Invalidate();
                    BackColor = cl_button_bg;
                }

            });

            Click += new EventHandler((s, e) =>
            {


                if (_isToggled)
                {
                    _isToggled = false;
                    BackColor = cl_button_bg;
                    ForeColor = cl_font_text;
                }
                else
                {
                    _isToggled = true;
                    BackColor = cl_button_border_hi;
                    ForeColor = cl_button_bg;

                }
                // The event is raised after the flag and colours change, so handlers reading
                // ToggleState see the new value.
                OnChanged(EventArgs.Empty);




            });
        }
        private void createRec(int borders, Point startpoint, Size s)
        {
            // Drawing through CreateGraphics happens outside Paint, so the frame disappears at the
            // next repaint of the control.
            Graphics g = this.CreateGraphics();
            Pen drawer = new Pen(cl_button_border_hi, borders);

            // The pen is centred on the rectangle edge, so a width of 3 puts roughly half of each
            // stroke outside the right and bottom bounds.
            g.DrawRectangle(drawer, new Rectangle(startpoint.X, startpoint.Y, s.Width - 1, s.Height - 1));
            drawer.Dispose();
            g.Dispose();


        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                // The scaled bitmap from initImage is released here, together with the components
                // container.
                img_button?.Dispose();

            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;
        private void InitializeComponent()
        {

            this.components = new System.ComponentModel.Container();

        }

    }
}
