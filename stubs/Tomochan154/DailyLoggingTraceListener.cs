// 代用品（スタブ）：外部コード Tomochan154.Debugging.DailyLoggingTraceListener の代わり。呼ばれるメンバーだけを実装する。
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Tomochan154.Debugging
{
	/// <summary>
	/// トレース出力を日ごとのログファイルに追記するリスナー
	/// </summary>
	public class DailyLoggingTraceListener : TraceListener
	{
		// 出力フォルダ（なければ作成）
		public String OutputDirectory { get; set; }
		// ファイル名書式：{0} 日付、{1} プログラム名
		public String FileNameFormat { get; set; }
		// 各行の先頭の日時書式：{0} 日時
		public String DatetimeFormat { get; set; }

		public override void Write(String message)
		{
			Directory.CreateDirectory(OutputDirectory);
			String name = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
			File.AppendAllText(Path.Combine(OutputDirectory, String.Format(FileNameFormat, DateTime.Now, name)), message);
		}

		public override void WriteLine(String message)
		{
			Write(String.Format(DatetimeFormat, DateTime.Now) + " " + message + Environment.NewLine);
		}
	}
}
