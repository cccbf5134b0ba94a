using System.Windows;

namespace Weldalio.UI.Controls
{
	public enum SystemButtonType
	{
		/// <summary>
		/// None means the button has no system function.
		/// </summary>
		None,
		//最小化
		Minimize,
		//最大化
		Maximize,
		//关闭
		Close
	}
}
