using System.Windows;
using System.Windows.Controls;


namespace CynoLix
{
	/// <summary>
	/// 安装按钮
	/// </summary>
	public class InstallButton : Button
	{
		public InstallButton() : base()
		{
			// IsDefault lets Enter click this button from anywhere in its window.
			IsDefault = true;
		    UserControlExtension.SetFontSizeKey(this, BrushKeys.DataFall);
		}
	}

	/// <summary>
	/// 确定按钮
	/// </summary>
	public class OkButton : Button
	{
		public OkButton() : base()
		{
			IsDefault = true;
		}
	}


	/// <summary>
	/// 按钮控制的 Dialog
	/// </summary>
	public class DialogButton : Button
	{
		/// <summary>
		/// Adds no behaviour. As its own type it does not pick up implicit styles written for
		/// Button, so it needs a style that targets it.
		/// </summary>
		public DialogButton()
		{
		}
	}

	/// <summary>
	/// 透明按钮
	/// </summary>
	public class TransparentButton : Button
	{
		public TransparentButton()
		{
		}
	}

    /// <summary>
    /// 关闭按钮
    /// </summary>
    public class CloseButton : Button
    {
        public CloseButton()
		{

		}
    }
}
