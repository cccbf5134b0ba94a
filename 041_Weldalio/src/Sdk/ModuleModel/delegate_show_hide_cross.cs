namespace Weldalio.Sdk.ModuleModel
{
	/// <summary>
	/// Raised by a chart group when its cross line is shown or hidden, so that linked charts follow.
	/// </summary>
	public delegate void delegate_show_hide_cross(bool is_show);
}
