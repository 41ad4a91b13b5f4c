// 代用品（スタブ）：帳票ライブラリ jp.co.systembase の GDI レンダラーの代わり。帳票定義の各要素を、ページごとにプリンターへ描く。
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using QRCoder;

namespace jp.co.systembase.report.renderer.gdi
{
	public class Printer
	{
		public PrintDocument PrintDocument { get; } = new PrintDocument();
		private ReportPages pages;
		private Int32 index;

		public Printer(ReportPages pages)
		{
			this.pages = pages;
			ReportDesign design = pages.Report.Design;
			Dictionary<String, Object> paper = (Dictionary<String, Object>)design.Desc["paper"];
			PrintDocument.PrinterSettings.PrinterName = design.PrinterName;
			// mm → 1/100 インチ
			PrintDocument.DefaultPageSettings.PaperSize = new PaperSize("Label", (Int32)(Convert.ToDouble(paper["width"]) / 0.254), (Int32)(Convert.ToDouble(paper["height"]) / 0.254));
			PrintDocument.BeginPrint += (sender, e) => index = 0;
			PrintDocument.PrintPage += PrintPage;
		}

		private void PrintPage(Object sender, PrintPageEventArgs e)
		{
			if (index < pages.Count) {
				Draw(e.Graphics, pages[index++]);
			}
			e.HasMorePages = index < pages.Count;
		}

		/// <summary>
		/// 1ページ分の描画：固定文字、項目の値（日付は yyyy/MM/dd）、項目の値の QR コード
		/// </summary>
		private void Draw(Graphics g, DataRow row)
		{
			Dictionary<String, Object> desc = pages.Report.Design.Desc;
			g.PageUnit = GraphicsUnit.Point;
			foreach (Dictionary<String, Object> element in (Object[])desc["elements"]) {
				// mm → ポイント
				Single x = Convert.ToSingle(element["x"]) * 72 / 25.4F;
				Single y = Convert.ToSingle(element["y"]) * 72 / 25.4F;
				Single size = Convert.ToSingle(element["size"]);
				Object value = element.ContainsKey("field") ? row[(String)element["field"]] : element["text"];
				String text = value is DateTime ? ((DateTime)value).ToString("yyyy/MM/dd") : value.ToString();
				if ((String)element["type"] == "qrcode") {
					DrawQrCode(g, text, x, y, size * 72 / 25.4F);
				} else {
					using (Font font = new Font((String)desc["font"], size)) {
						g.DrawString(text, font, Brushes.Black, x, y);
					}
				}
			}
		}

		/// <summary>
		/// QR コード：size 四方（余白込み）
		/// </summary>
		private static void DrawQrCode(Graphics g, String text, Single x, Single y, Single size)
		{
			using (QRCodeGenerator generator = new QRCodeGenerator())
			using (QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M)) {
				Single module = size / data.ModuleMatrix.Count;
				for (Int32 r = 0; r < data.ModuleMatrix.Count; r++) {
					for (Int32 c = 0; c < data.ModuleMatrix.Count; c++) {
						if (data.ModuleMatrix[r][c]) {
							g.FillRectangle(Brushes.Black, x + c * module, y + r * module, module, module);
						}
					}
				}
			}
		}
	}
}
