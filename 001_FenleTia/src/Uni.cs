/*
 * Plain record with five string properties: id, name, short name, link and T4_ID. Each property
 * reads and writes its private field with no checks. There is only the default constructor, so
 * every field starts null.
 */
namespace FenleTia
{
	public class Uni
	{
		private string uniId;
		private string uniName;
		private string uniShortName;
		private string uniLink;
		private string t4Id;

		public string UNI_ID
		{
			get
			{
				return uniId;
			}

			set
			{
				uniId = value;
			}
		}


		public string UNI_NAME
		{
			get
			{
				return uniName;
			}

			set
			{
				uniName = value;
			}
		}


		public string UNI_SNAME
		{
			get
			{
				return uniShortName;
			}

			set
			{
				uniShortName = value;
			}
		}


		public string UNI_LINK
		{
			get
			{
				return uniLink;
			}

			set
			{
				uniLink = value;
			}
		}


		public string T4_ID
		{
			get
			{
				return t4Id;
			}

			set
			{
				t4Id = value;
			}
		}
	}
}
