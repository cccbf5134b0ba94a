using System.Collections.Concurrent;
using System.Linq;
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable.InternalModule.Base;
using System.Collections.Generic;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table;



/// <summary>
/// TableControl界面处理类
/// </summary>
public class TableMediator : IMediator
{
    /// <summary>
    /// 数据总行数
    /// </summary>
    public int TotalDataRowCount { get; set; } = 0;

    /// <summary>
    /// 当前数据
    /// </summary>
    public List<DisplayColumnData> CurDrawData { get; set; } = new List<DisplayColumnData>();


    public ConcurrentDictionary<Field, int> ConcurrentPushDic { get; set; } = new ConcurrentDictionary<Field, int>();

    /// <summary>
    /// 证券列表
    /// </summary>
    public List<Security> ListSecurities = new();

    private readonly object _listSecuritiesLock = new();

    /// <summary>
    /// 按 area VM key 存放各股市模式下的证券，切换模式时直接读取而不覆盖
    /// </summary>
    public Dictionary<string, List<Security>> OtherAreaSecurities { get; set; } = new();

    /// <summary>
    /// 按 area VM key 存放的展示数据，切换模式时直接读取，同时为保存/读取 candle max/min 提供仪器数据基准
    /// </summary>
    public Dictionary<string, List<DisplayColumnData>> OtherAreaColumnDatas { get; set; } = new();


    public List<CustomModelBase> CustomModels
    {
        get; set;
    }


    /// <summary>
    /// 设置列表证券
    /// </summary>
    /// <param name="listSecurities"></param>
    public void SetListSecurities(List<Security> listSecurities)
    { 
        // Locks a dedicated object, so every caller serializes on the same lock.
        lock (_listSecuritiesLock)
        {
            if (listSecurities == null)
            {
                ListSecurities = new List<Security>();
            }
            else
            {
                ListSecurities = listSecurities;
            }
        }
    }
    
    
    public TableBusinessBase QuoteService { get; set; }
    public HashSet<Security> UnShowSecurites { get; private set; }= new HashSet<Security>(); 
    public HashSet<Field> FrozenFields { get; } = new HashSet<Field>();

    /// <summary>
    /// 获取证券列表
    /// </summary>
    /// <returns></returns>
    public List<Security> GetListSecurities(string areaKey = "")
    {
        // An area key with no stored list falls back to the main list.
        if (!string.IsNullOrEmpty(areaKey) &&
            OtherAreaSecurities.TryGetValue(areaKey, out var securities))
        {
            // Returns copies so callers cannot change the stored lists.
            return securities.ToList();
        }
        return ListSecurities.ToList();
    }
}
