// Stand-in for PDFTron PDFNet (see README.md): the members FenleTia calls. PDFDoc reads the page count
// from the PDF file; PDFViewCtrl is a plain viewer that shows which page of the document is current.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace pdftron
{
    public static class PDFNet
    {
        public static bool Initialized { get; private set; }

        public static void Initialize() { Initialized = true; }

        public static void Terminate() { Initialized = false; }
    }
}

namespace pdftron.PDF
{
    public class PDFDoc
    {
        private readonly int pageCount;

        public PDFDoc(string filepath)
        {
            string text = Encoding.ASCII.GetString(File.ReadAllBytes(filepath));
            if (!text.StartsWith("%PDF")) throw new IOException("Not a PDF file: " + filepath);
            pageCount = Regex.Matches(text, @"/Type\s*/Page(?![a-zA-Z])").Count;
        }

        /// <summary>
        /// Always true here, without looking at encryption; PDFNet returns false when the
        /// document's security handler cannot be set up, such as when a password is needed that the
        /// default handler lacks.
        /// </summary>
        public bool InitSecurityHandler() { return true; }

        public int GetPageCount() { return pageCount; }
    }

    public class PDFViewCtrl : Label
    {
        private PDFDoc doc;
        private int page;

        public PDFViewCtrl()
        {
            TextAlign = ContentAlignment.MiddleCenter;
            BackColor = Color.White;
        }

        public void SetDoc(PDFDoc d)
        {
            doc = d;
            SetCurrentPage(1);
        }

        public int GetPageCount() { return doc == null ? 0 : doc.GetPageCount(); }

        public int GetCurrentPage() { return page; }

        public bool SetCurrentPage(int page_num)
        {
            if (doc == null || page_num < 1 || page_num > doc.GetPageCount()) return false;
            page = page_num;
            Text = "Page " + page + " of " + doc.GetPageCount();
            return true;
        }

        public bool GotoNextPage() { return SetCurrentPage(page + 1); }

        public bool GotoPreviousPage() { return SetCurrentPage(page - 1); }
    }
}
