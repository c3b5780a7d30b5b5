/*
 * Holds one entry of a book's contents as plain data: the owning book id, its text, type, page,
 * level in the contents tree, its own and its parent's id, and the WinForms TreeNode that shows
 * it. Every property reads and writes its backing field directly, with no checks.
 */
using System.Windows.Forms;

namespace FenleTia
{
	public class SyteriaBookmark
	{
		/// <summary>
		/// C1 is the top level of the contents; C0 stands for "no parent".
		/// </summary>
		public enum LEVEL
		{
			C0 = -1,
			C1 = 1
		}

		private string bookId;
		private string bookmarkValue;
		private int bookmarkType;
		private int bookmarkPage;
		private int bookmarkLevel;
		/// <summary>
		/// No constructor sets the parent id, own id or node, so they start as 0, 0 and null until
		/// assigned through their properties.
		/// </summary>
		private int bookmarkParentId;
		private int bookmarkId;
		private TreeNode bookmarkNode;

		public string BOOK_ID
		{
			get
			{
				return bookId;
			}

			set
			{
				bookId = value;
			}
		}


		public string BOOKMARK_VALUE
		{
			get
			{
				return bookmarkValue;
			}

			set
			{
				bookmarkValue = value;
			}
		}


		public int BOOKMARK_TYPE
		{
			get
			{
				return bookmarkType;
			}

			set
			{
				bookmarkType = value;
			}
		}


		public int BOOKMARK_PAGE
		{
			get
			{
				return bookmarkPage;
			}

			set
			{
				bookmarkPage = value;
			}
		}


		public int BOOKMARK_LEVEL
		{
			get
			{
				return bookmarkLevel;
			}

			set
			{
				bookmarkLevel = value;
			}
		}


		public int BOOKMARK_PARENT_ID
		{
			get
			{
				return bookmarkParentId;
			}

			set
			{
				bookmarkParentId = value;
			}
		}


		public int BOOKMARK_ID
		{
			get
			{
				return bookmarkId;
			}

			set
			{
				bookmarkId = value;
			}
		}


		public TreeNode BOOKMARK_NODE
		{
			get
			{
				return bookmarkNode;
			}

			set
			{
				bookmarkNode = value;
			}
		}


		public SyteriaBookmark()
		{
		}

		public SyteriaBookmark(string book_id)
		{
			BOOK_ID = book_id;
		}

		/// <summary>
		/// Fills five of the eight fields; the ids and the TreeNode must still be set afterwards
		/// through BOOKMARK_PARENT_ID, BOOKMARK_ID and BOOKMARK_NODE.
		/// </summary>
		public SyteriaBookmark(string book_id, string bookmark_value, int bookmark_page, int bookmark_level, int bookmark_type)
		{
			BOOK_ID = book_id;
			BOOKMARK_VALUE = bookmark_value;
			BOOKMARK_PAGE = bookmark_page;
			BOOKMARK_LEVEL = bookmark_level;
			BOOKMARK_TYPE = bookmark_type;
		}
	}
}
