/*
 * Lets the user list, add and delete page notes for one book through the shared database
 * FrmMain.dba, and pick a note to jump to its page. The constructor records the book id, the
 * current page and a width derived from the caller's size before building the form, because
 * initControls and the note list read those fields. Each add or delete goes to the database first
 * and is followed by refreshNoteList, which rebuilds every row from a fresh query. Clicking a note
 * closes the form with changePage true and targetPage set; closing any other way leaves targetPage
 * at -1.
 */
using EltaTec;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FenleTia
{
    public class FrmNote : SyteriaForm
    {
        /// <summary>
        /// Shared by all instances and created once; every note row reuses ic_stop for its delete
        /// button.
        /// </summary>
        private static Image ic_stop = new Bitmap(Properties.Resources.ic_stopp, 32, 32);
        private static Image ic_note = new Bitmap(Properties.Resources.ic_bookmark, 32, 32);

        private Panel pane_main,list_note,add_note;
        private int target_page = -1;
        private SyteriaButton stb_close;
        private Label lb_note_text;
        private SyteriaTextBox stb_note_text;
        private SyteriaButton sb_add_note ;
        private int width_, height_;
        private string book_id_;
        private List<SyteriaNote> lsn;
        /// <summary>
        /// Captured when the form is constructed, so this form keeps using whatever object
        /// FrmMain.dba held at that moment.
        /// </summary>
        private Database db = FrmMain.dba;
        private bool _ok = false;
        private int current_page_;
        private System.ComponentModel.IContainer components = null;
        public int targetPage //if -1 dont change page if not -1 change page to target page 
        {
            get { return target_page; }
        }
        
        public void initControls()
        {
            // Runs after initSyteriaForm, so this size replaces the 400x400 set there. Example: width
            // 1200 gives width_ 1100, so the form is 880 wide and 320 high.
            Size = new System.Drawing.Size((int)(width_ * 0.8), (int)(height_ * 0.8));
            CenterToParent();
            ShowInTaskbar =false;

            pane_main = new Panel { Dock = DockStyle.Fill };

            list_note = new Panel { Dock = DockStyle.Fill };
            list_note.AutoScrollMinSize = new Size(100, 100);
            // add_note
            add_note = new Panel { Dock = DockStyle.Fill, Size = new Size(33, 33) };
            lb_note_text = new Label { ForeColor = SyteriaColor.grey_1, Text = "Page " + current_page_ + " Note Text ", Dock = DockStyle.Left, AutoSize = true, TextAlign= ContentAlignment.MiddleCenter };
            stb_note_text = new SyteriaTextBox { Dock = DockStyle.Left, Size = new Size(width_, 33) };
            stb_note_text.textBox.Text = "";

            sb_add_note = new SyteriaButton(ic_note, 32, 32) { Dock = DockStyle.Right, Size = new Size(33, 33) };
            
            // The note is always stored for current_page_, the page given to the constructor,
            // together with the text box contents as entered.
            sb_add_note.Click += (s, e) =>
            {
                string txt = stb_note_text.textBox.Text;
                db.updateDB(new SyteriaNote(book_id_,txt, current_page_));
                refreshNoteList();
            };
            // Docked controls are laid out from the last added to the first, so the label takes
            // the far left, the text box sits right after it and the button stays on the right.
            add_note.Controls.Add(sb_add_note);
            add_note.Controls.Add(stb_note_text);
            add_note.Controls.Add(lb_note_text);


            stb_close = new SyteriaButton("Close") { Size = new Size(40, 30), Dock = DockStyle.Fill };

            stb_close.Click += (s, e) => {
                this.Close();
            };





            TableLayoutPanel main_pane = SyteriaFucntion.CreateTableLayoutPanel(new string[] { "P100"}, new string[] { "A33", "P90", "P10" }, DockStyle.Fill);
            main_pane.Controls.Add(add_note, 0, 0);
            main_pane.Controls.Add(list_note, 0, 1);
            main_pane.Controls.Add(stb_close, 0, 2);


            pane_main.Controls.Add(main_pane);
            addBody(pane_main);
            refreshNoteList();
        }

        public bool changePage
        {
            get { return _ok; }
            set { _ok = value; }
        }
        private void refreshNoteList()
        {
            // Removing the old rows first stops each refresh from stacking duplicates.
            list_note.Controls.Clear();
            readNoteFromDatabaseAndAddToListView();
        }
        private void readNoteFromDatabaseAndAddToListView()
        {
            if(lsn != null)
                lsn.Clear();
            // If the query returns null, nothing is added and the list stays empty after the clear
            // in refreshNoteList.
            lsn = db.getAllNoteFromBookId(book_id_);
            if (lsn != null)
            {
                // Sorted by page, highest first. Top-docked rows stack with the last added on top,
                // so the list reads lowest page first. Example: pages 9, 2, 5 are added as 9, 5, 2
                // and appear as 2, 5, 9 from the top down.
                lsn = lsn.OrderByDescending(o => o.NOTE_PAGE).ToList<SyteriaNote>();
                addListToListView();
            }
        }

        private void addListToListView()
        {
            foreach (SyteriaNote sn in lsn)
            {
                SyteriaButton sb_note = new SyteriaButton("[ "+sn.NOTE_PAGE+" ] "+ sn.NOTE_VALUE) { Dock = DockStyle.Left, Size = new Size(width_-100, 32) };
                sb_note.TextAlign = ContentAlignment.MiddleLeft;

                SyteriaButton sb_close = new SyteriaButton(ic_stop,32,32) { Dock = DockStyle.Right};
                sb_close.Click += (s, e) =>
                {
                    // Deletes by book id and page rather than by a single note, then rebuilds the
                    // list. sn is a fresh variable on each loop pass, so each button targets its
                    // own note.
                    db.delNoteFromBookIdAndPage(sn.BOOK_ID,sn.NOTE_PAGE);
                    refreshNoteList();
                };

                Panel sb_panel = new Panel { Dock = DockStyle.Top, Size = new Size(width_, 32) };
                sb_panel.Controls.Add(sb_close);
                sb_panel.Controls.Add(sb_note);


                sb_note.Click += (s, e) =>
                {
                    // Sets the two results the caller reads after the form closes.
                    _ok = true;
                    target_page = sn.NOTE_PAGE;
                    this.Close();
                };

                
                list_note.Controls.Add(sb_panel);

            }
        }

        public FrmNote(int width, int height, string book_id, int current_page) //MainForm w h <--- book_id
        {
            current_page_ = current_page;
            // Width loses 100 and height is always 400, whatever height is passed in.
            width_ = width-100;
            height_ = 400;
            book_id_ = book_id;


            InitializeComponent();

            initSyteriaForm();
            initControls();

        }
        public void initSyteriaForm()
        {
            DisableAllButton = true;
            Size = new Size(400, 400);
            setTitle("User's Note");
            StartPosition = FormStartPosition.CenterScreen;
        }

        protected override void Dispose(bool disposing)
        {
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
            Text = "FrmNote";
        }

    }
}
