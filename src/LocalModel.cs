/*
 * Exposes the updater's settings as static string properties backed by the AutoUpdate section of
 * AutoUpdate.ini in the application base directory. Each get and each set passes that section, a
 * key equal to the property name, and the file path to ini. Nothing is cached in the class, so
 * each read returns whatever ini yields at that moment, and a set such as the LocalVersion
 * assignment in DownloadFile goes straight through.
 */
using System;

namespace Update
{
	/// <summary>
	/// LocalModel类:本地程序的所有常量.
	/// </summary>
	public class LocalModel
	{
		/// <summary>
		/// Program.Main joins UpdateURL, UpdateDir and UpdateFile with slashes to form the address
		/// of the release XML.
		/// </summary>
		public static string UpdateURL
		{
			get
			{
				return ini.Read("AutoUpdate", "UpdateURL", AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
			set
			{
				ini.Write("AutoUpdate", "UpdateURL", value, AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
		}

		public static string UpdateDir
		{
			get
			{
				return ini.Read("AutoUpdate", "UpdateDir", AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
			set
			{
				ini.Write("AutoUpdate", "UpdateDir", value, AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
		}
		public static string UpdateFile
		{
			get
			{
				return ini.Read("AutoUpdate", "UpdateFile", AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
			set
			{
				ini.Write("AutoUpdate", "UpdateFile", value, AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
		}
		public static string LocalVersion
		{
			get
			{
				return ini.Read("AutoUpdate", "LocalVersion", AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
			set
			{
				ini.Write("AutoUpdate", "LocalVersion", value, AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
		}
		public static string LocalExeName
		{
			get
			{
				return ini.Read("AutoUpdate", "LocalExeName", AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
			set
			{
				ini.Write("AutoUpdate", "LocalExeName", value, AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
		}
		public static string LocalFolder
		{
			get
			{
				return ini.Read("AutoUpdate", "LocalFolder", AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
			set
			{
				ini.Write("AutoUpdate", "LocalFolder", value, AppDomain.CurrentDomain.BaseDirectory + "AutoUpdate.ini");
			}
		}
	}
}
