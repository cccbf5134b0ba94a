/*
 * Holds one options alert row. It copies the alert's own fields from a WatchAssistItemDataModel,
 * then fills option values from a quote-field dictionary. UpdateFieldsValue computes those values.
 * When the row's dictionary lacks a latest price, it falls back to the shared FieldCache entry for
 * the same Security. It then parses name, call/put flag, position, volume, amount, exercise date,
 * strike and latest price, and classifies the contract as in, out of or at the money.
 * GetFieldValue maps a column's QuoteField to the value shown, switching some columns for big-buy
 * and big-sell alerts.
 */
using System;
using System.Collections.Generic;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Util;
using Flight.Base;

namespace Weldalio.CompositeControl.WatchAssist;

public class OptionWatchAssistItemModel : WatchAssistItemDataModel
{
    #region [字段]
    private string _name;
    /// <summary>
    /// 证券名称
    /// </summary>
    public override string Name
    {
        get => _name;
        // Stores with no notification. The constructor's copy of the alert name is replaced when
        // UpdateFieldsValue writes the quote's security name, or "--", into _name.
        set => _name = value;
    }
    private WatchAssistKey _optionMoneyType;
    /// <summary>
    /// 合约状态 评估 [Y: 实值, N:平值, U:虚值]
    /// </summary>
    public WatchAssistKey OptionMoneyType
    {
        get => _optionMoneyType;
    }
    private WatchAssistKey _optionKindType;
    /// <summary>
    /// 合约类别 [C,购 P,沽]
    /// </summary>
    public WatchAssistKey OptionKindType
    {
        get => _optionKindType;
    }
    private double _position;
    /// <summary>
    /// 持仓量
    /// </summary>
    public double Position
    {
        get => _position;
    }
    private double _dayTransactionCount;
    /// <summary>
    /// 当日成交量（手）
    /// </summary>
    public double DayTransactionCount
    {
        get => _dayTransactionCount;
    }
    private double _dayTransactionAmount;
    /// <summary>
    /// 当日成交额
    /// </summary>
    public double DayTransactionAmount
    {
        get => _dayTransactionAmount;
    }
    private DateTime _optionExpireDate;
    /// <summary>
    /// 到期日
    /// </summary>
    public DateTime OptionExpireDate
    {
        get => _optionExpireDate;
    }
    private double _optionExercisePrice;
    /// <summary>
    /// 行权价
    /// </summary>
    public double OptionExercisePrice
    {
        get => _optionExercisePrice;
    }
    private double _latestPrice;
    public double LatestPrice
    {
        get => _latestPrice;
    }

    /// <summary>
    /// Gives whole days from today to expiry. A value of -1 means no date was parsed, and a past
    /// date gives 0 instead of a negative count. For example, an expiry five days ahead gives 5,
    /// and one two days past gives 0.
    /// </summary>
    public int DaysLeft
    {
        get
        {
            if (_optionExpireDate == DateTime.MinValue)
            {
                return -1;
            }

            int result = _optionExpireDate.Subtract(DateTime.Today).Days;
            if (result < 0)
            {
                result = 0;
            }

            return result;
        }
    }

    /// <summary>
    /// Assigned by reference in the constructor and in UpdateFieldsValue, so it may be the caller's
    /// own dictionary or a FieldCache entry rather than a separate copy.
    /// </summary>
    public Dictionary<Field, object> QuoteFieldsDic = new();

    /// <summary>
    /// Uses the same test UpdateFieldsValue uses to decide on the cache fallback: the dictionary is
    /// empty or has no latest price.
    /// </summary>
    public bool IsFieldsInValid => QuoteFieldsDic.Count == 0 || !QuoteFieldsDic.ContainsKey(QuoteFields.latest);

