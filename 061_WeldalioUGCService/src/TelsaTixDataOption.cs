using System;

namespace Weldalio.Table.BaseModel
{
    /// <summary>
    /// The option bits of a Telsatix column that the web header editor sets, on the bits HeadDefines
    /// gives (show detail/more, data separation, data colour); DetailShowMark takes the free bit
    /// between DATA_COLOR and SHOW_UNIT.
    /// </summary>
    [Flags]
    public enum TelsaTixDataOption
    {
        PartitionConfiguration = HeadDefines.IWC_DATA_OPT_DATA_SEP,
        ColorConfiguration = HeadDefines.IWC_DATA_OPT_DATA_COLOR,
        DetailShowMark = 0x0020,
        DetailShowStyle = HeadDefines.IWC_DATA_OPT_SHOW_DETAIL,
        MoreShowStyle = HeadDefines.IWC_DATA_OPT_SHOW_MORE,
    }
}
