/*
 * Shared helpers for the tests: reflection access to private fields and methods of Form010Main,
 * temp folders and Shift_JIS files, and a form shown with a timer that closes every other open
 * form. They also launch the built program under mono and drive its window with xdotool. Tests run
 * one at a time because they share Program's static fields, the ini beside the exe and the
 * desktop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using QrCodeLabel.Forms;
using Xunit;

// フォームと起動したプログラムは1つずつ扱う
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QrCodeLabel.Tests
{
	/// <summary>
	/// テスト共通：フォームの非公開メンバー、一時ファイル、プログラムの起動と xdotool による操作
	/// </summary>
	static class Helper
	{
		// テストの出力先（QrCodeLabel.exe, QrCodeLabel.ini, report がコピーされる）
		public static readonly String AppDir = AppDomain.CurrentDomain.BaseDirectory;

		public static T Get<T>(Object form, String name)
		{
			// The lookup is always on Form010Main, whatever object is passed; an unknown name
			// gives a null FieldInfo and so a NullReferenceException.
			return (T)typeof(Form010Main).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		public static Object Call(Object form, String name, params Object[] args)
		{
			// Returns the method's result boxed, or null for a void method; exceptions thrown
			// inside arrive wrapped in TargetInvocationException.
			return typeof(Form010Main).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
		}

		/// <summary>
		/// 保存したプリンターを設定してメイン画面を開く（読み込み処理が走る）
		/// </summary>
		public static Form010Main ShowForm(String outputPrinter)
		{
			// Set before Show, so the load code that runs on Show sees it.
			Program.outputPrinter = outputPrinter;
			Form010Main form = new Form010Main();
			// 壊れた処理でメッセージボックスが出てもテストが止まらないよう、メイン画面以外の画面を閉じる
			Timer timer = new Timer() { Interval = 500 };
			timer.Tick += (sender, e) => {
				// ToList copies the forms first, because closing one removes it from OpenForms
				// during the loop.
				foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList()) {
					dialog.Close();
				}
			};
			timer.Start();
			// Ties the timer's lifetime to the form.
			form.Disposed += (sender, e) => timer.Dispose();
			form.Show();
			return form;
		}

		public static String TempDir()
		{
			// The "N" format gives 32 hex digits without hyphens, so each call creates a new
			// folder.
			String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Shift_JIS の CSV ファイルを作る
		/// </summary>
		public static String WriteCsv(String dir, String text)
		{
			String path = Path.Combine(dir, "parts.csv");
			// The name is always parts.csv, so a second call in the same folder overwrites the
			// first file.
			File.WriteAllText(path, text, Encoding.GetEncoding(932));
			return path;
		}

		/// <summary>
		/// ini を書いてプログラムを起動し、メイン画面が開くまで待つ。画面のウィンドウ ID を返す
		/// </summary>
		public static String StartApp(String outputPrinter, String isClose, out Process process)
		{
			// Replaces the ini next to the exe with a single General section whose CsvFolder is
			// empty.
			File.WriteAllText(Path.Combine(AppDir, "QrCodeLabel.ini"), "[General]\nCsvFolder=\nOutputPrinter=" + outputPrinter + "\nIsClose=" + isClose + "\n");
			process = Process.Start(new ProcessStartInfo("mono", "QrCodeLabel.exe") { WorkingDirectory = AppDir, UseShellExecute = false });
			// --sync makes xdotool wait until a window whose name matches the pattern Ver\.
			// exists, then prints its ID.
			return Xdotool("search --sync --name \"Ver\\.\"");
		}

		public static String Xdotool(String args)
		{
			using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true })) {
				// 標準エラー（フォーカスの警告）は読み捨てる
				p.BeginErrorReadLine();
				// After 30 seconds the process is killed and the test fails with the arguments in
				// the message.
				if (!p.WaitForExit(30000)) {
					p.Kill();
					Assert.Fail("xdotool " + args);
				}
				return p.StandardOutput.ReadToEnd().Trim();
			}
		}
	}
}
