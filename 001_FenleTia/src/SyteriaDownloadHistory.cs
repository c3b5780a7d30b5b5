/*
 * Holds one download-history record as a plain mutable object, where each property reads and
 * writes its own private backing field with no checks or conversion.
 */
namespace FenleTia
{
    public class SyteriaDownloadHistory
    {
        private int _id;
        private string _book_id;
        private string _name;
        private string _author;
        private string _year;
        private string _img_url;
        private string _img_name;
        private string _expireDate;
        private string _local_img_path;
        private string _bookcate_name;
        private int _t2_id;
        private string _download_history_user;
        private string _download_record_date;

        public int id { get => _id; set => _id = value; }
        public string book_id { get => _book_id; set => _book_id = value; }
        public string name { get => _name; set => _name = value; }
        public string author { get => _author; set => _author = value; }
        public string year { get => _year; set => _year = value; }
        public string img_url { get => _img_url; set => _img_url = value; }
        public string img_name { get => _img_name; set => _img_name = value; }
        public string expireDate { get => _expireDate; set => _expireDate = value; }
        public string local_img_path { get => _local_img_path; set => _local_img_path = value; }
        public string bookcate_name { get => _bookcate_name; set => _bookcate_name = value; }
        public int t2_id { get => _t2_id; set => _t2_id = value; }
        public string download_history_user { get => _download_history_user; set => _download_history_user = value; }
        public string download_record_date { get => _download_record_date; set => _download_record_date = value; }

        /// <summary>
        /// Leaves every field at its default so callers can fill the properties one by one.
        /// </summary>
        public SyteriaDownloadHistory()
        {

        }
        /// <summary>
        /// Sets only the book id, download user and download date. Every other string stays null
        /// and both integers stay 0 until assigned, so FrmDHDialog shows no name or author unless
        /// they are set separately.
        /// </summary>
        public SyteriaDownloadHistory(string bookid,string dhu,string drd)
        {
            book_id = bookid;
            download_history_user = dhu;
            download_record_date = drd;
        }

    }
}
