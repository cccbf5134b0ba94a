namespace Weldalio.DrawLineLib.Graphics
{
	/// <summary>
	/// The number DrawKeyPointIndex shows beside a graphic's key point ("#1", "#2", "#3"): the
	/// graphics' 063 twins pass 1 and 2 for the first and second points.
	/// </summary>
	public enum EKeyPointIndex
	{
		One = 1,
		Two = 2,
		Three = 3,
	}
}
