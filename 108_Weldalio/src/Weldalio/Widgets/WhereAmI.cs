namespace Weldalio.Widgets
{
	/// <summary>
	/// Explicit values starting at 0, so the default is wholeIndexPage.
	/// </summary>
	public enum WhereAmI
	{
		wholeIndexPage = 0,
		HasSetUpIndexPage = 1,
		Normal = 2
	}
}
