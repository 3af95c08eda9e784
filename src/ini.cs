/*
 * Reads and writes key=value entries of INI files by scanning their text lines. Read and Write
 * both rely on Find, which returns the key's line and where its section's content ends. With
 * these, Write replaces a line in place, appends a key to an existing section, or adds a new
 * section at the end of the file.
 */
using System.Collections.Generic;
using System.IO;

namespace Update
{
	/// <summary>
	/// ini类:读写ini配置文件(托管代码,不调用kernel32).
	/// </summary>
	public class ini
	{
		/// <summary>
		/// 读取键值,文件、节或键不存在时返回""
		/// </summary>
		public static string Read(string section, string key, string path)
		{
			if (!File.Exists(path))
			{
				return "";
			}
			string[] lines = File.ReadAllLines(path);
			int end;
			int index = Find(lines, section, key, out end);
			if (index < 0)
			{
				return "";
			}
			// Takes everything after the first '=', so the line "a = b=c" gives "b=c".
			return lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
		}

		/// <summary>
		/// 写入键值:原位替换,其余行不变;键或节不存在时添加
		/// </summary>
		public static void Write(string section, string key, string value, string path)
		{
			List<string> lines = new List<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
			int end;
			int index = Find(lines, section, key, out end);
			if (index >= 0)
			{
				lines[index] = key + "=" + value;
			}
			else
			{
				if (end < 0)
				{
					lines.Add("[" + section + "]");
					end = lines.Count;
				}
				// Inserting at end puts the key right after the section's last non-blank line, so
				// blank lines before the next header stay below it; for lines
				// "[a]","x=1","","[b]", end is 2 and the new key lands ahead of the blank line.
				lines.Insert(end, key + "=" + value);
			}
			File.WriteAllLines(path, lines.ToArray());
		}

		/// <summary>
		/// 查找键所在行,没有时返回-1;end为该节最后一个非空行之后的位置,节不存在时为-1
		/// </summary>
		private static int Find(IList<string> lines, string section, string key, out int end)
		{
			end = -1;
			bool inSection = false;
			for (int i = 0; i < lines.Count; i++)
			{
				string text = lines[i].Trim();
				if (text.StartsWith("[") && text.EndsWith("]"))
				{
					inSection = text.Substring(1, text.Length - 2).Trim() == section;
					if (inSection)
					{
						end = i + 1;
					}
				}
				else if (inSection && text.Length > 0)
				{
					end = i + 1;
					int equal = text.IndexOf('=');
					if (equal > 0 && text.Substring(0, equal).Trim() == key)
					{
						return i;
					}
				}
			}
			return -1;
		}
	}
}
