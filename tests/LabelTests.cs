/*
 * Tests label issuing. One test launches the program, types a CSV path, presses keys to print and
 * counts the pages of the new PDF. A theory fills the form's CSV table directly and checks how
 * SetDtLabel splits a row into boxes.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Ini;
using QrCodeLabel.Forms;
using Xunit;

namespace QrCodeLabel.Tests
{
	public class LabelTests
	{
		/// <summary>
		/// 現品ラベル発行：総個数 25・入数 10 の1行から3枚のラベルが PDF プリンターに出て、プリンターが保存され、IsClose=True で画面が閉じる
		/// </summary>
		[Fact]
		public void IssuePrintsOneLabelPerBoxAndSavesPrinter()
		{
			String csv = Helper.WriteCsv(Helper.TempDir(), "品番,品名,入数,総個数,日付,製番\r\nA-100,ボルト,10,25,2026/12/13,S001\r\n");
			String pdfDir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
			Directory.CreateDirectory(pdfDir);
			// Files present before the run are excluded later, so only the PDF made by this run is
			// read.
			String[] before = Directory.GetFiles(pdfDir, "*.pdf");

			// IsClose=True means the window should close itself after issuing, which WaitForExit
			// then checks.
			String window = Helper.StartApp("", "True", out Process process);
			try {
				// CSV ファイル名を入力して確定、プリンターを選んで発行ボタン
				Helper.Xdotool("type --window " + window + " " + csv);
				// Tab confirms the path, Down selects a printer in the list, the second Tab
				// reaches the issue button and space presses it.
				Helper.Xdotool("key --window " + window + " Tab Down Tab space");
				Assert.True(process.WaitForExit(60000));
			} finally {
				if (!process.HasExited) {
					process.Kill();
				}
			}

			// 書き終わった PDF を待つ
			String text = "";
			// Polls up to 60 times at one-second intervals until the file ends with the %%EOF
			// trailer, meaning it is fully written.
			for (Int32 i = 0; i < 60 && !text.TrimEnd().EndsWith("%%EOF"); i++) {
				Thread.Sleep(1000);
				String pdf = Directory.GetFiles(pdfDir, "*.pdf").Except(before).FirstOrDefault();
				// Code page 28591 maps each byte to one char, so the binary PDF can be searched as
				// text.
				text = pdf == null ? "" : File.ReadAllText(pdf, Encoding.GetEncoding(28591));
			}
			// A total of 25 with 10 per box gives 10, 10 and 5, so three labels and three page
			// objects; \b stops /Pages from matching.
			Assert.Equal(3, Regex.Matches(text, @"/Type\s*/Page\b").Count);
			// The printer picked with Down is expected to be the one named PDF, saved as
			// OutputPrinter.
			Assert.Equal("PDF", new IniFile() { path = Path.Combine(Helper.AppDir, "QrCodeLabel.ini") }.IniReadValue("General", "OutputPrinter"));
		}

		/// <summary>
		/// ラベル表：割り切れれば端数なし、入数 0 や数値でない総個数は false
		/// </summary>
		[Theory]
		[InlineData("10", "20", true)]
		[InlineData("0", "20", false)]
		[InlineData("10", "abc", false)]
		public void SetDtLabelSplitsRowsIntoBoxes(String countIn, String total, Boolean expected)
		{
			using (Form010Main form = Helper.ShowForm("")) {
				// The CSV table is filled by hand, so no file is read.
				DataTable csv = Helper.Get<DataTable>(form, "dtCsv");
				foreach (String name in new[] { "品番", "品名", "入数", "総個数", "日付", "製番" }) {
					csv.Columns.Add(name);
				}
				csv.Rows.Add("A-100", "ボルト", countIn, total, "2026/12/13", "S001");

				// Call returns the bool boxed, and Assert.Equal compares the two objects with
				// Equals.
				Assert.Equal(expected, Helper.Call(form, "SetDtLabel"));
				if (expected) {
					DataTable label = Helper.Get<DataTable>(form, "dtLabel");
					// For 入数 10 and 総個数 20: 20 / 10 gives two full boxes, pages "1 / 2" and "2 /
					// 2", and an empty 端数 because nothing is left over.
					Assert.Equal(new[] { "1 / 2|10|", "2 / 2|10|" }, label.Rows.Cast<DataRow>().Select(r => r["ページ"] + "|" + r["入数"] + "|" + r["端数"]));
				}
			}
		}
	}
}
