/*
 * Holds one book entry's catalogue fields, its local PDF and cover paths, and its bookmark and
 * media objects. Every member is a mutable auto-property, and year and expiry are kept as strings,
 * so no parsing or checking happens here.
 */
namespace FenleTia
{
    public class Item
    {
        public int id { get; set; }
        public string name { get; set; }
        public string author { get; set; }
        public string year { get; set; }
        public string img_url { get; set; }
        public string img_name { get; set; }
        public string download { get; set; }
        public string desc { get; set; }
        public string expireDate { get; set; }
        public string local_pdf_path { get; set; } /* path ของ pdf ในเครื่อง */
        public string local_img_path { get; set; } /* path ของ cover ในเครื่อง */
        public string bookcate_name { get; set; }
        public string item_url { get; set; }
        public int t2_id { get; set; }
        public SyteriaBookmark item_bookmark { get; set; }
        public SyteriaMedia media { get; set; }
    }
}
