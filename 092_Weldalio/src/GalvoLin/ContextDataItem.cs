/*
 * Keys naming items of chart context data, plus a mouse-on event message.
 */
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
        SeriesData,
    }

    public enum EventMessage
    {
        MouseOn,
    }
}
