using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk.LineUp;

namespace Weldalio.Widgets.LineUp
{
    /// <summary>
    /// The cell visualisation chosen per column (HeaderVisualManager).
    /// </summary>
    public interface IGridHeaderVisualManager
    {
        List<uint> GetAllVisualHeader();

        VisualMenuType GetHeaderConfigByField(Field field);

        void SetHeaderConfigByField(Field field, VisualMenuType menuType);

        void CellShowOrHideHistogram(Field field, bool IsVisible);
    }
}
