/*
 * Tests CSV loading on the main form through reflection. A valid file fills the grid, shows the
 * second panel, loads again after _init, and leaves its folder in the ini. Separately, ReadCsv
 * must throw on a row with more fields than the header.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Alrelin.UtilitiesClass;
using Ini;
using QrCodeLabel.Forms;
using Xunit;

namespace QrCodeLabel.Tests
{
	public class CsvTests
	{
		/// <summary>
		/// CSV 読み込み：Shift_JIS の CSV が一覧に出て、プリンター欄が表示され、フォルダが ini に保存される
		/// </summary>
		[Fact]
		public void ValidPathFillsGridShowsPrinterPanelAndSavesFolder()
		{
			String dir = Helper.TempDir();
			String csv = Helper.WriteCsv(dir, "品番,品名,入数,総個数,日付,製番\r\nA-100,\"ボルト, M6\",10,25,2026/12/13,S001\r\nB-200,ナット,10,20,2026/12/14,S002\r\n");
			// Points the shared ini at the temp folder, so the saved CsvFolder is written there
			// and not beside the test exe.
			Program.ini = new IniFile() { path = Path.Combine(dir, "QrCodeLabel.ini") };
			using (Form010Main form = Helper.ShowForm("")) {
				TextBox textBox = Helper.Get<TextBox>(form, "textBoxCsv");
				textBox.Text = csv;
				// Invokes the private Validated handler directly with a null event argument.
				Helper.Call(form, "textBoxCsv_Validated", textBox, null);

				DataGridView grid = Helper.Get<DataGridView>(form, "dataGridViewCsv");
				// The two data lines under the header give two rows, and the quoted 品名 keeps its
				// comma.
				Assert.Equal(2, grid.Rows.Count);
				Assert.Equal("ボルト, M6", grid.Rows[0].Cells["品名"].Value);
				Assert.True(Helper.Get<Panel>(form, "panel2nd").Visible);

				// 発行後の初期化のあと、同じファイルをもう一度読み込める
				Helper.Call(form, "_init");
				Helper.Call(form, "textBoxCsv_Validated", textBox, null);
				Assert.Equal(2, grid.Rows.Count);
				Assert.True(Helper.Get<Panel>(form, "panel2nd").Visible);
			}
			// Read after the form is disposed; the expected folder is the one holding the CSV.
			Assert.Equal(dir, Program.ini.IniReadValue("General", "CsvFolder"));
		}

		/// <summary>
		/// 見出しより項目の多い行は例外（画面では読み込みエラーのメッセージになる）
		/// </summary>
		[Fact]
		public void ReadCsvThrowsOnLineWithMoreFieldsThanHeader()
		{
			String csv = Helper.WriteCsv(Helper.TempDir(), "品番,品名\r\nA-100,ボルト,余分\r\n");
			// ThrowsAny also accepts subclasses of ArgumentException; the data line has three
			// fields for two columns.
			Assert.ThrowsAny<ArgumentException>(() => Utilities.ReadCsv(csv));
		}
	}
}
