/*
 * Carries one media item tied to a book as plain get/set properties: the book id, type code, file
 * name, title, page, link and checksum, all stored as strings. The public static TAG fields hold
 * key names for these fields and the type codes for audio and video. These statics are plain
 * mutable fields, so any code can change them.
 */
namespace FenleTia
{
	public class SyteriaMedia
	{
		private string bookId;
		private string mediaType;
		private string mediaName;
		private string mediaTitle;
		private string mediaPage;
		private string mediaLink;
		private string mediaChecksum;

		public static string BOOK_ID_TAG = "book_id";
		public static string MEDIA_NAME_TAG = "media_name";
		public static string MEDIA_TITLE_TAG = "media_title";
		public static string MEDIA_BOOK_PAGE_TAG = "media_book_page";
		public static string MEDIA_TYPE_TAG = "media_type";
		public static string TAG_MEDIA_AUDIO = "2";
		public static string TAG_MEDIA_VIDEO = "3";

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


		public string MEDIA_TYPE
		{
			get
			{
				return mediaType;
			}

			set
			{
				mediaType = value;
			}
		}


		public string MEDIA_NAME
		{
			get
			{
				return mediaName;
			}

			set
			{
				mediaName = value;
			}
		}


		public string MEDIA_TITLE
		{
			get
			{
				return mediaTitle;
			}

			set
			{
				mediaTitle = value;
			}
		}


		public string MEDIA_PAGE
		{
			get
			{
				return mediaPage;
			}

			set
			{
				mediaPage = value;
			}
		}


		public string MEDIA_LINK
		{
			get
			{
				return mediaLink;
			}

			set
			{
				mediaLink = value;
			}
		}


		public string MEDIA_CHECKSUM
		{
			get
			{
				return mediaChecksum;
			}

			set
			{
				mediaChecksum = value;
			}
		}


		public SyteriaMedia()
		{
		}

		public SyteriaMedia(string book_id)
		{
			BOOK_ID = book_id;
		}

		/// <summary>
		/// Sets five fields. Link and checksum stay null until assigned; the page is a string like
		/// every other field here, so callers parse it themselves.
		/// </summary>
		public SyteriaMedia(string book_id, string media_name, string media_title, string media_type, string media_page)
		{
			BOOK_ID = book_id;
			MEDIA_NAME = media_name;
			MEDIA_TITLE = media_title;
			MEDIA_TYPE = media_type;
			MEDIA_PAGE = media_page;
		}
	}
}
