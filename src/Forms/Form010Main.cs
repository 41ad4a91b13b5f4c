/*
 * Lets the user pick a CSV file, checks that it has all six required columns and shows it in a
 * grid, then expands each CSV row into one label row per page and prints them through a report
 * template. Loading runs through textBoxCsv_Validated, which the browse button also calls
 * directly; it fills dtCsv and only then reveals panel2nd. The issue button turns dtCsv into
 * dtLabel through SetDtLabel, prints, and then either closes the form or resets with _init. The
 * chosen CSV folder and printer are kept in Program's static fields and written to the ini file.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Alrelin.UtilitiesClass;

namespace QrCodeLabel.Forms
{
	/// <summary>
	/// メイン画面
	/// </summary>
	public class Form010Main : Form000Base
	{
		// プリンターデータテーブル
		DataTable dtPrinters = new DataTable();
		// CSVファイルデータテーブル
		DataTable dtCsv = new DataTable();
		// ラベルデータテーブル
		DataTable dtLabel = new DataTable();
		// 以前入力したCSVファイル名
		String oldFileName = "";

		// CSVファイルに必要なフィールド名
		String[] fields = {
			"品番",
			"品名",
			"入数",
			"総個数",
			"日付",
			"製番" };

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Form010Main()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Form_Load
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Form010Main_Load(object sender, EventArgs e)
		{
			// 選択時背景色設定
			this.dataGridViewCsv.DefaultCellStyle.SelectionBackColor = this.dataGridViewCsv.DefaultCellStyle.BackColor;
			this.dataGridViewCsv.DefaultCellStyle.SelectionForeColor = this.dataGridViewCsv.DefaultCellStyle.ForeColor;

			// プリンターをコンボボックスにセット
			dtPrinters.Columns.Add("printer", Type.GetType("System.String"));
			DataRow row;
			foreach (String s in PrinterSettings.InstalledPrinters) {
				row = dtPrinters.NewRow();
				row[0] = s;
				dtPrinters.Rows.Add(row);
			}
			// With no installed printers the method returns here, so the combo box stays unbound,
			// DefineDtLabel and _init are skipped and the version is not added to the title.
			if (dtPrinters.Rows.Count < 1) {
				MessageBox.Show("プリンターが取得できません。プリンターをセットアップしてください");
				return;
			}
			comboBoxOutputPrinter.DataSource = dtPrinters;
			comboBoxOutputPrinter.ValueMember = "printer";
			comboBoxOutputPrinter.DisplayMember = "printer";
			// Preselects the printer that buttonExec_Click saved to the ini file on an earlier
			// run.
			comboBoxOutputPrinter.SelectedValue = Program.outputPrinter;

			// ラベル表用データテーブル作成
			DefineDtLabel();

			// アプリケーションのバージョンを表示
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			AssemblyName myAssemblyName = myAssembly.GetName();
			Version ver = myAssemblyName.Version;
			// Appends text such as " Ver.1.0.0.0" to the caption.
			this.Text += String.Format(" Ver.{0}", ver);

			_init();
		}

		/// <summary>
		/// ラベル表用データテーブル作成
		/// </summary>
		private void DefineDtLabel()
		{
			// 入数 and 日付 are typed columns, so CSV text assigned to them in SetDtLabel is converted
			// to Int32 and DateTime, while ページ and 端数 are filled only by SetDtLabel and never come
			// from the CSV.
			dtLabel.Columns.Add("品番", Type.GetType("System.String"));
			dtLabel.Columns.Add("品名", Type.GetType("System.String"));
			dtLabel.Columns.Add("入数", Type.GetType("System.Int32"));
			dtLabel.Columns.Add("日付", Type.GetType("System.DateTime"));
			dtLabel.Columns.Add("製番", Type.GetType("System.String"));
			dtLabel.Columns.Add("ページ", Type.GetType("System.String"));
			dtLabel.Columns.Add("端数", Type.GetType("System.String"));
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void _init()
		{
			// CSVファイルデータテーブルクリア
			dtCsv.Clear();
			// Hiding panel2nd keeps the issue button out of reach until a CSV file has been loaded
			// and checked.
			panel2nd.Visible = false;
			// 以前入力したCSVファイル名クリア（同じファイルを再度読み込めるように）
			oldFileName = "";

			// CSVファイル入力ボックスにフォーカス
			textBoxCsv.Focus();
		}

		/// <summary>
		/// CVSファイル参照ボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonFileOpen_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			// An empty box opens the dialog in the last saved CSV folder; otherwise it opens in
			// the typed file's folder with that file name filled in.
			if (textBoxCsv.Text.Trim().Equals("")) {
				ofd.FileName = "";
			} else {
				ofd.FileName = Path.GetFileName(textBoxCsv.Text.Trim());
			}
			if (textBoxCsv.Text.Trim().Equals("")) {
				ofd.InitialDirectory = Program.csvFolder;
			} else {
				ofd.InitialDirectory = Path.GetDirectoryName(textBoxCsv.Text.Trim());
			}
			ofd.Filter = "csvファイル(*.csv)|*.csv";
			ofd.Title = "csvファイルを選択してください";
			ofd.RestoreDirectory = true;
			ofd.CheckFileExists = true;
			ofd.CheckPathExists = true;

			if (ofd.ShowDialog() == DialogResult.OK) {
				textBoxCsv.Text = ofd.FileName;
				oldFileName = "";
				// The handler reads only textBoxCsv, so passing null event arguments is harmless.
				textBoxCsv_Validated(textBoxCsv, null);
			}
		}

		/// <summary>
		/// CSVファイル名確定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textBoxCsv_Validated(object sender, EventArgs e)
		{
			// An empty box changes nothing, and any grid already loaded stays as it is.
			if (textBoxCsv.Text.Trim().Equals("")) {
				return;
			}
			// The Validated event fires on every focus loss; skipping an unchanged path avoids
			// rereading the file and redrawing the grid. The browse button and the reset clear
			// oldFileName so that the same file can still be loaded again.
			if (textBoxCsv.Text.Trim().Equals(oldFileName)) {
				return;
			}
			// oldFileName is recorded before the existence check, so a missing path is not
			// reported again on the next focus loss unless the text changes.
			oldFileName = textBoxCsv.Text.Trim();
			if (!File.Exists(textBoxCsv.Text.Trim())) {
				MessageBox.Show("CSVファイルが存在しません");
				textBoxCsv.Focus();
				panel2nd.Visible = false;
				return;
			}

			// CSVファイル読み込み
			try {
				// The grid is bound before the field check, so a file with missing columns still
				// appears in the grid while panel2nd stays hidden.
				dtCsv = Utilities.ReadCsv(textBoxCsv.Text);
				// 表示
				this.dataGridViewCsv.DataSource = dtCsv;
				this.dataGridViewCsv.CurrentCell = null;

				// フィールドの確認
				DataColumnCollection dcc = dtCsv.Columns;
				String flds = "";
				String sep = "";
				// Missing names are joined with commas; for example, a file lacking 入数 and 日付
				// gives "入数,日付".
				foreach (String fld in fields) { 
					if (!dcc.Contains(fld)){
						flds += sep + fld;
						sep = ","; 
					}
				}
				if (!flds.Equals("")) { 
					MessageBox.Show("次のフィールドが不足しています。CSVファイルが正しいか確認してください。" + Environment.NewLine + flds);
					textBoxCsv.Focus();
					panel2nd.Visible = false;
					return;
				}

			} catch (Exception ex) {
				// The exception text goes to the daily log that Program sets up.
				Trace.WriteLine(ex.Message);
				MessageBox.Show("CSVファイル読み込みでエラーが発生しました。CSVファイルが正しいか確認してください");
				textBoxCsv.Focus();
				panel2nd.Visible = false;
				return;
			}

			// CSVファイルフォルダの保存
			Program.csvFolder = Path.GetDirectoryName(textBoxCsv.Text.Trim());
			Program.ini.IniWriteValue("General", "CsvFolder", Program.csvFolder);

			panel2nd.Visible = true;
			comboBoxOutputPrinter.Focus();
		}

		/// <summary>
		/// 現品ラベル発行ボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void buttonExec_Click(object sender, EventArgs e)
		{
			// SelectedIndex is -1 when nothing is chosen, which includes a combo box that was
			// never bound.
			if (comboBoxOutputPrinter.SelectedIndex < 0) {
				MessageBox.Show("出力プリンターを選択してください");
				comboBoxOutputPrinter.Focus();
				return;
			}
			// 出力プリンターの保存
			Program.outputPrinter = comboBoxOutputPrinter.SelectedValue.ToString();
			// The printer is saved before conversion, so the choice is kept even when SetDtLabel
			// fails.
			Program.ini.IniWriteValue("General", "OutputPrinter", Program.outputPrinter);

			// ラベル表用データテーブルセット
			if (!SetDtLabel()) {
				MessageBox.Show("CSVファイル変換でエラーが発生しました。入数,総個数が正しい数値か確認してください");
				textBoxCsv.Focus();
				panel2nd.Visible = false;
				return;
			}

			// 印刷処理
			PrintOut();

			// isClose comes from the ini file: true ends the application after one print job, and
			// false clears the form for the next file.
			if (Program.isClose) {
				// 終了
				Close();
				return;
			}
			// 初期化
			_init();
		}

		/// <summary>
		/// ラベル表用データテーブルセット
		/// </summary>
		/// <returns></returns>
		private Boolean SetDtLabel()
		{
			// dtLabel is rebuilt from scratch on each call, and its schema comes from
			// DefineDtLabel.
			dtLabel.Clear();
			// Any bad row returns false at once, which can leave dtLabel partly filled;
			// buttonExec_Click then skips printing.
			foreach (DataRow row in dtCsv.Rows) {
				Int32 ncountin = 0;
				try {
					// Non-numeric text, an empty cell or a decimal such as "1.5" makes the
					// conversion throw, and that is reported as false.
					ncountin = Convert.ToInt32(row["入数"]);
				} catch (Exception) {
					return false;
				}
				if (ncountin <= 0) return false;
				Int32 ntotalnum = 0;
				try {
					ntotalnum = Convert.ToInt32(row["総個数"]);
				} catch (Exception) {
					return false;
				}
				if (ntotalnum <= 0) return false;
				// This is ceiling division: a total of 25 with 10 per label gives (24)/10+1 = 3
				// pages.
				Int32 nmaxpage = (ntotalnum - 1) / ncountin + 1;
				// nzangaku is the count still left after each label is taken out.
				Int32 nzangaku = ntotalnum;
				for (Int32 iPage = 1; iPage <= nmaxpage; iPage++) {
					nzangaku -= ncountin;

					DataRow newRow = dtLabel.NewRow();
					newRow["品番"] = row["品番"];
					newRow["品名"] = row["品名"];
					newRow["日付"] = row["日付"];
					newRow["製番"] = row["製番"];
					// With 25 and 10 the remainder goes 15, 5, -5, so page 3 gets -5+10 = 5 and is
					// marked 端数; for an exact multiple such as 20 the last remainder is 0 and no
					// label is marked.
					if (nzangaku < 0) {
						newRow["入数"] = nzangaku + ncountin;
						newRow["端数"] = "端数";
					} else {
						newRow["入数"] = ncountin;
						newRow["端数"] = "";
					}
					// This gives text such as "1 / 3".
					newRow["ページ"] = iPage.ToString() + " / " + nmaxpage.ToString();
					Trace.WriteLine("入数 = " + ncountin + ", 総個数 = " + ntotalnum + " , 入数 = " + newRow["入数"].ToString() + " , 端数 = " + newRow["端数"].ToString() + " , ページ = " + newRow["ページ"].ToString());
					dtLabel.Rows.Add(newRow);
				}
			}
			return true;
		}

		/// <summary>
		/// 印刷処理
		/// </summary>
		private void PrintOut()
		{
			// レポート出力
			jp.co.systembase.report.Report report = new jp.co.systembase.report.Report(jp.co.systembase.json.Json.Read(Path.Combine(Program.GetReportDirectoryPath(), "現品ラベル.rrpt")));
			// レポートのデザインの更新
			report.Design.PrinterName = Program.outputPrinter;

			// DataTableのためのデータソースを作って…
			report.Fill(new jp.co.systembase.report.data.ReportDataSource(dtLabel));
			// ページの生成
			jp.co.systembase.report.ReportPages pages = report.GetPages();
			// ReportPagesからプリンタコントロールを作る
			jp.co.systembase.report.renderer.gdi.Printer printer = new jp.co.systembase.report.renderer.gdi.Printer(pages);
			// 帳票の出力
			printer.PrintDocument.Print();
		}


		#region Initialize
		/// <summary>
		/// Disposes resources used by this form.
		/// </summary>
		/// <param name="disposing">
		/// true to release both managed and unmanaged resources; false to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and connects Load, textBoxCsv.Validated and the two button Click
		/// events to the handlers above, so renaming a handler means changing its line here too.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panel1st = new System.Windows.Forms.Panel();
            this.dataGridViewCsv = new System.Windows.Forms.DataGridView();
            this.buttonFileOpen = new System.Windows.Forms.Button();
            this.textBoxCsv = new System.Windows.Forms.TextBox();
            this.labelCsv = new System.Windows.Forms.Label();
            this.panel2nd = new System.Windows.Forms.Panel();
            this.comboBoxOutputPrinter = new System.Windows.Forms.ComboBox();
            this.labelOutputPrinter = new System.Windows.Forms.Label();
            this.buttonExec = new System.Windows.Forms.Button();
            this.panel1st.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCsv)).BeginInit();
            this.panel2nd.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1st
            // 
            this.panel1st.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Left 
            | System.Windows.Forms.AnchorStyles.Right;
            this.panel1st.Controls.Add(this.dataGridViewCsv);
            this.panel1st.Controls.Add(this.buttonFileOpen);
            this.panel1st.Controls.Add(this.textBoxCsv);
            this.panel1st.Controls.Add(this.labelCsv);
            this.panel1st.Location = new System.Drawing.Point(2, 1);
            this.panel1st.Name = "panel1st";
            this.panel1st.Size = new System.Drawing.Size(982, 328);
            this.panel1st.TabIndex = 0;
            // 
            // dataGridViewCsv
            // 
            this.dataGridViewCsv.AllowUserToAddRows = false;
            this.dataGridViewCsv.AllowUserToDeleteRows = false;
            this.dataGridViewCsv.AllowUserToResizeRows = false;
            this.dataGridViewCsv.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Left 
            | System.Windows.Forms.AnchorStyles.Right;
            this.dataGridViewCsv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Gray;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewCsv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewCsv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewCsv.EnableHeadersVisualStyles = false;
            this.dataGridViewCsv.Location = new System.Drawing.Point(30, 44);
            this.dataGridViewCsv.Name = "dataGridViewCsv";
            this.dataGridViewCsv.ReadOnly = true;
            this.dataGridViewCsv.RowHeadersVisible = false;
            this.dataGridViewCsv.RowTemplate.Height = 21;
            this.dataGridViewCsv.Size = new System.Drawing.Size(937, 274);
            this.dataGridViewCsv.TabIndex = 9;
            // 
            // buttonFileOpen
            // 
            this.buttonFileOpen.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.buttonFileOpen.Location = new System.Drawing.Point(632, 11);
            this.buttonFileOpen.Name = "buttonFileOpen";
            this.buttonFileOpen.Size = new System.Drawing.Size(65, 24);
            this.buttonFileOpen.TabIndex = 7;
            this.buttonFileOpen.Text = "参照";
            this.buttonFileOpen.UseVisualStyleBackColor = true;
            this.buttonFileOpen.Click += new System.EventHandler(this.buttonFileOpen_Click);
            // 
            // textBoxCsv
            // 
            this.textBoxCsv.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left 
            | System.Windows.Forms.AnchorStyles.Right;
            this.textBoxCsv.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.textBoxCsv.Location = new System.Drawing.Point(177, 11);
            this.textBoxCsv.MaxLength = 0;
            this.textBoxCsv.Name = "textBoxCsv";
            this.textBoxCsv.Size = new System.Drawing.Size(440, 23);
            this.textBoxCsv.TabIndex = 6;
            this.textBoxCsv.Validated += new System.EventHandler(this.textBoxCsv_Validated);
            // 
            // labelCsv
            // 
            this.labelCsv.AutoSize = true;
            this.labelCsv.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.labelCsv.Location = new System.Drawing.Point(27, 15);
            this.labelCsv.Name = "labelCsv";
            this.labelCsv.Size = new System.Drawing.Size(84, 16);
            this.labelCsv.TabIndex = 8;
            this.labelCsv.Text = "CSVファイル";
            // 
            // panel2nd
            // 
            this.panel2nd.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left 
            | System.Windows.Forms.AnchorStyles.Right;
            this.panel2nd.Controls.Add(this.buttonExec);
            this.panel2nd.Controls.Add(this.comboBoxOutputPrinter);
            this.panel2nd.Controls.Add(this.labelOutputPrinter);
            this.panel2nd.Location = new System.Drawing.Point(1, 335);
            this.panel2nd.Name = "panel2nd";
            this.panel2nd.Size = new System.Drawing.Size(982, 155);
            this.panel2nd.TabIndex = 1;
            // 
            // comboBoxOutputPrinter
            // 
            this.comboBoxOutputPrinter.FormattingEnabled = true;
            this.comboBoxOutputPrinter.Location = new System.Drawing.Point(178, 15);
            this.comboBoxOutputPrinter.Name = "comboBoxOutputPrinter";
            this.comboBoxOutputPrinter.Size = new System.Drawing.Size(256, 24);
            this.comboBoxOutputPrinter.TabIndex = 10;
            // 
            // labelOutputPrinter
            // 
            this.labelOutputPrinter.AutoSize = true;
            this.labelOutputPrinter.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.labelOutputPrinter.Location = new System.Drawing.Point(28, 19);
            this.labelOutputPrinter.Name = "labelOutputPrinter";
            this.labelOutputPrinter.Size = new System.Drawing.Size(97, 16);
            this.labelOutputPrinter.TabIndex = 9;
            this.labelOutputPrinter.Text = "出力プリンター";
            // 
            // buttonExec
            // 
            this.buttonExec.Location = new System.Drawing.Point(181, 75);
            this.buttonExec.Name = "buttonExec";
            this.buttonExec.Size = new System.Drawing.Size(252, 50);
            this.buttonExec.TabIndex = 11;
            this.buttonExec.Text = "現品ラベル発行";
            this.buttonExec.UseVisualStyleBackColor = true;
            this.buttonExec.Click += new System.EventHandler(this.buttonExec_Click);
            // 
            // Form010Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(985, 491);
            this.Controls.Add(this.panel2nd);
            this.Controls.Add(this.panel1st);
            this.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Form010Main";
            this.Text = "現品ラベル発行";
            this.Load += new System.EventHandler(this.Form010Main_Load);
            this.panel1st.ResumeLayout(false);
            this.panel1st.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCsv)).EndInit();
            this.panel2nd.ResumeLayout(false);
            this.panel2nd.PerformLayout();
            this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel panel1st;
		private System.Windows.Forms.Panel panel2nd;
		private System.Windows.Forms.Button buttonFileOpen;
		private System.Windows.Forms.TextBox textBoxCsv;
		private System.Windows.Forms.Label labelCsv;
		private System.Windows.Forms.DataGridView dataGridViewCsv;
		private System.Windows.Forms.Label labelOutputPrinter;
		private System.Windows.Forms.ComboBox comboBoxOutputPrinter;
		private System.Windows.Forms.Button buttonExec;
		#endregion

	}
}
