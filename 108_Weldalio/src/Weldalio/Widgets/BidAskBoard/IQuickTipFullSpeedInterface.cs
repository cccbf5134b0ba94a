/*
 * Gives the full-speed tooltip its cached rows of field values and their sort order.
 */
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Widgets.BidAskBoard
{
    public interface IQuickTipFullSpeedInterface
    {
        List<Dictionary<Field, FieldValue>> GetDataCach();
        Index_sorting IndexSorting { get; set;}
    }
}
