// 代用品（スタブ）：帳票ライブラリ jp.co.systembase の代わり。帳票定義（JSON）の読み込みだけを、フレームワークの JSON パーサーに任せる。
using System;
using System.IO;
using System.Web.Script.Serialization;

namespace jp.co.systembase.json
{
	public static class Json
	{
		/// <summary>
		/// JSON ファイルを読み込む（オブジェクトは Dictionary、配列は Object[]）
		/// </summary>
		public static Object Read(String path)
		{
			return new JavaScriptSerializer().DeserializeObject(File.ReadAllText(path));
		}
	}
}
