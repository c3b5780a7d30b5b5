/*
 * Tests the EltaTec control library: the borderless SyteriaForm with its drag and close handling,
 * message boxes and the debug box, table layouts built from size strings, toggle buttons and
 * toggle groups, and simple control properties. The drag handlers are private, so they are called
 * by reflection with made-up mouse arguments. Message boxes are modal, so each answer is
 * registered before Show is called.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using EltaTec;
using Xunit;

namespace FenleTia.Tests
{
    public class EltaTecTests
    {
        /// <summary>
        /// Calls a private mouse handler of SyteriaForm and passes the form itself as the sender.
        /// </summary>
        static void Invoke(object o, string name, MouseEventArgs e)
        {
            typeof(SyteriaForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { o, e });
        }

        [Fact]
        public void SyteriaFormIsBorderlessWithTitleBodyAndButtons()
        {
            using (SyteriaForm f = new SyteriaForm())
            {
                Label body = new Label { Text = "body" };
                f.setTitle("Title");
                f.addBody(body);
                f.Show();
                Assert.Equal(FormBorderStyle.None, f.FormBorderStyle);
                Assert.Same(f, body.FindForm());
                Assert.NotNull(UI.Find<Label>(f, l => l.Text == "Title"));
                // A drag moves the window by the mouse's travel since the press.
                System.Drawing.Point start = f.Location;
                // Press at (10,5), move to (14,8) and release: the form should move by (4,3), the
                // mouse's travel since the press.
                Invoke(f, "Form_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0));
                Invoke(f, "Form_MouseMove", new MouseEventArgs(MouseButtons.Left, 0, 14, 8, 0));
                Invoke(f, "Form_MouseUp", new MouseEventArgs(MouseButtons.Left, 1, 14, 8, 0));
                Assert.Equal(new System.Drawing.Point(start.X + 4, start.Y + 3), f.Location);
                // Close asks first; No keeps the window.
                var asked = UI.AnswerMessage("No");
                UI.Click(Library.Field<SyteriaButton>(f, "sb_close_app"));
                Assert.Equal("กรุณายืนยันการปิดโปรแกรม", asked.Value);
                Assert.True(f.Visible);
                // Setting DisableAllButton also turns off dragging and hides the close button.
                f.DisableAllButton = true;
                Assert.False(f.EnableDrag);
                Assert.False(Library.Field<SyteriaButton>(f, "sb_close_app").Visible);
            }
        }

        [Fact]
        public void MessageBoxReturnsTheChoice()
        {
            // Each answer is queued before Show, because Show does not return until the box has
            // been answered.
            UI.AnswerMessage("Yes");
            Assert.Equal(DialogResult.Yes, SyteriaMessageBox.Show("sure?", MessageBoxButtons.YesNo));
            UI.AnswerMessage("No");
            Assert.Equal(DialogResult.No, SyteriaMessageBox.Show("sure?", MessageBoxButtons.YesNo));
            UI.AnswerMessage("Ok");
            Assert.Equal(DialogResult.OK, SyteriaMessageBox.Show("note", MessageBoxButtons.OK));
            // Any other kind of box gets the Ok button, so it can be closed.
            UI.AnswerMessage("Ok");
            // OKCancel has no button of its own here, so the box only has Ok and returns OK.
            Assert.Equal(DialogResult.OK, SyteriaMessageBox.Show("note", MessageBoxButtons.OKCancel));
        }

        [Fact]
        public void DebugMessageBoxReturnsTheChoice()
        {
            // The debug box is a different form type and is answered by clicking its Yes button by
            // text.
            UI.WhenShown<SyteriaMessageDebugForm>(f => UI.Click(UI.Find<SyteriaButton>(f, b => b.Text == "Yes")));
            Assert.Equal(DialogResult.Yes, SyteriaMessageBox.ShowDebug("trace", MessageBoxButtons.YesNo));
        }

        [Fact]
        public void TableLayoutSpecsGiveAutoAbsoluteAndPercent()
        {
            // The letter sets the size type and the number sets the size: "A" is AutoSize, "120A"
            // is Absolute 120, "25p" is Percent 25, "P100" is Percent 100; the letter may come
            // before or after the number and either case gives Percent.
            TableLayoutPanel t = SyteriaFucntion.CreateTableLayoutPanel(new[] { "A", "120A", "25p" }, new[] { "P100", "x" }, DockStyle.Fill);
            Assert.Equal(3, t.ColumnCount);
            // Grey text on the grey background.
            Assert.Equal(SyteriaColor.grey_1, t.ForeColor);
            Assert.Equal(SyteriaColor.grey_bg, t.BackColor);
            Assert.Equal(2, t.RowCount);
            Assert.Equal(SizeType.AutoSize, t.ColumnStyles[0].SizeType);
            Assert.Equal(SizeType.Absolute, t.ColumnStyles[1].SizeType);
            Assert.Equal(120, t.ColumnStyles[1].Width);
            Assert.Equal(SizeType.Percent, t.ColumnStyles[2].SizeType);
            Assert.Equal(25, t.ColumnStyles[2].Width);
            Assert.Equal(SizeType.Percent, t.RowStyles[0].SizeType);
            Assert.Equal(100, t.RowStyles[0].Height);
            // Text with neither letter is autosize; a number that does not parse is 0.
            Assert.Equal(SizeType.AutoSize, t.RowStyles[1].SizeType);
            // In "zzA" the text next to the letter does not parse, so the width is 0.
            Assert.Equal(0, SyteriaFucntion.CreateTableLayoutPanel(new[] { "zzA" }, new string[0], DockStyle.None).ColumnStyles[0].Width);
        }

        [Fact]
        public void ToggleButtonClickFlipsStateAndRaisesToggleChanged()
        {
            // Each click flips ToggleState and raises ToggleChanged, so two clicks give a state of
            // off and two events.
            SyteriaToggleButton b = new SyteriaToggleButton("Shelf");
            int raised = 0;
            b.ToggleChanged += (s, e) => raised++;
            UI.Click(b);
            Assert.True(b.ToggleState);
            UI.Click(b);
            Assert.False(b.ToggleState);
            Assert.Equal(2, raised);
            // A button's own text colour comes back when it is toggled off.
            SyteriaToggleButton red = new SyteriaToggleButton("Red", System.Drawing.Color.Red, SyteriaColor.grey_bg);
            UI.Click(red);
            UI.Click(red);
            Assert.Equal(System.Drawing.Color.Red, red.ForeColor);
        }

        [Fact]
        public void SetToggleAtTurnsOneOnAndTheOthersOff()
        {
            SyteriaToggleButton a = new SyteriaToggleButton("a"), b = new SyteriaToggleButton("b");
            // The collection initializer works because the group takes buttons through Add.
            SyteriaToggleGroup g = new SyteriaToggleGroup { a, b };
            // The button turned on is also disabled, so clicking it cannot turn it off, while the
            // others stay enabled.
            g.SetToggleAt(b);
            Assert.True(b.ToggleState);
            Assert.False(b.Enabled);
            Assert.False(a.ToggleState);
            Assert.True(a.Enabled);
            // A button that is not in the group turns every member off and none on.
            g.SetToggleAt(new SyteriaToggleButton("outside"));
            Assert.False(a.ToggleState || b.ToggleState);
        }

        [Fact]
        public void ControlsTakeTheirValues()
        {
            int clicks = 0;
            SyteriaButton button = new SyteriaButton(SyteriaColor.grey_bg, "Ok", SyteriaColor.grey_1);
            button.Click += (s, e) => clicks++;
            UI.Click(button);
            Assert.Equal(1, clicks);
            // PasswordChar is passed through to the inner textBox.
            SyteriaTextBox box = new SyteriaTextBox { PasswordChar = '*' };
            Assert.Equal('*', box.textBox.PasswordChar);
            // 100 is accepted and 101 throws, so setting Value checks it against the upper bound.
            SyteriaProgressBar bar = new SyteriaProgressBar { Value = 100 };
            Assert.Throws<ArgumentOutOfRangeException>(() => bar.Value = 101);
            Assert.NotNull(new SyteriaWaitingBar().Image);
        }
    }
}
