/*
 * Flag set of block filters; None is 0, and bits combine, e.g. StartBlock | StBlock gives 9.
 */
using System;
namespace Weldalio.Sdk.Controls
{
	[Flags]
	public enum FilterBlock
	{
		None = 0,
		StartBlock = 1,
		ScienceAndTechnologyBlock = 2,
		MiddleAndSmallBlock = 4,
		StBlock = 8,
		NewBlock = 16
	}
}
