/*
 * Reads a Shift_JIS comma-separated file into a DataTable of string columns named by its first
 * record, adding each later record as one row.
 */
using System;
using System.Data;
using System.Text;
using Microsoft.VisualBasic.FileIO;

namespace Alrelin.UtilitiesClass
{
	/// <summary>
	/// 共通処理
	/// </summary>
	public static class Utilities
	{
		/// <summary>
		/// CSVファイル（Shift_JIS）を読み込み、1行目を列名としたデータテーブルを返す
		/// </summary>
		/// <param name="path">CSVファイルパス</param>
		/// <returns></returns>
		public static DataTable ReadCsv(String path)
		{
			DataTable dt = new DataTable();
			// The parser honours quotes, so a field such as "ボルト, M6" stays one value.
			using (TextFieldParser parser = new TextFieldParser(path, Encoding.GetEncoding(932))) {
				parser.TextFieldType = FieldType.Delimited;
				parser.SetDelimiters(",");
				// An empty file gives a table with no columns and no rows.
				if (!parser.EndOfData) {
					foreach (String name in parser.ReadFields()) {
						dt.Columns.Add(name, typeof(String));
					}
				}
				// 列数より多い項目の行は例外になる
				while (!parser.EndOfData) {
					dt.Rows.Add(parser.ReadFields());
				}
			}
			return dt;
		}
	}
}
