/*
 * One row of the watch list showing the time, stock name, move type and move data of a single
 * alert. SetData fills the row from WatchAssistItemData and colours it with a brush key chosen
 * from the move type's resource key. The name is shown directly when known, otherwise it is bound
 * to the data item. SetFocus and UnFocus switch the row background, and ClearAll blanks the text
 * so the row can be reused.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Core.Protocols;

namespace Weldalio.Plugins
{
    public class WatchPanel : UserControl
    {
        readonly DockPanel MainPanel;
        readonly TextLabel TimeLab;
        public readonly TextLabel NameLab;
        readonly TextLabel UnusualNameLab,VolumeLab;
        public string FullCode
        {
            set;
            get;
        }

        public bool IsFocus
        {
            get;
            set;
        }

        public int Index
        {
            set;
            get;
        }

        public void SetNewNameBinding(object source)
        {
            // One-way, asynchronous and showing "--" for null, so a later change to the source's
            // Name can update the row without blocking the UI thread.
            var b = new Binding(nameof(WatchAssistItemData.Name)) { Mode = System.Windows.Data.BindingMode.OneWay, IsAsync = true, Source = source, TargetNullValue = "--" };
            NameLab.text.SetBinding(TextBlock.TextProperty, b);
        }


        public void SetData(WatchAssistItemData data, double fontSize,string volumeVol)
        {
            var color = GetBrush(data.UnusualName);
            // A per-security colour key for the name, compared further down with the default name
            // brush.
            var axColor = Helpers.GetSelfStockBrushColorKey(Security.FromString(data.FullCode));
            // TimeStamp is in microseconds. Only hours, minutes and seconds are shown.
            var time = WeldalioHelper.ConvertMicroSecondsStampToDateTime(data.TimeStamp);
            TimeLab.Text = time.ToString("HH:mm:ss");
            TimeLab.FontSize = fontSize;
            // Clears any binding left from an earlier SetData so the reused row does not keep
            // following the previous item's name.
            BindingOperations.ClearBinding(NameLab.text, TextBlock.TextProperty);
            var name = data.Name;
            // Empty or "--" means the name is not known yet, so the row binds to the data and
            // waits for it.
            if (string.IsNullOrEmpty(name) || name == "--")
            {
                SetNewNameBinding(data);
            }
            else
            {
                NameLab.Text = name;
            }
            NameLab.FontSize = fontSize;
            // UnusualName is a resource key, not display text, so the label shows the localized
            // text found under that key, e.g. "WatchAssist.BigBuy".
            UnusualNameLab.text.SetResourceReference(TextBlock.TextProperty, data.UnusualName);
            UnusualNameLab.FontSize = fontSize;
            FullCode = data.FullCode;
            VolumeLab.FontSize = fontSize;
            VolumeLab.Text = volumeVol;
            TimeLab.SetForegroundKey(color);
            // When the security has only the default name brush, the name takes the move colour
            // instead, so the row is coloured consistently.
            if (axColor == "Brush.SecurityName")
            {
                NameLab.SetForegroundKey(color);
            }
            else
            {
                NameLab.SetForegroundKey(axColor);
            }

            UnusualNameLab.SetForegroundKey(color);
            VolumeLab.SetForegroundKey(color);
        }

        /// <summary>
        /// Maps move-type resource keys to brush keys. Rising moves map to DataRise, falling moves
        /// to DataFall, and interval volume expansion to Orange9.
        /// </summary>
        private static readonly Dictionary<string, string> _brushKeyCache = new Dictionary<string, string>
        {
            //红盘异动
            { "WatchAssist.IntervarAmountFlat", BrushKeys.Orange9 },//区间成交放量

            { "WatchAssist.LockTopRise", BrushKeys.DataRise },//封涨停板
            { "WatchAssist.UnlockTopFall", BrushKeys.DataRise },//打开涨停板
            { "WatchAssist.RiseQuickly", BrushKeys.DataRise },//快速大量拉升

            { "WatchAssist.BigBuy", BrushKeys.DataRise },//大买盘
            { "WatchAssist.SuperBigBuyInitiative", BrushKeys.DataRise },//超大主动买
            { "WatchAssist.SuperBigBuyPassive", BrushKeys.DataRise },//超大被动买
            { "WatchAssist.SuperBigBidPassive", BrushKeys.DataRise },//超大被动托
            { "WatchAssist.TractorBid", BrushKeys.DataRise },//较大超大被动托
            { "WatchAssist.VeryLowBid", BrushKeys.DataRise },//供不应求

            { "WatchAssist.SingleRushUp", BrushKeys.DataRise },//单笔急速上冲
            { "WatchAssist.IntervarAmountUp", BrushKeys.DataRise },//区间量价齐升

            { "WatchAssist.DownMinus", BrushKeys.DataRise },//止跌反弹
            { "WatchAssist.CloseUp", BrushKeys.DataRise },//接好直线上拉
            { "WatchAssist.UpPriceBuy", BrushKeys.DataRise },//买入价大幅攀升
            { "WatchAssist.StrengthLockUp", BrushKeys.DataRise },//以绝对优势价在买盘中迅速封住

            { "WatchAssist.WithdrawSuperBigSell", BrushKeys.DataRise },//撤销大笔卖单
            { "WatchAssist.WithdrawDownSell", BrushKeys.DataRise },//大卖盘撤单

            { "WatchAssist.StocksUp", BrushKeys.DataRise },//快速上涨
            { "WatchAssist.RapidUp", BrushKeys.DataRise },//加速上涨

            { "WatchAssist.MainIn", BrushKeys.DataRise },//主力流入

            { "WatchAssist.CageUpLimit", BrushKeys.DataRise },//笼中笼冲板
            { "WatchAssist.CageTopBuy", BrushKeys.DataRise },//笼中笼上沿扫货
            { "WatchAssist.CageBottomBuy", BrushKeys.DataRise },//笼中笼下沿扫货

            { "WatchAssist.RiseBreak", BrushKeys.DataRise },//上涨二浪

            //黑盘异动
            { "WatchAssist.LockTopFall", BrushKeys.DataFall },//封跌停板
            { "WatchAssist.UnlockTopRise", BrushKeys.DataFall },//打开跌停板
            { "WatchAssist.FallQuickly", BrushKeys.DataFall },//快速大幅下跌

            { "WatchAssist.BigSell", BrushKeys.DataFall },//大卖盘
            { "WatchAssist.SuperBigSellInitiative", BrushKeys.DataFall },//超大主动卖
            { "WatchAssist.SuperBigSellPassive", BrushKeys.DataFall },//超大被动卖
            { "WatchAssist.SuperBigAskInitiative", BrushKeys.DataFall },//超大主动压
            { "WatchAssist.TractorAsk", BrushKeys.DataFall },//较大超大被动压
            { "WatchAssist.VeryHighAsk", BrushKeys.DataFall },//供大于求

            { "WatchAssist.SingleRushDown", BrushKeys.DataFall },//单笔急速下冲
            { "WatchAssist.IntervarAmountDown", BrushKeys.DataFall },//区间量价齐跌

            { "WatchAssist.UpMinus", BrushKeys.DataFall },//冲高回落
            { "WatchAssist.CloseDown", BrushKeys.DataFall },//接约瑟猛砸
            { "WatchAssist.UpPriceSell", BrushKeys.DataFall },//卖出价大幅攀升
            { "WatchAssist.StrengthLockDown", BrushKeys.DataFall },//以绝对优势价在卖盘中迅速封住

            { "WatchAssist.WithdrawSuperBigBuy", BrushKeys.DataFall },//撤销大笔买单
            { "WatchAssist.WithdrawUpBuy", BrushKeys.DataFall },//大买盘撤单

            { "WatchAssist.StocksDown", BrushKeys.DataFall },//快速下跌
            { "WatchAssist.RapidDown", BrushKeys.DataFall },//加速下跌

            { "WatchAssist.MainOut", BrushKeys.DataFall },//主力流出
            { "WatchAssist.CageDownLimit", BrushKeys.DataFall },//笼中笼砸板
            { "WatchAssist.CageTopSell", BrushKeys.DataFall },//笼中笼上沿砸盘
            { "WatchAssist.CageBottomSell", BrushKeys.DataFall },//笼中笼下沿砸盘

            { "WatchAssist.FallBreak", BrushKeys.DataFall },//下跌二浪
        };

        /// <summary>
        /// Unknown move types fall back to the SecurityName brush.
        /// </summary>
        public static string GetBrush(string unusualName)
        {
            if(!_brushKeyCache.TryGetValue(unusualName,out var bsk))
            {
                return BrushKeys.SecurityName;
            }
            return bsk;
        }
        public void SetFocus()
        {
            // Focus is shown only by the panel background, and IsFocus mirrors it for callers.
            MainPanel.SetBackgroundKey(BrushKeys.T2);
            IsFocus = true;
        }
        public void UnFocus()
        {
            MainPanel.SetBackgroundKey(BrushKeys.Transparent);
            IsFocus = false;
        }
        public void ClearAll()
        {
            FullCode = "";
            TimeLab.Text = "";
            NameLab.Text = "";
            // The move-type label holds a resource reference rather than plain text, so it is
            // cleared by pointing it at an empty-text resource.
            UnusualNameLab.text.SetResourceReference(TextBlock.TextProperty, "Common.Empty");
            VolumeLab.Text = "";
        }
        /// <summary>
        /// Quarter split from ActualWidth. For 400 this gives 100, 100 and 95, and UnusualNameLab
        /// gets the remaining 105.
        /// </summary>
        private void HandleSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            var width = ActualWidth / 4;
            TimeLab.Width = width;
            NameLab.Width = width;
            VolumeLab.Width = width < 10 ? width : (width - 5);
            UnusualNameLab.Width = ActualWidth - (TimeLab.Width + NameLab.Width + VolumeLab.Width);
        }
    }
}
