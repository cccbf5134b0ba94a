using System.Collections.Concurrent;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// What the table view and the request strategies read of a table's current rows and columns
    /// (TableMediator holds them).
    /// </summary>
    public interface IMediator
    {
        int TotalDataRowCount { get; set; }

        List<DisplayColumnData> CurDrawData { get; set; }

        ConcurrentDictionary<Field, int> ConcurrentPushDic { get; set; }

        Dictionary<string, List<DisplayColumnData>> OtherAreaColumnDatas { get; set; }

        List<Security> GetListSecurities(string areaKey = "");

        void SetListSecurities(List<Security> listSecurities);
    }
}
