/*
 * Starts the application as a single instance, sets up daily trace logging, loads settings from
 * the ini file into static fields and runs the main window. Form010Main reads csvFolder,
 * outputPrinter and isClose, and it writes csvFolder and outputPrinter back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DeleteOldLogClass;
using Ini;
using QrCodeLabel.Forms;
using Tomochan154.Debugging;

namespace QrCodeLabel
{
	static class Program
    {
		// iniファイル
		public static IniFile ini;
		// CSVファイルフォルダ
		public static string csvFolder;
		// 出力プリンター
		public static string outputPrinter;
		// 終了するかどうか
		public static Boolean isClose;

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// The named mutex is keyed by the product name, and WaitOne(0) returns at once with
			// false when another instance already holds it.
			System.Threading.Mutex mutex = new System.Threading.Mutex(false, Application.ProductName);

			if (mutex.WaitOne(0, false)) {
				// ログファイル出力先の設定
				DailyLoggingTraceListener dailyLogWriter = new DailyLoggingTraceListener() {
					OutputDirectory = Application.StartupPath + @"\log\" ,
					FileNameFormat = "{0:yyyyMMdd}_{1}.log" ,
					DatetimeFormat = "{0:[yyyy/MM/dd HH:mm:ss]}"
				};
				Trace.Listeners.Add(dailyLogWriter);
				Trace.WriteLine("-----------起動：ver." + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "-----------");

				// ログフォルダ出力
				Trace.WriteLine("Application.StartupPath = " + Application.StartupPath);

				// 古いログファイルの削除
				DeleteOldLog.Delete(dailyLogWriter.OutputDirectory, "log", 7);

				// CSVファイルフォルダと出力プリンターの読み込み
				ini = new IniFile();
				csvFolder = ini.IniReadValue("General", "CsvFolder");
				outputPrinter = ini.IniReadValue("General", "OutputPrinter");
				Trace.WriteLine("CsvFolder = " + csvFolder + ", OutputPrinter = " + outputPrinter);

				// IsClose
				try {
					// A value other than true or false, in any case, makes Convert.ToBoolean
					// throw, so isClose falls back to false and the message is logged.
					isClose = Convert.ToBoolean(ini.IniReadValue("General", "IsClose"));
				} catch (Exception ex) {
					Trace.WriteLine(ex.Message);
					isClose = false;
				}
				Trace.WriteLine("IsClose = " + isClose.ToString());

				Application.Run(new Form010Main());

			} else {
				MessageBox.Show("すでに起動されています。");
			}

			// Keeps the mutex reachable until Application.Run returns, so it cannot be collected
			// and released while the form is open.
			GC.KeepAlive(mutex);
			mutex.Close();
		}

		public static string GetReportDirectoryPath()
		{
			// PrintOut loads the 現品ラベル.rrpt template from this folder under the startup directory.
			return Path.Combine(Application.StartupPath, @"report");
		}
	}
}
