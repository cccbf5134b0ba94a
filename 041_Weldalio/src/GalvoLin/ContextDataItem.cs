/*
 * Names the kinds of context data items, numbered 0 to 8 in declaration order.
 */
using Weldalio.Core;
namespace GalvoLin
{
	public enum ContextDataItem
	{
		SplitValues,
		AxisYSeriesMappings,
		MouseEvent,
		Ratios,
		IsInterregional,
		Pointer,
		HitPointer,
		IsHintData,
		SeriesData
	}
}
