/*
 * Shows one download-history record in a modal detail window and tells the caller whether the user
 * chose to delete it. The constructor stores the record before building the controls, because the
 * value labels read its name, author, download user and download date as they are created. Caption
 * and value labels sit in pairs across the first four table rows, and the Delete and Cancel
 * buttons each span both columns below them. Neither button deletes anything: each only sets
 * DialogResult and hands Abort or Cancel back to the caller.
 */
using EltaTec;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenleTia
{
    public class FrmDHDialog : SyteriaForm
    {


        private TableLayoutPanel tlp;
        /// <summary>
        /// Fields ending in an underscore hold the bold, right-aligned captions, and their
        /// unsuffixed partners hold the left-aligned values taken from sdh.
        /// </summary>
        private Label lb_title_, lb_title;
        private Label lb_author_, lb_author;
        private Label lb_dh_user_, lb_dh_user;
        private Label lb_dh_record_, lb_dh_record;
        private SyteriaButton sb_close,sb_delete;
        private Panel pane_main;
        /// <summary>
        /// Record shown by the dialog; it is set once in the constructor and only read afterwards.
        /// </summary>
        private SyteriaDownloadHistory sdh;
        private System.ComponentModel.IContainer components = null;
        public FrmDHDialog(SyteriaDownloadHistory sdh_)
        {
            InitializeComponent();

            // Must be assigned before initControls, which dereferences sdh for every value label,
            // so a null record fails there.
            sdh = sdh_;

            initSyteriaForm();
            initControls();

        }

        private void initControls()
        {
            pane_main = new Panel { Dock = DockStyle.Fill };
            
            lb_title_ = new Label
            {
                Text = "Title : ",
                Dock = DockStyle.Fill,
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleRight
            };
            // Builds a bold copy of the label's inherited font; each caption repeats this step.
            lb_title_.Font = new Font(lb_title_.Font, System.Drawing.FontStyle.Bold);
            lb_author_ = new Label
            {
                Text = "Author : ",
                Dock = DockStyle.Fill,
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleRight
            };
            lb_author_.Font = new Font(lb_author_.Font, System.Drawing.FontStyle.Bold);
            lb_dh_user_ = new Label
            {
                Text = "Download User : ",
                Dock = DockStyle.Fill,
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleRight
            };
            lb_dh_user_.Font = new Font(lb_dh_user_.Font, System.Drawing.FontStyle.Bold);
            lb_dh_record_ = new Label
            {
                Text = "Download Date : ",
                Dock = DockStyle.Fill,
                ForeColor = Color.White,
                TextAlign = ContentAlignment.MiddleRight
            };
            lb_dh_record_.Font = new Font(lb_dh_record_.Font, System.Drawing.FontStyle.Bold);

            lb_title = new Label
            {
                Text = sdh.name,
                Dock = DockStyle.Fill,
                ForeColor = SyteriaColor.grey_1,
                TextAlign = ContentAlignment.MiddleLeft
            };
            lb_author = new Label
            {
                Text = sdh.author,
                Dock = DockStyle.Fill,
                ForeColor = SyteriaColor.grey_1,
                TextAlign = ContentAlignment.MiddleLeft
            };
            lb_dh_user = new Label
            {
                Text = sdh.download_history_user,
                Dock = DockStyle.Fill,
                ForeColor = SyteriaColor.grey_1,
                TextAlign = ContentAlignment.MiddleLeft
            };
            lb_dh_record = new Label
            {
                Text = sdh.download_record_date,
                Dock = DockStyle.Fill,
                ForeColor = SyteriaColor.grey_1,
                TextAlign = ContentAlignment.MiddleLeft
            };


            //DIALOG RESULT = CANCEL
            sb_close = new SyteriaButton("Cancel") { Dock = DockStyle.Fill };
            // Setting DialogResult on a form shown with ShowDialog closes it and makes ShowDialog
            // return this value, so no explicit Close is needed.
            sb_close.Click += (s, e) => { DialogResult = DialogResult.Cancel; };

            //DIALOG RESULT = ABORT
            sb_delete = new SyteriaButton(Properties.Resources.ic_bin, 40, 40, "Delete History") { Dock = DockStyle.Fill };
            // Abort is the only value this form uses to signal the delete choice, so the caller
            // must check for it and remove the record itself.
            sb_delete.Click += (s, e) => { DialogResult = DialogResult.Abort; };


            tlp = SyteriaFucntion.CreateTableLayoutPanel(new string[]{ "30P","70P"}, new string[] { "20P", "20P", "20P", "20P", "50A","50A" }, DockStyle.Fill);
            tlp.Controls.Add(lb_title_, 0, 0);
            tlp.Controls.Add(lb_title, 1, 0);
            tlp.Controls.Add(lb_author_, 0, 1);
            tlp.Controls.Add(lb_author, 1, 1);
            tlp.Controls.Add(lb_dh_user_, 0, 2);
            tlp.Controls.Add(lb_dh_user, 1, 2);
            tlp.Controls.Add(lb_dh_record_, 0, 3);
            tlp.Controls.Add(lb_dh_record, 1, 3);
            // Each button covers both columns, so it stretches across the full width of row 4 or
            // row 5.
            tlp.SetColumnSpan(sb_delete, 2);
            tlp.SetColumnSpan(sb_close, 2);
            tlp.Controls.Add(sb_delete, 0, 4);
            tlp.Controls.Add(sb_close, 0, 5);


            pane_main.Controls.Add(tlp);
            addBody(pane_main);
        }



        private void initSyteriaForm()
        {
            setTitle("Book Detail");
            DisableAllButton = true;
            // Fixed size; initControls does not resize the form.
            Size = new System.Drawing.Size(600, 400);
            ShowInTaskbar = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not on the finalizer
            // path where disposing is false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Text = "FrmDHDialog";
        }

    }
}
