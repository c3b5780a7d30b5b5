/*
 * Lets the user choose what to do with a book, with one button per choice. Each button sets a
 * different DialogResult, which closes the form when it is shown with ShowDialog: OK for slide
 * reading, Yes for flip reading, No for returning the book, Ignore for details and Cancel for
 * cancelling.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EltaTec;

namespace FenleTia
{
    public class FrmDialogOpenBook : SyteriaForm
    {
        private SyteriaButton sb_read;
        private SyteriaButton sb_return;
        private SyteriaButton sb_flip;
        private SyteriaButton sb_close;
        private SyteriaButton sb_viewdetail;
        private TableLayoutPanel tlp;
        private Panel pane_main;
        /// <summary>
        /// Loaded from the project resources for each new dialog and handed to the buttons built in
        /// initControls.
        /// </summary>
        private System.Drawing.Image ic_read = Properties.Resources.ic_bookshelf;
        private System.Drawing.Image ic_return = Properties.Resources.ic_return_book;
        private System.Drawing.Image ic_flip = Properties.Resources.ic_flipbook;
        private System.Drawing.Image ic_viewdetail = Properties.Resources.ic_bookdetail;
        private IContainer components = null;


        /// <summary>
        /// initControls runs after initSyteriaForm, so the buttons go into a form that already has
        /// its title and size.
        /// </summary>
        public FrmDialogOpenBook()
        {
            InitializeComponent();
            initSyteriaForm();
            initControls();
        }


        private void initControls() {
            pane_main = new Panel();
            pane_main.Dock = DockStyle.Fill;

            sb_read = new SyteriaButton(ic_read, 40, 40, "Read Slide Book");
            sb_read.Dock = DockStyle.Fill;
            sb_read.Click += (s, e) =>
            {
                DialogResult = DialogResult.OK;
            };

            sb_flip = new SyteriaButton(ic_flip, 40, 40, "Read Flip Book");
            sb_flip.Dock = DockStyle.Fill;
            sb_flip.Click += (s, e) =>
            {
                DialogResult = DialogResult.Yes;
            };

            sb_return = new SyteriaButton(ic_return, 40, 40, "Return Book");
            sb_return.Dock = DockStyle.Fill;
            sb_return.Click += (s, e) =>
            {
                // No is set only after the user confirms. Answering No in the message box leaves
                // the dialog open with nothing chosen.
                DialogResult confirmation = SyteriaMessageBox.Show("หนังสือ 1 เล่มจะถูกลบออกไป \n กรุณายืนยันการลบ", MessageBoxButtons.YesNo);

                if (confirmation == DialogResult.Yes)
                {
                    DialogResult = DialogResult.No;
                }
            };

            sb_viewdetail = new SyteriaButton(ic_viewdetail,40,40,"View Details");
            sb_viewdetail.Dock = DockStyle.Fill;
            sb_viewdetail.Click += (s, e) =>
            {
                DialogResult = DialogResult.Ignore;
            };

            sb_close = new SyteriaButton("Cancel");
            sb_close.Dock = DockStyle.Fill;
            sb_close.Click += (s, e) =>
            {
                DialogResult = DialogResult.Cancel;
            };



            // Controls.Add takes (column, row), so the five buttons go down column 0, one per
            // cell, in the order Read, Return, View Details, Flip, Cancel; the five-entry array is
            // passed as the second argument.
            var cols = new[] { "20P", "20P", "20P","20P","20P" };
            var rows = new[] { "100P" };
            tlp = SyteriaFucntion.CreateTableLayoutPanel(rows, cols, DockStyle.Fill);

            tlp.Controls.Add(sb_read, 0, 0);
            tlp.Controls.Add(sb_return, 0, 1);
            tlp.Controls.Add(sb_viewdetail, 0, 2);
            tlp.Controls.Add(sb_flip, 0, 3);
            // Cancel sits in the last row.
            tlp.Controls.Add(sb_close, 0, 4);
            pane_main.Controls.Add(tlp);
            addBody(pane_main);

        }

        private void initSyteriaForm() {
            setTitle("Choose Read Type");
            DisableAllButton = true;
            Size = new System.Drawing.Size(400, 300);
            ShowInTaskbar = false;

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            this.Text = "FrmDialogOpenBook";
        }

    }
}