    public string BrushKey { get; set; }
    public bool IsUCFSOption { get; set; }
    #endregion
    public OptionWatchAssistItemModel() { }
    /// <summary>
    /// 成交异动数据
    /// </summary>
    /// <param name="itemDataModel">成交异动的自定义参数列表</param>
    /// <param name="field">行情数据</param>
    public OptionWatchAssistItemModel(WatchAssistItemDataModel itemDataModel, Dictionary<Field, object> field)
    {
        // The alert fields are copied first because IsUCFSOption and UpdateFieldsValue both read
        // Security.
        Time = itemDataModel.Time;
        Timestamp = itemDataModel.Timestamp;
        Name = itemDataModel.Name;
        UnusualName = itemDataModel.UnusualName;
        FullCode = itemDataModel.FullCode;
        UnusualColor = itemDataModel.UnusualColor;
        TransactionCount = itemDataModel.TransactionCount;
        TransactionAmount = itemDataModel.TransactionAmount;
        OpenVol = itemDataModel.OpenVol;
        Security = itemDataModel.Security;
        DelayedTime = itemDataModel.DelayedTime;
        BrushKey = WatchAssistDataManage.GetInstance().GetBrush(itemDataModel.UnusualName.ToString());
        IsUCFSOption = OptionCommon.IsUCFSOption(Security);

        // A null argument keeps the empty dictionary, which makes UpdateFieldsValue try the cache.
        if (field != null)
        {
            QuoteFieldsDic = field;
        }
        UpdateFieldsValue();
    }

    /// <summary>
    /// Recomputes every option property from QuoteFieldsDic. A missing or unparsable number becomes
    /// NaN instead of keeping an earlier value, so calling it again after data disappears clears
    /// old numbers.
    /// </summary>
    public void UpdateFieldsValue()
    {
        //已经订阅完成， 数据无效
        if (QuoteFieldsDic.Count == 0 || !QuoteFieldsDic.ContainsKey(QuoteFields.latest))
        {
            //如果缓存池中
            if (WatchAssistDataManage.GetInstance().FieldCache.TryGetValue(Security,
                    out Dictionary<Field, object> quoteFieldsDic))
            {
                //quoteFieldsDic数据可用, 则拷贝缓存数据
                if (quoteFieldsDic.Count > 0 && quoteFieldsDic.ContainsKey(QuoteFields.latest))
                {
                    // A cache entry replaces the dictionary only if it has a latest price itself;
                    // otherwise the invalid dictionary stays and the values below fall to their
                    // defaults.
                    QuoteFieldsDic = quoteFieldsDic;
                }
            }
        }

        if (QuoteFieldsDic.TryGetValue(QuoteFields.security_name, out object obj))
        {
            _name = obj.SafeToString();
        }
        else
        {
            _name = "--";
        }
        //期权合约类别 [C,购 P,沽]
        if (QuoteFieldsDic.TryGetValue(QuoteFields.option_callput_flag, out object optionKindType))
        {
            string cp = optionKindType.SafeToString();
            // Only the exact text "C" counts as a call; any other text is a put, while a missing
            // flag defaults to a call below.
            _optionKindType = cp == "C" ? WatchAssistKey.CallOption : WatchAssistKey.PutOption;
        }
        else
        {
            _optionKindType = WatchAssistKey.CallOption;
        }

        //期权持仓量
        if (QuoteFieldsDic.TryGetValue(QuoteFields.position, out object positionObj) && double.TryParse(positionObj.ToString(), out double position))
        {
            _position = position;
        }
        else
        {
            _position = double.NaN;
        }

        //当日成交量
        if (QuoteFieldsDic.TryGetValue(QuoteFields.transaction_volume, out object dayTransactionCountObj) && double.TryParse(dayTransactionCountObj.ToString(), out double dayTransactionCount))
        {
            _dayTransactionCount = dayTransactionCount;
        }
        else
        {
            _dayTransactionCount = double.NaN;
        }

        //当日成交额
        if (QuoteFieldsDic.TryGetValue(QuoteFields.transaction_amount, out object dayTransactionAmountObj) && double.TryParse(dayTransactionAmountObj.ToString(), out double dayTransactionAmount))
        {
            _dayTransactionAmount = dayTransactionAmount;
        }
        else
        {
            _dayTransactionAmount = double.NaN;
        }

        //行权日
        DateTime expireDate = DateTime.MinValue;
        if (QuoteFieldsDic.TryGetValue(QuoteFields.option_exercise_day, out object expireDateObj))
        {
            // Expects eight-digit year-month-day text. On failure TryParseExact leaves
            // DateTime.MinValue, which DaysLeft and GetFieldValue read as no date.
            DateTime.TryParseExact(expireDateObj.ToString(), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out expireDate);
        }
        _optionExpireDate = expireDate;

        //行权价
        if (QuoteFieldsDic.TryGetValue(QuoteFields.option_exercise_price, out object expirePriceObj) && double.TryParse(expirePriceObj.ToString(), out double expirePrice))
        {
            _optionExercisePrice = expirePrice;
        }
        else
        {
            _optionExercisePrice = double.NaN;
        }

        //现价
        if (QuoteFieldsDic.TryGetValue(QuoteFields.latest, out object latestObj) && double.TryParse(latestObj.ToString(), out double latest))
        {
            _latestPrice = latest;
        }
        else
        {
            _latestPrice = double.NaN;
        }

        //合约类型
        if (_optionKindType == WatchAssistKey.CallOption)
        {

            //已执行(普通)  = 行权价小于现价
            if (_optionExercisePrice < _latestPrice)
            {
                // Example: a call with strike 3.5 and latest 3.8 is in the money, while a put at
                // the same prices is out of the money below.
                _optionMoneyType = WatchAssistKey.InTheMoneyOption;
            }
            //未执行		= 行权价大于现价
            else if (_optionExercisePrice > _latestPrice)
            {
                _optionMoneyType = WatchAssistKey.OutOfMoneyOption;
            }
            //相平			= 行权价 = 现价
            else
            {
                // Also reached when either price is NaN, since every comparison with NaN is false.
                _optionMoneyType = WatchAssistKey.FlatValeOption;
            }
        }
        else
        {
            //已执行(普通)  = 行权价大于现价
            if (_optionExercisePrice > _latestPrice)
            {
                _optionMoneyType = WatchAssistKey.InTheMoneyOption;
            }
            //未执行		= 行权价小于现价
            else if (_optionExercisePrice < _latestPrice)
            {
                _optionMoneyType = WatchAssistKey.OutOfMoneyOption;
            }
            //相平			= 行权价 = 现价
            else
            {
                // As for calls, a NaN strike or latest price lands here.
                _optionMoneyType = WatchAssistKey.FlatValeOption;
            }
        }
    }


