/*
 * A Panel wrapping a TextBox that fills it, in the shared font and text grey. Only PasswordChar is
 * forwarded; every other text setting goes through the public textBox field.
 */
using System.Windows.Forms;

namespace EltaTec
{
    /// <summary>
    /// A panel holding one TextBox, reached through textBox.
    /// </summary>
    public class SyteriaTextBox : Panel
    {
        public TextBox textBox = new TextBox();

        public SyteriaTextBox()
        {
            textBox.Font = FontClass._defaultFont;
            textBox.ForeColor = SyteriaColor.grey_1;
            textBox.Dock = DockStyle.Fill;
            Controls.Add(textBox);
        }

        public char PasswordChar
        {
            get { return textBox.PasswordChar; }
            set { textBox.PasswordChar = value; }
        }
    }
}
