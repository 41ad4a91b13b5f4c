// 代用品（スタブ）：外部コード Ini.IniFile の代わり。呼ばれるメンバーだけを、ファイルの読み書きで実装する。
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Ini
{
	/// <summary>
	/// exe と同じ場所・同じ名前の ini ファイル（例：QrCodeLabel.ini）を読み書きする
	/// </summary>
	public class IniFile
	{
		public String path;

		public IniFile()
		{
			path = Path.ChangeExtension(Application.ExecutablePath, ".ini");
		}

		/// <summary>
		/// 値の書き込み。セクション・キーがなければ追加し、他の行はそのまま残す
		/// </summary>
		public void IniWriteValue(String Section, String Key, String Value)
		{
			List<String> lines = File.Exists(path) ? new List<String>(File.ReadAllLines(path)) : new List<String>();
			Int32 index = Find(lines, Section, Key, out Int32 sectionEnd);
			if (index >= 0) {
				lines[index] = Key + "=" + Value;
			} else if (sectionEnd >= 0) {
				lines.Insert(sectionEnd, Key + "=" + Value);
			} else {
				lines.Add("[" + Section + "]");
				lines.Add(Key + "=" + Value);
			}
			File.WriteAllLines(path, lines);
		}

		/// <summary>
		/// 値の読み込み。ファイル・セクション・キーがなければ空文字
		/// </summary>
		public String IniReadValue(String Section, String Key)
		{
			if (!File.Exists(path)) {
				return "";
			}
			String[] lines = File.ReadAllLines(path);
			Int32 index = Find(lines, Section, Key, out Int32 sectionEnd);
			return index < 0 ? "" : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
		}

		/// <summary>
		/// キーの行番号（なければ -1）と、セクションの末尾の次の行番号（セクションがなければ -1）
		/// </summary>
		private static Int32 Find(IList<String> lines, String section, String key, out Int32 sectionEnd)
		{
			String current = null;
			sectionEnd = -1;
			for (Int32 i = 0; i < lines.Count; i++) {
				String line = lines[i].Trim();
				if (line.StartsWith("[") && line.EndsWith("]")) {
					current = line.Substring(1, line.Length - 2).Trim();
					if (String.Equals(current, section, StringComparison.OrdinalIgnoreCase)) {
						sectionEnd = i + 1;
					}
					continue;
				}
				if (!String.Equals(current, section, StringComparison.OrdinalIgnoreCase)) {
					continue;
				}
				if (line.Length > 0) {
					sectionEnd = i + 1;
				}
				Int32 eq = line.IndexOf('=');
				if (eq > 0 && String.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) {
					return i;
				}
			}
			return -1;
		}
	}
}
