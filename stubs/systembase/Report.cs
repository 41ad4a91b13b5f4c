// 代用品（スタブ）：帳票ライブラリ jp.co.systembase の代わり。帳票定義とデータから、データの1行を1ページとするページ列を作る。
using System;
using System.Collections.Generic;
using System.Data;
using jp.co.systembase.report.data;

namespace jp.co.systembase.report
{
	/// <summary>
	/// 帳票定義：{"font", "paper": {"width", "height"}（mm）, "elements": [{"type": "text"|"field"|"qrcode", "x", "y", "size", "text"|"field"}]}
	/// </summary>
	public class ReportDesign
	{
		public String PrinterName { get; set; }
		public Dictionary<String, Object> Desc { get; }

		public ReportDesign(Object desc)
		{
			Desc = (Dictionary<String, Object>)desc;
		}
	}

	public class Report
	{
		public ReportDesign Design { get; }
		private DataTable table;

		public Report(Object desc)
		{
			Design = new ReportDesign(desc);
		}

		public void Fill(ReportDataSource dataSource)
		{
			table = dataSource.Table;
		}

		public ReportPages GetPages()
		{
			ReportPages pages = new ReportPages(this);
			foreach (DataRow row in table.Rows) {
				pages.Add(row);
			}
			return pages;
		}
	}

	/// <summary>
	/// ページ列（1ページ = データの1行）
	/// </summary>
	public class ReportPages : List<DataRow>
	{
		public Report Report { get; }

		public ReportPages(Report report)
		{
			Report = report;
		}
	}
}

namespace jp.co.systembase.report.data
{
	public class ReportDataSource
	{
		public DataTable Table { get; }

		public ReportDataSource(DataTable table)
		{
			Table = table;
		}
	}
}
