using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using NotifyType = Weldalio.Sdk.NotifyType;

namespace Weldalio.DataVisualization.Component
{
    public static class CommonPackName
    {
        public static WeldalioWindow MakeNotifyBox(string showText, string left, string right)
        {
            var notifyBox = new NotifyBox();
            notifyBox.Mode = NotifyType.Error;
            notifyBox.MessageContent.Text = showText;
            notifyBox.MessageContent.TextWrapping = TextWrapping.Wrap;
            notifyBox.MessageTitle.Visibility = Visibility.Collapsed;
            // An empty or null label hides that button. The content key is still set below.
            if (string.IsNullOrEmpty(left))
                notifyBox.LeftButton.Visibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(right))
                notifyBox.RightButton.Visibility = Visibility.Collapsed;

            notifyBox.LeftButton.SetContentKey(left);
            notifyBox.RightButton.SetContentKey(right);
            var icon_infomation = new WeldalioIcon("DrawingGroup.About");
            icon_infomation.SizePattern = IconSizePattern.Fixed48;
            notifyBox.ImageLabel.Content = icon_infomation;
            notifyBox.ImageLabel.Visibility = Visibility.Visible;
            notifyBox.ImageLabel.VerticalContentAlignment = VerticalAlignment.Center;
            notifyBox.ImageLabel.HorizontalContentAlignment = HorizontalAlignment.Left;

            // A 310 by 140 box centred on the application's main window.
            var notify_window = notifyBox.MakeNotifyWindow(notifyBox, 310, 140, WindowStartupLocation.CenterOwner, Application.Current.MainWindow, "提示");
            notify_window.ShowInTaskbar = false;
            // The caption bar's logo is hidden only once the window has loaded.
            notify_window.Loaded += ((sender3, e3) =>
            {
                notify_window.CaptionBar.logo_image_box.Visibility = Visibility.Collapsed;
            });

            return notify_window;
        }
        /// <summary>
        /// Checks the object itself first, then walks up the visual tree. Returns null if nothing
        /// of type T is found.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            while (obj != null)
            {
                if (obj is T)
                {
                    return obj as T;
                }
                obj = System.Windows.Media.VisualTreeHelper.GetParent(obj);
            }
            return null;
        }

        /// <summary>
        /// 主图指标的
        /// </summary>
        public static readonly System.Collections.Immutable.ImmutableList<string> listZhutuPackname = System.Collections.Immutable.ImmutableList.Create(
            new string[]{
                IndicatorKeys.CandleMaPack,
                IndicatorKeys.CandleBollPack,
                IndicatorKeys.Candle9ZhuanPack,
                IndicatorKeys.CandleWuXianPu,
                IndicatorKeys.CandleBbiPack,
                IndicatorKeys.CandleDkxPack,
                IndicatorKeys.CandleExpmaPack,
                IndicatorKeys.CandleEnePack,
            });

        /// <summary>
        /// level2的显示指标
        /// </summary>
        public static readonly System.Collections.Immutable.ImmutableList<string> Level2ListMelvinexPackname = System.Collections.Immutable.ImmutableList.Create(
           new string[] { IndicatorKeys.candle_volume_pack,
                IndicatorKeys.candle_amount_pack,
                IndicatorKeys.CandleMacdPack,
                IndicatorKeys.CandleKdjPack,
                IndicatorKeys.CandleMagicWavePack,
                IndicatorKeys.CandleMainCapitalPack,
                IndicatorKeys.CandleFundBarginHuntingPack,
                IndicatorKeys.CandleCapitalWarehousePack,
                IndicatorKeys.CandleAuctionDealPack,
                IndicatorKeys.CandleAuctionYdRatioPack,
                IndicatorKeys.CandleMainPack,
                IndicatorKeys.CandleLgtMoneyPack,
                IndicatorKeys.CandleLgtPositionPack,
                IndicatorKeys.CandleRsiPack,
                IndicatorKeys.CandleBollMelviNexPack,
                IndicatorKeys.CandleBiasPack,
                IndicatorKeys.CandleWrPack,
                IndicatorKeys.CandleAsiPack,
                IndicatorKeys.CandleVrPack,
                IndicatorKeys.CandleCciPack,
                IndicatorKeys.CandleDmiPack,
                IndicatorKeys.CandleOBV_Pack
                    });

        /// <summary>
        /// level1的显示指标
        /// </summary>
        public static readonly System.Collections.Immutable.ImmutableList<string> Level1ListMelvinexPackname = System.Collections.Immutable.ImmutableList.Create(
           new string[] { IndicatorKeys.candle_volume_pack,
                IndicatorKeys.candle_amount_pack,
                IndicatorKeys.CandleMacdPack,
                IndicatorKeys.CandleKdjPack,
                IndicatorKeys.CandleAuctionDealPack,
                IndicatorKeys.CandleAuctionYdRatioPack,
                IndicatorKeys.CandleMainPack,
                IndicatorKeys.CandleLgtMoneyPack,
                IndicatorKeys.CandleLgtPositionPack,
                IndicatorKeys.CandleMagicWavePack,
                IndicatorKeys.CandleMainCapitalPack,
                IndicatorKeys.CandleOBV_Pack,
                IndicatorKeys.CandleRsiPack,
                IndicatorKeys.CandleBollMelviNexPack,
                IndicatorKeys.CandleBiasPack,
                IndicatorKeys.CandleWrPack,
                IndicatorKeys.CandleAsiPack,
                IndicatorKeys.CandleVrPack,
                IndicatorKeys.CandleCciPack,
                IndicatorKeys.CandleDmiPack});
    }
}
