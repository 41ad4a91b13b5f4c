/*
 * Tests startup and loading. Launching the exe checks the window title, the daily log format,
 * removal of an eight-day-old log and how IsClose is read. A form test checks the printer list and
 * the saved selection. A direct call checks DeleteOldLog.Delete's age and extension filter.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DeleteOldLogClass;
using QrCodeLabel.Forms;
using Xunit;

namespace QrCodeLabel.Tests
{
	public class StartTests
	{
		/// <summary>
		/// 起動：ログ出力、古いログの削除、IsClose の読み込み（真偽値でなければ False）、画面のタイトル
		/// </summary>
		[Theory]
		[InlineData("True", "True")]
		[InlineData("abc", "False")]
		public void StartWritesLogDeletesOldLogAndReadsIsClose(String isClose, String expected)
		{
			String logDir = Path.Combine(Helper.AppDir, "log");
			// Starting from an empty folder means today's log holds only this run's lines.
			if (Directory.Exists(logDir)) {
				Directory.Delete(logDir, true);
			}
			Directory.CreateDirectory(logDir);
			// Age comes from the write time set below, which is what Delete compares, not from the
			// date in the name.
			String oldLog = Path.Combine(logDir, "20000101_QrCodeLabel.log");
			File.WriteAllText(oldLog, "");
			File.SetLastWriteTime(oldLog, DateTime.Now.AddDays(-8));

			String window = Helper.StartApp("", isClose, out Process process);
			try {
				Assert.Equal("現品ラベル発行 Ver.1.0.0.0", Helper.Xdotool("getwindowname " + window));
			} finally {
				// Killed, not closed, so the log checks rely on lines written before the window
				// appeared.
				process.Kill();
			}

			String[] lines = File.ReadAllLines(Path.Combine(logDir, DateTime.Now.ToString("yyyyMMdd") + "_QrCodeLabel.log"));
			// Every line must start with a bracketed yyyy/MM/dd HH:mm:ss timestamp followed by a
			// space.
			Assert.All(lines, line => Assert.Matches(@"^\[\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\] ", line));
			// The last log line reports IsClose; "abc" is not a Boolean, so False is expected.
			Assert.Contains("IsClose = " + expected, lines[lines.Length - 1]);
			Assert.False(File.Exists(oldLog));
		}

		/// <summary>
		/// 読み込み時：インストール済みプリンターの一覧、保存したプリンターの選択（保存がなければ未選択）
		/// </summary>
		[Theory]
		[InlineData("PDF", "PDF")]
		[InlineData("", null)]
		public void LoadListsPrintersAndSelectsSavedOne(String saved, String expected)
		{
			using (Form010Main form = Helper.ShowForm(saved)) {
				ComboBox combo = Helper.Get<ComboBox>(form, "comboBoxOutputPrinter");
				// Items are DataRowViews with a printer column, so a printer named PDF must be
				// installed.
				Assert.Contains(combo.Items.Cast<DataRowView>(), item => item["printer"].Equals("PDF"));
				// With nothing saved, a null SelectedValue means no printer is selected.
				Assert.Equal(expected, combo.SelectedValue);
			}
		}

		/// <summary>
		/// 古いログの削除は、保存日数内のファイルと他の拡張子のファイルを残す
		/// </summary>
		[Fact]
		public void DeleteOldLogKeepsNewFilesAndOtherExtensions()
		{
			String dir = Helper.TempDir();
			String[] names = { "old.log", "new.log", "old.txt" };
			// Ages in days, matching names by position.
			Int32[] ages = { 8, 6, 8 };
			for (Int32 i = 0; i < names.Length; i++) {
				File.WriteAllText(Path.Combine(dir, names[i]), "");
				File.SetLastWriteTime(Path.Combine(dir, names[i]), DateTime.Now.AddDays(-ages[i]));
			}

			// The limit is now minus 7 days. old.log, at 8 days, is older and deleted; new.log, at
			// 6 days, is kept; old.txt doesn't match *.log.
			DeleteOldLog.Delete(dir, "log", 7);

			// GetFiles gives no guaranteed order, so the names are sorted before comparing.
			Assert.Equal(new[] { "new.log", "old.txt" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
		}
	}
}
