/*
 * Holds a note tied to a book identifier, with optional text and page, set through properties or
 * one of four constructors.
 */
namespace FenleTia
{
    public class SyteriaNote
    {
        public string BOOK_ID { get; set; }

        public string NOTE_VALUE { get; set; }

        public int NOTE_PAGE { get; set; }

        /// <summary>
        /// Leaves both strings null and the page 0.
        /// </summary>
        public SyteriaNote()
        {

        }

        /// <summary>
        /// NOTE_VALUE stays null here.
        /// </summary>
        public SyteriaNote(string book_id, int note_page)
        {
            this.BOOK_ID = book_id;
            this.NOTE_PAGE = note_page;
        }

        /// <summary>
        /// NOTE_PAGE stays 0 and NOTE_VALUE stays null.
        /// </summary>
        public SyteriaNote(string book_id)
        {
            this.BOOK_ID = book_id;
        }

        /// <summary>
        /// The note_value and note_page parameters fill the note's text and page.
        /// </summary>
        public SyteriaNote(string book_id, string note_value, int note_page)
        {
            this.BOOK_ID = book_id;
            this.NOTE_VALUE = note_value;
            this.NOTE_PAGE = note_page;
        }
    }
}
