using System;
using System.IO;

namespace DeleteOldLogClass
{
	/// <summary>
	/// 古いログファイルの削除
	/// </summary>
	public static class DeleteOldLog
	{
		/// <summary>
		/// フォルダ内の指定拡張子のファイルのうち、最終更新から指定日数を超えたものを削除
		/// </summary>
		/// <param name="folder">フォルダ</param>
		/// <param name="extension">拡張子（ドットなし）</param>
		/// <param name="days">保存日数</param>
		public static void Delete(String folder, String extension, Int32 days)
		{
			DateTime limit = DateTime.Now.AddDays(-days);
			foreach (String file in Directory.GetFiles(folder, "*." + extension)) {
				if (File.GetLastWriteTime(file) < limit) {
					File.Delete(file);
				}
			}
		}
	}
}
