/*
 * Sets up the Level2 market edit page. It works like the China-market edit page: there is an
 * optional inner-trade icon whose visibility follows the current security. Its toolbar holds only
 * the icon and the toolbox button, with no switch button or mouse handler. It supplies two default
 * tabs whose titles are fixed strings rather than language lookups.
 */
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;
using Weldalio.Core;

namespace Product.B2B
{
    /// <summary>
    /// Level2行情
    /// </summary>

    class Level2ChinaMarketCustomEditPage : Weldalio.NanoApps.LegacyPages.Level2ChinaMarketCustomEditPage
    {
        /// <summary>
        /// Null unless the inner-trade flag was on when the toolbar was built.
        /// </summary>
        protected Weldalio.UI.Controls.WeldalioIcon _innerTradeSwitch;

        #region Properties

        public override Weldalio.Core.Security Security
        {
            get { return base.Security; }
            set
            {
                // Returning early on the same security skips both the base assignment and the
                // visibility refresh.
                if (base.Security == value) return;
                base.Security = value;
                //更新店内交易开关是否可见
                UpdateInnerTradeEntryStatus(value);
            }
        }

        #endregion

        protected override void InitRightSettingContent()
        {
            StackPanel contents = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };

            #region 店内交易入口

            // With the flag off, the toolbox button is the only child.
            if (Helpers.GetSpecialConfig(Functions.InnerTrade, false))
            {
                _innerTradeSwitch = VeldaFenManager.InitInnerTradeEntry();
                contents.Children.Add(_innerTradeSwitch);
            }
            #endregion

            contents.Children.Add(_toolBoxButton);

            _saveableDragTabControl.RightSettingContent = contents;
        }

        /// <summary>
        /// FullName is set directly, so these titles stay in Chinese whatever the current language
        /// is.
        /// </summary>
        protected override IEnumerable<Weldalio.NanoApps.LegacyPages.DragTabItemDataModel> CreateDefaultPage()
        {
            var one = new Weldalio.NanoApps.LegacyPages.DragTabItemDataModel
            {
                Name = "Level2ZongHeKanPan",
                FullName = "综合看盘",
            };
            var two = new Weldalio.NanoApps.LegacyPages.DragTabItemDataModel
            {
                Name = "Level2ReDianDingPan",
                FullName = "热点盯盘",
            };

            return new List<Weldalio.NanoApps.LegacyPages.DragTabItemDataModel> { one, two };
        }

        void UpdateInnerTradeEntryStatus(Weldalio.Core.Security security)
        {
            //店内交易开关
            if (Helpers.GetSpecialConfig(Functions.InnerTrade, false) && _innerTradeSwitch != null)
            {
                if (VeldaFenConfig.IsSecuritySupport(security))
                {
                    _innerTradeSwitch.Visibility = Visibility.Visible;
                }
                else
                {
                    _innerTradeSwitch.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
