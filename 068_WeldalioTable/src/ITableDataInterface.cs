using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// What the table's view and event strategies ask of its data: the current request id, the
    /// columns of the shown page and of the other areas, a column marked for redrawing, and the
    /// pushed values written into the shown page.
    /// </summary>
    public interface ITableDataInterface
    {
        List<DisplayColumnData> CurrentPageDataColumns { get; }

        Dictionary<string, List<DisplayColumnData>> OtherAreaColumnDatas { get; }

        int GetCurrentRequestID();

        void AddReplotColumnByField(Field field);

        void UpdatePartData(Dictionary<Security, Dictionary<Field, object>> data, List<Field> listFields, HeadSchemeManager headSchemeManager);
    }
}
