/*
 * A Label made to act as a flat button. Each constructor stores its text, colours or image first,
 * then calls initSyteriaCustomUI, which applies the font and colours and hooks the paint and mouse
 * handlers. Those handlers draw a one-pixel outline and swap the background as the pointer enters,
 * presses, releases and leaves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EltaTec
{
    /// <summary>
    /// A clickable Label in the manner of SyteriaToggleButton, with an optional scaled image.
    /// </summary>
    public class SyteriaButton : Label
    {
        private Color cl_button_bg = SyteriaColor.grey_bg;
        private Color cl_button_border_hi = Color.FromArgb(63, 188, 239);
        private Color cl_button_hilight = Color.FromArgb(235, 235, 235);
        private Color cl_font_text = SyteriaColor.grey_1;

        public SyteriaButton()
        {
            initSyteriaCustomUI();
        }

        public SyteriaButton(string text)
        {
            Text = text;
            initSyteriaCustomUI();
        }

        public SyteriaButton(Color cl_bg, string text, Color cl_text)
        {
            cl_button_bg = cl_bg;
            cl_font_text = cl_text;
            Text = text;
            initSyteriaCustomUI();
        }

        public SyteriaButton(Image img, int img_width, int img_height)
        {
            // new Bitmap(img, w, h) makes a scaled copy, so the button shows the image at exactly
            // img_width by img_height pixels and the caller's image is left untouched.
            Image = new Bitmap(img, img_width, img_height);
            initSyteriaCustomUI();
        }

        public SyteriaButton(Image img, int img_width, int img_height, string text)
        {
            Image = new Bitmap(img, img_width, img_height);
            ImageAlign = ContentAlignment.MiddleLeft;
            Text = text;
            initSyteriaCustomUI();
        }

        public Image setImage
        {
            set { Image = value; }
        }

        private void initSyteriaCustomUI()
        {
            Font = FontClass._defaultFont;
            BackColor = cl_button_bg;
            ForeColor = cl_font_text;
            TextAlign = ContentAlignment.MiddleCenter;
            Paint += (s, e) =>
            {
                // Width - 1 and Height - 1 keep the right and bottom edges inside the control,
                // because DrawRectangle's outline reaches one pixel past the given size.
                e.Graphics.DrawRectangle(new Pen(cl_button_hilight, 1), new Rectangle(0, 0, Width - 1, Height - 1));
            };
            MouseEnter += (s, e) =>
            {
                Cursor = Cursors.Hand;
                BackColor = cl_button_hilight;
            };
            MouseLeave += (s, e) =>
            {
                Cursor = Cursors.Arrow;
                BackColor = cl_button_bg;
            };
            MouseDown += (s, e) => { BackColor = cl_button_border_hi; };
            // Release goes back to the hover colour rather than the base one, since the pointer is
            // normally still over the button; MouseLeave restores cl_button_bg.
            MouseUp += (s, e) => { BackColor = cl_button_hilight; };
        }
    }
}
