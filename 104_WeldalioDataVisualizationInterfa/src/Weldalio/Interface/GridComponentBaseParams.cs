using System.Collections.Generic;
using Weldalio.Sdk.FuturePro;

namespace Weldalio.Interface
{
    /// <summary>
    /// The settings a page hands to one of a security grid's components, keyed by the component's
    /// <see cref="PaintGridComponentType"/> (SecurityGridModel.CustomComponentParams); each component
    /// kind reads its own derived form.
    /// </summary>
    public abstract class GridComponentBaseParams
    {
    }

    /// <summary>
    /// The go-to-quotation component's settings: where the grid stands (the quotation page, a DIY
    /// widget, the futures small window or multiple page), which watch list it shows, and whether a
    /// selection carries the grid's list with it (on unless turned off).
    /// </summary>
    public class GoToQuatationPageParam : GridComponentBaseParams
    {
        public bool IsInQuotationPage { get; set; }

        public bool IsDiyWidget { get; set; }

        public bool IsFuturesSmallWindow { get; set; }

        public bool IsFuturesMutiplesPage { get; set; }

        public WatchListType CurrentSelfStockShowType { get; set; }

        public bool IsReplaceList { get; set; } = true;
    }

    /// <summary>
    /// The settings of a component that acts on some columns only (the option grids' bid/ask click): the fields
    /// whose cells it handles.
    /// </summary>
    public class FieldAssociatedComponentParam : GridComponentBaseParams
    {
        public HashSet<Weldalio.Core.Field> SupportFieldList { get; set; }
    }
}
