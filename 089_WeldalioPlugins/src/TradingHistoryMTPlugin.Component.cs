using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.Widgets;
using Weldalio.Widgets.TradeDetails;
using SuperTransBuilder = Weldalio.Common.SuperTransBuilder;
using TradeHistroyDataItem = Weldalio.Context.Misc.TradeHistroyDataItem;

namespace Weldalio.Plugins;

/// <summary>
/// The parts of the trade-details plug-in that its constructor and its data path call and that no
/// file held: the component set-up (no XAML ships; the view is built in code by
/// CreateDefaultLayout on MTPluginBase's title bar and content), the parked security, the active
/// state and the row store, in the form of 108's TradingHistoryWidget, the widget form of the same board.
/// </summary>
public partial class TradingHistoryMTPlugin
{
    /// <summary>
    /// A security handed in for the panel while it was hidden; applied when it is shown, as TempTime is for the time.
    /// </summary>
    private Security TempSecurity { get; set; }

    /// <summary>
    /// The panel is the one the user works in: it holds the keyboard focus.
    /// </summary>
    private bool isActived => IsKeyboardFocusWithin;

    /// <summary>
    /// Sets the state the view and the requests read before the layout is built.
    /// </summary>
    private void InitializeComponent()
    {
        _security = Security.BadSecurity;
        _price_format = string.Empty;
        row_height = 21.5;
        NullString = "--";
        superTrans = new SuperTransBuilder();
        _fields = new List<QuoteField> { QuoteFields.prev_close };
    }

    /// <summary>
    /// Turns one trade of a reply or push into a row and adds it to AllBigDataList (sorted later by
    /// DoBigListSort). The trade count is the difference of the running totals: PreBidCountUp for
    /// upward loads, PreBidCount for the rest; cancels (volume classes 16, 17, 21) use QZXCCBHL.
    /// </summary>
    public void SaveaDataToDir(TradeHistroyDataItem item, KeyAction action)
    {
        lock (_sync)
        {
            try
            {
                item.values.TryGetValue(QuoteFields.latest, out FieldValue priceValue);
                item.values.TryGetValue(QuoteFields.latest_transaction_volume, out FieldValue volumeValue);
                item.values.TryGetValue(QuoteFields.volclass, out FieldValue volclassValue);
                item.values.TryGetValue(QuoteFields.transaction_count, out FieldValue countValue);
                double price = priceValue.ValueAsDouble();
                double volume = volumeValue.ValueAsDouble();
                int volclass = volclassValue.ValueAsInt32();
                double total = countValue.ValueAsDouble();
                // A volume of double.MinValue marks a record that is not shown.
                if (volume == double.MinValue)
                {
                    return;
                }

                var row = new NewTradeHistoryTransactionList { m_bidscount = string.Empty };
                string priceText = double.IsNaN(price) ? string.Empty : price.ToString();
                if (total.IsPushNoUpdate())
                {
                    total = PreBidCount;
                }

                if (!double.IsNaN(total))
                {
                    int running = Convert.ToInt32(total);
                    bool upward = action == KeyAction.PageUp || action == KeyAction.Up;
                    int count = running - (upward ? PreBidCountUp : PreBidCount);
                    if (volclass == 16 || volclass == 17 || volclass == 21)
                    {
                        item.values.TryGetValue(QuoteFields.QZXCCBHL, out FieldValue cancelValue);
                        int cancels = cancelValue.ValueAsInt32();
                        count = cancels - (upward ? first_xsd : last_xsd);
                        if (upward)
                        {
                            first_xsd = cancels;
                        }
                        else
                        {
                            last_xsd = cancels;
                        }
                    }

                    if (upward)
                    {
                        PreBidCountUp = running;
                    }
                    else
                    {
                        PreBidCount = running;
                    }

                    row.m_bidscount = Math.Abs(count).ToString();
                    row.BidCount = running;
                }

                // Shown in the display time zone: the hours between the source zone and the
                // display zone, daylight saving counted as one hour on each side.
                ConvertTimeArg timeArg = Helpers.GetTimeConvertArg(Security, _showExchangeTime, _security);
                int hours = -timeArg.TimeZoneConvert / 3600 + (timeArg.IsDayLightConvert ? 1 : 0) -
                            (-timeArg.TimeZone / 3600 + (timeArg.IsDayLight ? 1 : 0));
                row.m_time = item.date_time.Year == 1970 ? string.Empty : item.date_time.AddHours(hours).ToString("HH:mm");
                row.bids = volclass.ToString();
                int shares = double.IsNaN(volume) ? 0 : (int)volume;
                if (shares <= 0 && this.IsShiledFunction(ShieldFunctionType.TRADE_COUNT))
                {
                    return;
                }

                row.Count = shares;
                // Hong Kong and US markets show shares, in thousands from 10,000 up; futures and
                // spot the raw number; the rest in lots.
                bool inShares = _security.Market == Markets.HongkongStock || _security.Market == Markets.UsaNyse ||
                                _security.Market == Markets.UsaAmes || _security.Market == Markets.UsaNasdaqQ ||
                                _security.Market == Markets.UsaNasdaqS || _security.Market == Markets.HongkongStockG ||
                                _security.Market == Markets.USKM || _security.Market == Markets.USKG ||
                                _security.Market == Markets.UZKM || _security.Market == Markets.USKT ||
                                _security.Market == Markets.UZKT;
                row.m_count = inShares ? (shares < 10000 ? shares.ToString() : shares / 1000 + "K")
                    : Security.Market.IsFutureOrSpot() ? shares.ToString()
                    : FieldTextConverter.get_volume(shares, Security.Market.Info.ShareCountPerUnit);
                row.Volume = shares / (int)Security.Market.Info.ShareCountPerUnit;
                row.m_price = priceText;
                double amount = shares * FieldValueExtension.ValueAsDouble(priceText);
                row.m_count2 = amount >= 10000.0
                    ? FieldTextConverter.Convert(FieldDataType.Decimal, amount, null)
                    : Theme.Languages.GetCurrentLanguageText("<1万", false);
                if (priceText.Length == 0)
                {
                    row.m_count = string.Empty;
                }

                AllBigDataList.Add(new KeyValuePair<DateTime, NewTradeHistoryTransactionList>(item.date_time, row));
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(TradingHistoryMTPlugin), Business = nameof(SaveaDataToDir)
                }, ex);
            }
        }
    }
}
