/*
 * Turns one quote-field dictionary into a record of an unusual market move, and compares such
 * records loosely. CreateWatchAssistItem reads the full code, transaction_amount,
 * transaction_count, open_vol, unusual_type and time_stamp fields. It returns null whenever a
 * value is missing or invalid, the type has no display name, or the amount falls outside the
 * matching filter range. The filters live in the shared static ListWatchAssistItemParam, guarded
 * by LockParam. The security name comes from DataPool; when it is absent, the record gets "--" and
 * is also pushed onto the caller's stack.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.Apm;
using static Weldalio.UI.Theme;

namespace Weldalio.Sdk;

/// <summary>
/// WatchAssistItemData
/// </summary>
public class WatchAssistItemData : INotifyPropertyChanged , IEquatable<WatchAssistItemData>
{
    /// <summary>
    /// 交易时间 k线时间
    /// </summary>
    public long TimeStamp { get; set; }

    /// <summary>
    /// id
    /// </summary>
    public string ID { get; set; } = string.Empty;

    /// <summary>
    /// 股票code
    /// </summary>
    public Security Security { get; set; } = Security.BadSecurity;

    /// <summary>
    /// 成交量
    /// </summary>
    public double Number { get; set; }

    /// <summary>
    /// 成交价格
    /// </summary>
    public double Price { get; set; }

    /// <summary>
    /// 成交额
    /// </summary>
    public double Gains { get; set; }

    /// <summary>
    /// Name is the only property whose setter raises PropertyChanged, so setting any other property
    /// notifies no listener.
    /// </summary>
    private string _name;

    /// <summary>
    /// 名称
    /// </summary>
    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            // Raised on every assignment, even when the new value equals the old one.
            OnPropertyChanged(nameof(Name));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills propertyName when the argument is omitted, and the null-conditional
    /// call does nothing when there are no subscribers.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// 异动中文
    /// </summary>
    public string UnusualName { get; set; }

    /// <summary>
    /// 股票带市场代码
    /// </summary>
    public string FullCode { get; set; }

    #region 判断是否相等

    // 时间调整允许10ms内
    public const long TimeFuzzy = 10;

    /// <summary>
    /// ID, Security, Number and Gains must match exactly, but TimeStamp may differ by up to
    /// TimeFuzzy: 1000 and 1010 are equal, 1000 and 1011 are not. A NaN Price on either side
    /// matches any price.
    /// </summary>
    public bool Equals(WatchAssistItemData other)
    {
        if (other == null)
        {
            // A null argument is never equal.
            return false;
        }
        else
        {
            if (this.ID == other.ID &&
                this.Security.Equals(other.Security) &&
                System.Math.Abs(this.TimeStamp - other.TimeStamp) <= TimeFuzzy &&
                this.Number == other.Number &&
                ((double.IsNaN(this.Price) || double.IsNaN(other.Price)) ||
                 this.Price == other.Price) &&
                this.Gains == other.Gains)
            {
                return true;
            }

            return false;
        }
    }

    public override bool Equals(object obj)
    {
        // The as cast yields null for any other type, so those objects compare unequal.
        var d = obj as WatchAssistItemData;

        return d != null && this.Equals(d);
    }

    public override int GetHashCode()
    {
        // Leaves out TimeStamp and Price, since Equals accepts a time window and a NaN price,
        // so instances that Equals accepts always hash the same.
        return System.HashCode.Combine(this.ID, this.Security, this.Number);
    }

    /// <summary>
    /// 定义异动传数据
    /// </summary>
    private static readonly List<int> _volumeIdList = new List<int>
                                                      {
                                                          1074269398,
                                                          1074269399,

                                                          592572,
                                                          592573,
                                                          592574,
                                                          592575,

                                                          133990,
                                                          133991,

                                                          133794,
                                                          133795,
                                                          133796,
                                                          133797,

                                                          133996,
                                                          133998,
                                                          133997,
                                                          133999,
                                                          133998,

                                                          133994,
                                                          133995,
                                                      };

    /// <summary>
    /// 触发异动归为一类
    /// </summary>
    private static List<int> RiseQuickGroup = new List<int>()
                                              {
                                                  1074269404,
                                                  1074269423,
                                                  1074269424,
                                                  1074269425,
                                                  1074269426,
                                                  1074269427

                                              };

    /// <summary>
    /// 打开异动归为一类
    /// </summary>
    private static List<int> FallQuickGroup = new List<int>()
                                              {
                                                  1074269405,
                                                  1074269428,
                                                  1074269429,
                                                  1074269430,
                                                  1074269431,
                                                  1074269432,
                                              };

    /// <summary>
    /// Each entry holds an inclusive Min/Max bound for one unusual type id. Entries are read under
    /// LockParam below.
    /// </summary>
    public static List<WatchAssistItemParam> ListWatchAssistItemParam = new List<WatchAssistItemParam>();

    /// <summary>
    /// Guards reads of ListWatchAssistItemParam; code that changes the list needs the same lock.
    /// </summary>
    public static readonly object LockParam = new object();

    /// <summary>
    /// 构建WatchAssistItemData
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public static WatchAssistItemData CreateWatchAssistItem(Dictionary<Field, object> item, ConcurrentStack<WatchAssistItemData> _pendingSecurityCodes)
    {
        // NUL characters are stripped first. A result of "--" or an empty string means there is no
        // usable code, so no record is built.
        var fullCode = item[QuoteFields.full_code].ValueAsString().Replace("\0", string.Empty);
        if (fullCode == "--" || fullCode.Length <= 0)
        {
            return null;
        }

        // 成交额
        var num = item[QuoteFields.transaction_amount].ValueAsDouble();

        // 校验成交额是否有效
        if (double.IsNaN(num.ValueAsDouble()))
        {
            // The transaction_amount value becomes Number; a NaN value rejects the entry.
            return null;
        }

        // 成交额
        double gains = item[QuoteFields.transaction_count].ValueAsDouble();

        // 成交量
        var price = item[QuoteFields.open_vol].ValueAsDouble();

        // 异动类型
        var type = item[QuoteFields.unusual_type].ValueAsString();
        // The type string must convert to a nonzero int and a non-NaN double; "--" is rejected
        // outright.
        if (type == "--" || type.ValueAsInt32() == 0 || double.IsNaN(type.ValueAsDouble()))
        {
            return null;
        }

        // This int drives the scaling check, the name lookup and the filter match, and is stored
        // as the string ID.
        var id = type.ValueAsInt32();
        // For ids in _volumeIdList, Number is divided by 100 (250000 becomes 2500), and open_vol
        // must not be NaN. For other ids, a NaN Price is kept, and Equals then treats it as
        // matching any price.
        if (_volumeIdList.Contains(id))
        {
            // 单子类的传回来的量不准
            // 需要处理
            num = num / 100;
            if (double.IsNaN(price.ValueAsDouble()))
            {
                return null;
            }
        }

        string unusualName = string.Empty;
        // TryGetValue leaves unusualName null on a miss, so types without a display name are
        // dropped.
        UnusualSubIDs.DictIdName.TryGetValue(type.ValueAsInt32(), out unusualName);
        if (string.IsNullOrEmpty(unusualName))
        {
            return null;
        }

        WatchAssistItemParam watchAssistItemParam = null;
        lock (LockParam)
        {
            // FirstOrDefault picks the first entry that matches. Ids in the same rise group, or in
            // the same fall group, share one entry: a 1074269423 item matches a param whose Id is
            // 1074269404. Other ids need an exact match.
            watchAssistItemParam = ListWatchAssistItemParam.FirstOrDefault(a =>
            {
                if (RiseQuickGroup.Contains(a.Id) && RiseQuickGroup.Contains(id))
                {
                    return true;
                }

                if (FallQuickGroup.Contains(a.Id) && FallQuickGroup.Contains(id))
                {
                    return true;
                }

                return a.Id == id;
            });
        }

        // The absolute value is checked, so with Min 1000 and Max 5000 an amount of -3000 passes.
        // When no param matches, no range filter applies.
        if (watchAssistItemParam != null && !watchAssistItemParam.IsInRange(Math.Abs(num)))
        {
            return null;
        }

        // The time stamp is read only after every filter has passed.
        var tmTime = item[QuoteFields.time_stamp].ValueAsInt64();
        Security security = new Security(fullCode.Replace("\0", ""));

        string codeName = "";
        bool codeNameIsbad = false;
        WatchAssistItemData watchAssistItem;
        try
        {
            // The ?. yields null when DataPool has no value. That counts as empty and gives the
            // "--" placeholder plus the pending flag.
            codeName = DataPool.GetValue(security, QuoteFields.security_name)?.ValueAsString();
            if (string.IsNullOrEmpty(codeName))
            {
                codeName = "--";
                codeNameIsbad = true;
            }
            else
            {
                // A name that is found is converted to the current UI language text.
                codeName = Languages.GetCurrentLanguageText(codeName, false, false);
            }
        }
        catch (Exception e)
        {
            // Any exception during the name lookup is logged and reported as a widget statistic,
            // and the entry is dropped.
            Logger.Info("短线精灵代码表缓存bug" + e?.ToString(), true);
            StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                                                              {
                                                                  WidgetName = "WatchAssistItemData",
                                                                  Business = "CreateWatchAssistItem",
                                                                  Message = "短线精灵代码表缓存bug",
                                                              },
                                                              e);

            return null;
        }

        // Number keeps any scaling applied above, and ID stores the numeric type id as text.
        watchAssistItem = new WatchAssistItemData()
                          {
                              Security = security,
                              TimeStamp = tmTime,
                              Number = num,
                              Price = price,
                              Gains = gains,
                              Name = codeName,
                              UnusualName = unusualName,
                              FullCode = fullCode,
                              ID = id.ToString(),
                          };

        // A record with a placeholder name is pushed onto the caller's stack so its name can be
        // requested. The record is still returned in either case.
        if (codeNameIsbad && _pendingSecurityCodes != null)
        {
            _pendingSecurityCodes.Push(watchAssistItem);
            Logger.Prompt($"请求股票名称 fullCode={security}", true);
        }

        return watchAssistItem;
    }

    #endregion
}

/// <summary>
/// WatchAssistItemParam 短线精灵异动过滤信息
/// </summary>
public class WatchAssistItemParam
{
    /// <summary>
    /// Compared against the unusual type id, directly or through the rise and fall groups.
    /// </summary>
    public int Id { get; set; }
    public double Max { get; set; }
    public double Min { get; set; }

    /// <summary>
    /// Both ends are inclusive: Min 100 and Max 200 accept 100 and 200 but reject 200.5.
    /// </summary>
    public bool IsInRange(double value)
    {
        return value >= Min && value <= Max;
    }
}
