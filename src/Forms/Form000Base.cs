using System.Windows.Forms;

namespace QrCodeLabel.Forms
{
	/// <summary>
	/// 基底画面
	/// </summary>
	public class Form000Base : Form
	{
	}
}
