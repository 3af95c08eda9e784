/*
 * Holds the parsed release description in static fields that the whole updater shares. The path
 * constructor loads the release XML and fills all six fields from the children of its AutoUpdater
 * root. A missing element makes SelectSingleNode return null and the InnerText access throw, which
 * Program.Main treats as a failed check. The instance properties read and write the same static
 * fields, so every instance sees the same values.
 */
using System.Xml;

namespace Update
{
	public class UpdateModel
	{
		public static string _releaseversion;
		public static string _releasefile;
		public static string _releasecontent;
		public static string _appconfigstr;
		public static string _sqlstr;
		public static string _releasetime;

		/// <summary>
		/// This constructor leaves the static fields untouched.
		/// </summary>
		public UpdateModel()
		{
		}

		public UpdateModel(string path)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(path);

			UpdateModel._releaseversion = xmlDoc.SelectSingleNode("/AutoUpdater/ReleaseVersion").InnerText;
			UpdateModel._releasefile = xmlDoc.SelectSingleNode("/AutoUpdater/ReleaseFile").InnerText;
			UpdateModel._releasecontent = xmlDoc.SelectSingleNode("/AutoUpdater/ReleaseContent").InnerText;
			UpdateModel._appconfigstr = xmlDoc.SelectSingleNode("/AutoUpdater/AppconfigStr").InnerText;
			UpdateModel._sqlstr = xmlDoc.SelectSingleNode("/AutoUpdater/SqlStr").InnerText;
			UpdateModel._releasetime = xmlDoc.SelectSingleNode("/AutoUpdater/ReleaseTime").InnerText;
		}

		public string ReleaseVersion
		{
			get
			{
				return _releaseversion;
			}

			set
			{
				_releaseversion = value;
			}
		}

		public string ReleaseFile
		{
			get
			{
				return _releasefile;
			}

			set
			{
				_releasefile = value;
			}
		}

		public string ReleaseContent
		{
			get
			{
				return _releasecontent;
			}

			set
			{
				_releasecontent = value;
			}
		}

		public string AppconfigStr
		{
			get
			{
				return _appconfigstr;
			}

			set
			{
				_appconfigstr = value;
			}
		}

		public string SqlStr
		{
			get
			{
				return _sqlstr;
			}

			set
			{
				_sqlstr = value;
			}
		}

		public string ReleaseTime
		{
			get
			{
				return _releasetime;
			}

			set
			{
				_releasetime = value;
			}
		}
	}


}