    /// <summary>
    /// 行情数据
    /// </summary>
    /// <param name="field">字段</param>
    /// <returns></returns>
    public object GetFieldValue(Field field)
    {
        // A field that is not a QuoteField returns null, as does a QuoteField that matches none of
        // the branches.
        if (field is not QuoteField quoteField)
        {
            return null;
        }

        // 名字
        if (quoteField.Equals(QuoteFields.security_name))
        {
            return this.Name;
        }
        // 变动时间
        else if (quoteField.Equals(QuoteFields.time_stamp))
        {
            return this.Time.ToString("yyyy/MM/dd HH:mm:ss");
        }
        // 成交金额
        else if (quoteField.Equals(QuoteFields.transaction_amount))
        {
            return this.TransactionAmount;
        }
        // 成交笔数
        else if (quoteField.Equals(QuoteFields.transaction_count))
        {
            return this.TransactionCount;
        }
        // 成交量
        else if (quoteField.Equals(QuoteFields.open_vol))
        {
            // 区间成交量, 大单买入和大单卖出使用成交额
            if (this.UnusualName == WatchAssistKey.BigBuy
                || this.UnusualName == WatchAssistKey.BigSell)
            {
                // For big-buy and big-sell alerts, this column shows TransactionAmount and the
                // rise column below shows TransactionCount. Other alert types show OpenVol and
                // TransactionAmount.
                return this.TransactionAmount;
            }
            else
            {
                return this.OpenVol;
            }
        }
        // 涨幅: //成交万分比,异动类型 = 大单买入,大单卖出,这里显示的是成交笔数;
        else if (quoteField.Equals(QuoteFields.rise_percentage))
        {
            // 涨幅或异动单位
            if (this.UnusualName == WatchAssistKey.BigBuy
                || this.UnusualName == WatchAssistKey.BigSell)
            {
                return this.TransactionCount;
            }
            else
            {
                return this.TransactionAmount;
            }
        }
        // 异动类型
        else if (quoteField.Equals(QuoteFields.unusual_type))
        {
            return this.UnusualName.GetDescription();
        }
        // 剩余天数，自定义DIFF字段，字段编号固定 900001， 名称为“到期剩余天数”
        else if (quoteField.FieldID == 900001 &&
                 quoteField.DisplayName == "到期剩余天数")
        {
            // With no expiry (DaysLeft -1) this returns the string "0", while a known date returns
            // the int, so the column gets mixed types.
            if (DaysLeft < 0)
            {
                return "0";
            }
            return DaysLeft;
        }

        // 到期日
        else if (quoteField.Equals(QuoteFields.option_expire_day))
        {
            // 没有取到数据时显示"--"
            if (OptionExpireDate == DateTime.MinValue)
            {
                return "--";
            }
            else
            {
                return OptionExpireDate.ToString("yyyy-MM-dd");
            }
        }
        return null;
    }



}
