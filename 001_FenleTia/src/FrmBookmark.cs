/*
 * Shows a book's table of contents as a tree and reports which page the reader picked. Bookmarks
 * for the book id are read from the database and sorted by page. Those of type 0 get sequential
 * ids, and fillParentID gives them parent ids from their levels alone. createList then walks each
 * level-C1 entry depth first: it pulls children out of the remaining list with moveNext and
 * getMoveNextObj and climbs back with getObjMoveBackFromBookmarkID, so each node lands under its
 * parent in page order. A label click parses the page from the node text, sets targetPage and
 * changePage, and closes the form so the caller can read both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EltaTec;
using System.Linq;

namespace FenleTia
{
    public class FrmBookmark : SyteriaForm
    {
        private static string KEY_COLUMN_TOC = "toc";
        private static string KEY_COLUMN_PAGE = "page";
        private static string TAG_PAGE = " Page:";
        private static Image ic_video = new Bitmap(Properties.Resources.ic_video, 32, 32);
        private static Image ic_audio = new Bitmap(Properties.Resources.ic_audio, 32, 32);
        private static Image ic_page = new Bitmap(Properties.Resources.ic_bookdescription, 32, 32);
        /// <summary>
        /// Stays -1 when the form is closed with the Close button, and becomes 0 when a clicked
        /// label has no page that parses.
        /// </summary>
        private int target_page = -1;
        private static string getSelectedTN = "";
        private int iFirstGroup = 0;
        /// <summary>
        /// Read from FrmMain's static field when the form is constructed, so a null there makes
        /// readTOCFromDatabaseAndAddToTreeView throw on its first call.
        /// </summary>
        private Database db = FrmMain.dba;
        private Panel pane_main;
        private bool _ok = false;
        /// <summary>
        /// Set true only after a label click parsed a page number; a failed parse leaves it false
        /// while targetPage becomes 0.
        /// </summary>
        public bool changePage
        {
            get { return _ok; }
            set { _ok = value; }
        }
        private SyteriaButton stb_close;
        private SyteriaDetailListView sdlv;
        public int targetPage
        {
            get
            {
                return target_page;
            }
        }

        private int width_;
        private int height_;
        private TreeView main_tv;
        private String book_id_;
        private List<SyteriaBookmark> lsb;
        private int current_page_;
        private ImageList il;
        private IContainer components = null;

        /// <summary>
        /// Order matters: initSyteriaForm sets a fixed 500 by 500 size centred on the screen, then
        /// initControls replaces that with 80% of the given width and height centred on the parent,
        /// e.g. 1000 by 800 gives an 800 by 640 form.
        /// </summary>
        public FrmBookmark(int width, int height, String book_id, int current_page) {
            current_page_ = current_page;
            width_ = width;
            height_ = height;
            book_id_ = book_id;

            InitializeComponent();

            initSyteriaForm();
            initControls();
        }

        public void initControls() {

            Size = new System.Drawing.Size((int)( width_ * 0.8), (int) (height_ * 0.8));
            CenterToParent();
            ShowInTaskbar = false;
            pane_main = new Panel();
            pane_main.Dock = DockStyle.Fill;
            stb_close = new SyteriaButton("Close");
            stb_close.Size = new Size(40,30);
            stb_close.Dock = DockStyle.Fill;
            stb_close.Click += (s, e) =>
            {
                Close();
            };

            main_tv = new TreeView();
            main_tv.Dock = DockStyle.Fill;

            // The tree is filled once, before the click handler is attached, so bookmarks stored
            // later only show in a new form.
            readTOCFromDatabaseAndAddToTreeView();

            main_tv.NodeMouseClick += (s, e) => {

                TreeViewHitTestInfo info = this.main_tv.HitTest(e.Location);

                // Only clicks on the node text pick a page; clicks on the expand glyph or the
                // indent do nothing here.
                if (info.Location == TreeViewHitTestLocations.Label)
                {
                    TreeNode curTreeNode = this.main_tv.GetNodeAt(e.Location);
                    // Node text has the form value + " Page:" + page (see setItemDetail), so
                    // "Intro Page:12" splits into "Intro" and "12". A title that itself contains "
                    // Page:" makes element 1 the text after its first occurrence instead of the
                    // page.
                    String[] value_page = curTreeNode.Text.Split(new String[]{ TAG_PAGE}, StringSplitOptions.None);
                    try
                    {
                        target_page = int.Parse(value_page[1]);
                        _ok = true;
                    }
                    catch
                    {
                        // Reached when the text has no " Page:" (index out of range) or a page
                        // that is not a number; the form still closes, with changePage left false.
                        target_page = 0;
                    }
                    Close();
                }
            };

            // One full-width column: the tree takes the 90% row and the Close button the 10% row.
            var cols = new[] { "P100" };
            var rows = new[] { "P90", "P10" };
            TableLayoutPanel mTableLayoutPanel = SyteriaFucntion.CreateTableLayoutPanel(cols, rows, DockStyle.Fill);
            mTableLayoutPanel.Controls.Add(main_tv, 0, 0);
            mTableLayoutPanel.Controls.Add(stb_close, 0, 1);
            pane_main.Controls.Add(mTableLayoutPanel);
            addBody(pane_main);
        }

        public void initSyteriaForm() {
            DisableAllButton = true;
            Size = new System.Drawing.Size(500,500);
            StartPosition = FormStartPosition.CenterScreen;
            setTitle("Table of Contents");
        }

        private void readTOCFromDatabaseAndAddToTreeView() {
           
            // A null result leaves the tree empty, and an empty list goes the same way and builds
            // no nodes.
            lsb = db.getAllBookmarkFromBookId(book_id_);

            if (lsb != null)
            {
                //sort
                lsb = lsb.OrderBy(o => o.BOOKMARK_PAGE).ToList();

                // OrderBy is a stable sort, so bookmarks on the same page keep their database
                // order; fillParentID reads the levels as a sequence and assigns ids from
                // positions, so it must see this sorted order.
                addListToTreeView(lsb);
            }
            else
            {

            }
        }

        /// <summary>
        /// Reads the list as an outline: each entry's id becomes its index, and its parent comes
        /// from a stack of ancestor indices (mParentList) plus the level of the entry before it
        /// (curLevel). The same objects are changed and returned in a new list in the same order.
        /// </summary>
        private List<SyteriaBookmark> fillParentID(List<SyteriaBookmark> aBH) {
            int total_records = aBH.Count;

            List<int> mParentList = new List<int>();
            List<SyteriaBookmark> temp = new List<SyteriaBookmark>();

            SyteriaBookmark sb;
            int curLevel = (int)SyteriaBookmark.LEVEL.C1;

            int gGap = 0;
            int sizeList = 0;
            // Bottom of the stack; an entry deeper than C1 that comes before any C1 entry takes
            // this value as its parent.
            mParentList.Add((int)SyteriaBookmark.LEVEL.C0);//-1

            for (int i = 0; i < total_records; i++) {
                sb = aBH[i];
                sb.BOOKMARK_ID = i;

                sizeList = mParentList.Count;

                // A top-level entry restarts the stack with only its own index, dropping every
                // ancestor from the branch before it.
                if (sb.BOOKMARK_LEVEL == (int)SyteriaBookmark.LEVEL.C1)//1
                {
                    curLevel = (int)SyteriaBookmark.LEVEL.C1;
                    sb.BOOKMARK_PARENT_ID = (int)SyteriaBookmark.LEVEL.C0;

                    mParentList.Clear();
                    mParentList.Add(i);

                } else
                if (sb.BOOKMARK_LEVEL == curLevel && sb.BOOKMARK_LEVEL != (int)SyteriaBookmark.LEVEL.C1)
                {
                    // Same level as the entry before: a sibling, so it shares the parent now on
                    // top of the stack.
                    sb.BOOKMARK_PARENT_ID = mParentList[sizeList - 1];
                }
                else if (sb.BOOKMARK_LEVEL - curLevel >= 1)
                {
                    // Deeper than the entry before: the top of the stack is that entry, pushed at
                    // the end of its own pass. After the loop curLevel equals this entry's level,
                    // because the last ++ runs before the test that fails.
                    sb.BOOKMARK_PARENT_ID = mParentList[sizeList - 1];
                    // A skipped level takes the same parent, so one ancestor stands for each level.
                    while (++curLevel < sb.BOOKMARK_LEVEL) mParentList.Add(sb.BOOKMARK_PARENT_ID);
                } else
                {
                    // Shallower: pops one stack entry per level climbed, so going from level 3
                    // back to 2 pops once, and the new top is the parent.
                    gGap = curLevel - sb.BOOKMARK_LEVEL;
                    curLevel = sb.BOOKMARK_LEVEL;

                    for (int j = 0; j < gGap; j++) {
                        mParentList.RemoveAt(mParentList.Count - 1);
                    }
                    sb.BOOKMARK_PARENT_ID = mParentList[mParentList.Count - 1];
                }

                // Pushes this entry when the next one is deeper, so it becomes the parent of what
                // follows. Trace for levels 1,2,3,2 with C1 as 1: index 0 resets the stack to [0]
                // and pushes to [0,0]; index 1 gets parent 0 and pushes to [0,0,1]; index 2 gets
                // parent 1; index 3 pops to [0,0] and gets parent 0.
                if (i + 1 < total_records)
                {
                    if (aBH[i+1].BOOKMARK_LEVEL - curLevel >= 1) 
                    {
                        mParentList.Add(i);
                    }
                } 

                temp.Add(sb);
            }

            return temp;
        }

        /// <summary>
        /// Only entries with BOOKMARK_TYPE 0 go into the tree; all others are gathered in pageList.
        /// </summary>
        private void addListToTreeView(List<SyteriaBookmark> aBH) {

            int total_records = aBH.Count;
            List<SyteriaBookmark> tocList = new List<SyteriaBookmark>();
            List<SyteriaBookmark> pageList = new List<SyteriaBookmark>();
            for (int i = 0; i < total_records; i++)
            {
                SyteriaBookmark tempSb = aBH[i];
                if (tempSb.BOOKMARK_TYPE == 0)
                {
                    tocList.Add(tempSb);
                }
                else
                {
                    pageList.Add(tempSb);
                }
            }

            //fill pattern parents
            List<SyteriaBookmark> fixedParentList = fillParentID(tocList);
            // Roots are split from the rest so createList can start one walk per root and take
            // children out of objChild as it places them.
            List<SyteriaBookmark> rootParents = new List<SyteriaBookmark>();
            List<SyteriaBookmark> childParents = new List<SyteriaBookmark>();

            int total = fixedParentList.Count;

        
            for (int i = 0; i < total; i++)
            {
                SyteriaBookmark tempSb = fixedParentList[i];
                if (tempSb.BOOKMARK_LEVEL == (int)SyteriaBookmark.LEVEL.C1)//1
                {
                    rootParents.Add(tempSb);
                } else
                {
                    childParents.Add(tempSb);
                }
            }

            createList(rootParents, childParents, fixedParentList);
        }

        /// <summary>
        /// Builds the nodes with a depth-first walk per root. obj_var is the current bookmark,
        /// items is the bookmark whose node takes the next child, and mListBookmarks is the path
        /// from the root to items. Each placed child is removed from objChild, so a later search
        /// from the same parent finds its next child in page order.
        /// </summary>
        private void createList( List<SyteriaBookmark> obj, List<SyteriaBookmark> objChild, List<SyteriaBookmark> aBH) {
            //1) createRoot(1,1),(3,1),(6,2)
            int total_rootObjs = obj.Count;
            for (int i = 0; i < total_rootObjs; i++) {
                SyteriaBookmark obj_var = obj[i];
                //((1,1),(3,1),(6,2))

                SyteriaBookmark items = obj_var;

                TreeNode tn = new TreeNode();
                items = setItemDetail(tn, items);
                main_tv.Nodes.Add(items.BOOKMARK_NODE);

                //Level ID, Node
                List<SyteriaBookmark> mListBookmarks = new List<SyteriaBookmark>();
                mListBookmarks.Add(items);

                bool f = true;
                while (f) {

                    // Descends: takes the first remaining child of the current entry, attaches its
                    // node under items, and pushes it on the path.
                    if (moveNext(obj_var.BOOKMARK_ID, objChild))
                    {
                        obj_var = getMoveNextObj(obj_var.BOOKMARK_ID, objChild);
                        //remove readed obj
                        objChild.Remove(obj_var);
                        //create node Item
                        SyteriaBookmark itemTemp = obj_var;

                        TreeNode itemTn = new TreeNode();
                        itemTemp = setItemDetail(itemTn, itemTemp);
                        items.BOOKMARK_NODE.Nodes.Add(itemTemp.BOOKMARK_NODE);

                        items = itemTemp;

                        //add to Tree for move back to parent tree
                        mListBookmarks.Add(items);
                    }
                    else if (moveDown(obj_var.BOOKMARK_ID, objChild))
                    {
                        // Taken when moveDown finds entries in objChild sharing the current
                        // entry's parent. The node is attached under items and becomes items, but
                        // it is not pushed on the path.
                        obj_var = getMoveDownObj(obj_var.BOOKMARK_ID, objChild);
                        //remove readed obj
                        objChild.Remove(obj_var);
                        //create node Item
                        SyteriaBookmark itemTemp = obj_var;

                        TreeNode itemTn = new TreeNode();
                        itemTemp = setItemDetail(itemTn, itemTemp);
                        items.BOOKMARK_NODE.Nodes.Add(itemTemp.BOOKMARK_NODE);

                        items = itemTemp;
                    }
                    else
                    {
                        // No child left: a root ends its walk here, and the for loop moves on to
                        // the next root.
                        if (obj_var.BOOKMARK_LEVEL == (int)SyteriaBookmark.LEVEL.C1)
                        {
                            f = false;
                            break;
                        }

                        //move back to Tree parent level
                        obj_var = getObjMoveBackFromBookmarkID(obj_var.BOOKMARK_ID, aBH);
                        // Climbs back: obj_var becomes its parent, looked up in aBH, which still
                        // holds roots and placed entries. The path drops its last entry so items
                        // is the parent again. Trace for root A with children B and D, and C under
                        // B: A to B to C, back to B, back to A, then A to D, then back at root A
                        // the walk stops.
                        int temp_root = mListBookmarks.Count;
                        mListBookmarks.RemoveAt(temp_root - 1);
                        items = mListBookmarks[temp_root - 2];
                    }
                }

            }
        }

        /// <summary>
        /// The node's text is what the click handler splits on TAG_PAGE; the node is stored on the
        /// bookmark so later children can be attached to it.
        /// </summary>
        private SyteriaBookmark setItemDetail(TreeNode tn, SyteriaBookmark holder) {

            //set detail into item treeview
            tn.Text = holder.BOOKMARK_VALUE + TAG_PAGE + holder.BOOKMARK_PAGE;
            holder.BOOKMARK_NODE = tn;
            return holder;
        }

        /// <summary>
        /// Finds bookmark_id in mArray and returns all entries with the same parent id, itself
        /// included, or null if the id is absent. Meeting an entry whose BOOKMARK_ID equals the C1
        /// value returns the whole of mArray instead.
        /// </summary>
        private List<SyteriaBookmark> getObjParentFromBookmarkID(int bookmark_id, List<SyteriaBookmark> mArray) {
            int total_rootArray = mArray.Count;
            List<SyteriaBookmark> siblings = new List<SyteriaBookmark>();

            SyteriaBookmark eachBookmark;
            SyteriaBookmark matchBookmark = null;
            for (int i = 0; i < total_rootArray; i++) {
                eachBookmark = mArray[i];
                if (eachBookmark.BOOKMARK_ID == bookmark_id) {
                    matchBookmark = eachBookmark;
                    break;
                }
            }

            if (matchBookmark == null)
                return null;

            for (int i = 0; i < total_rootArray; i++) {
                eachBookmark = mArray[i];
                if(eachBookmark.BOOKMARK_ID != (int)SyteriaBookmark.LEVEL.C1)//1
                {
                    if (matchBookmark.BOOKMARK_PARENT_ID == eachBookmark.BOOKMARK_PARENT_ID) {
                        siblings.Add(eachBookmark);
                    }
                } else
                {
                    return mArray;
                }
            }

            if (siblings.Count>0)
                return siblings;
            else
                return null;

        }


        /// <summary>
        /// Works in two passes: first the entry's parent id, then the entry carrying that id. It
        /// returns null when either lookup fails.
        /// </summary>
        private SyteriaBookmark getObjMoveBackFromBookmarkID(int bookmark_id, List<SyteriaBookmark> mArray){
            int total_rootArray = mArray.Count;
            SyteriaBookmark eachBookmark;

            int parentID = -1;

            for (int i = 0; i < total_rootArray; i++) {
                eachBookmark = mArray[i];
                if (eachBookmark.BOOKMARK_ID == bookmark_id) {
                    parentID = eachBookmark.BOOKMARK_PARENT_ID;
                    break;
                }
            }

            for (int i = 0; i < total_rootArray; i++) {
                eachBookmark = mArray[i];
                if (eachBookmark.BOOKMARK_ID == parentID)
                {
                    return eachBookmark;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects, in list order, the entries whose parent id is bookmark_id, and returns null
        /// rather than an empty list; moveNext and getMoveNextObj both test for that null.
        /// </summary>
        private List<SyteriaBookmark> getObjFromBookmarkID(int bookmark_id, List<SyteriaBookmark> mArrayChild) {
            int total_rootArray = mArrayChild.Count;
            List<SyteriaBookmark> children = new List<SyteriaBookmark>();

            SyteriaBookmark eachBookmark;

            for (int i = 0; i < total_rootArray; i++) {
                eachBookmark = mArrayChild[i];

                if (eachBookmark.BOOKMARK_PARENT_ID == bookmark_id) {
                    children.Add(eachBookmark);
                }

            }

            if (children.Count > 0)
                return children;
            else
                return null;
        }


        /// <summary>
        /// True when at least one child of the bookmark is still unplaced in objChild.
        /// </summary>
        private bool moveNext(int bookmark_id, List<SyteriaBookmark> objChild) {


            List<SyteriaBookmark> mObj = getObjFromBookmarkID(bookmark_id, objChild);

            if (mObj != null)
            {

                if (mObj.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }



            } else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns the first such child, which is the earliest by page because the list keeps the
        /// sorted order.
        /// </summary>
        private SyteriaBookmark getMoveNextObj(int bookmark_id, List<SyteriaBookmark> objChild) {

            List<SyteriaBookmark> mListArray = getObjFromBookmarkID(bookmark_id, objChild);

            if (mListArray != null)
            {
                if (mListArray.Count > 0)
                {
                    return mListArray[0];
                }
                else
                {
                    return null;
                }


            } else
            {
                return null;
            }
        }


        /// <summary>
        /// True when getObjParentFromBookmarkID returns a list that is not empty for this id.
        /// </summary>
        private bool moveDown(int bookmark_id, List<SyteriaBookmark> objParent) {

            List<SyteriaBookmark> mObj = getObjParentFromBookmarkID(bookmark_id, objParent);

           
            if (mObj != null) {
                if (mObj.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }


            } else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns the first entry of that same list, or null.
        /// </summary>
        private SyteriaBookmark getMoveDownObj(int bookmark_id, List<SyteriaBookmark> objParent) {

            List<SyteriaBookmark> mListArray = getObjParentFromBookmarkID(bookmark_id, objParent);

            if (mListArray != null)
            {
                if (mListArray.Count > 0)
                {
                    return mListArray[0];
                }
                else
                {
                    return null;
                }


            }
            else
            {
                return null;
            }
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
            this.Text = "FrmBookmark";
        }

    }
}
