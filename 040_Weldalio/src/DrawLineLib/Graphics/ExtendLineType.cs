namespace Weldalio.DrawLineLib.Graphics
{
	/// <summary>
	/// How a line is extended, as saved in a drawing's ExtendLine attribute (the values that
	/// DrawLineCommon reads and writes: None 32, End 64, Start 128, StartEnd 256). Start, End and
	/// StartEnd are a two-point line's extension past its first point, its second point or both.
	/// </summary>
	public enum ExtendLineType
	{
		None = 32,
		End = 64,
		Start = 128,
		StartEnd = 256,
	}

	/// <summary>
	/// Which ends of a line carry an arrow, as saved in a drawing's ArrowType attribute
	/// (DrawLineCommon's ArrowStart 1, ArrowEnd 2, ArrowStartAndEnd 3, NoArrow 4).
	/// </summary>
	public enum ArrowSideType
	{
		Start = 1,
		End = 2,
		StartEnd = 3,
		None = 4,
	}
}
