namespace Weldalio.Widgets.Abstractions
{
	/// <summary>
	/// Declared in Weldalio.Widgets.Abstractions even though the file sits under a different folder.
	/// </summary>
	public interface IBidAskBoardConfigurable
	{
		bool HuaCodeShareButtonVisible { get; set; }
	}
}
