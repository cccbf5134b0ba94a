using System.ComponentModel;
namespace Weldalio.Sdk.FuturePro
{

	/// <summary>
	/// Description attributes hold display text; the values are MainWindow 0, SmallWindow 1 and
	/// Both 2; the settings screen's NotOpen 3, TiltAtBottom 4 and Percentage 5.
	/// </summary>
	public enum DefaultOpenType
	{
		[Description("主界面")]
		MainWindow,
		[Description("小窗")]
		SmallWindow,
		[Description("主界面+小窗")]
		Both,
		[Description("不打开")]
		NotOpen,
		[Description("底部平铺")]
		TiltAtBottom,
		[Description("按比例")]
		Percentage
	}
}
