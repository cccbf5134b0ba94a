/*
 * Configures the China-market edit page by building the right-hand toolbar of its drag-tab control
 * and supplying three default tabs. When the inner-trade config flag is on at build time, an entry
 * icon is created and put first in the toolbar, ahead of the switch and toolbox buttons. After
 * that, each change of Security shows or collapses the icon depending on whether the new security
 * is supported.
 */
using Weldalio.Sdk;
using static Weldalio.UI.Theme;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Product.B2B
{
    class ChinaMarketCustomEditPage : Weldalio.NanoApps.LegacyPages.ChinaMarketCustomEditPage
    {
        /// <summary>
        /// Stays null when the inner-trade flag was off while the toolbar was built, so later code
        /// checks for null before using it.
        /// </summary>
        protected Weldalio.UI.Controls.WeldalioIcon _innerTradeSwitch;

        #region Properties

        public override Weldalio.Core.Security Security
        {
            get { return base.Security; }
            set
            {
                // An unchanged security returns early, so the base setter and the visibility
                // update run only on a real change.
                if (base.Security == value) return;
                base.Security = value;
                //更新店内交易开关显示状态
                UpdateInnerTradeEntryStatus(value);
            }
        }

        #endregion

        protected override void InitRightSettingContent()
        {
            StackPanel contents = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };

            #region 店内交易入口

            // The icon is added only under the flag, so with the flag off the toolbar holds just
            // the switch and toolbox buttons, in that order.
            if (Helpers.GetSpecialConfig(Functions.InnerTrade, false))
            {
                _innerTradeSwitch = VeldaFenManager.InitInnerTradeEntry();
                contents.Children.Add(_innerTradeSwitch);
            }
            #endregion

            contents.Children.Add(switchButton);

            contents.Children.Add(_toolBoxButton);

            _saveableDragTabControl.RightSettingContent = contents;

            // The handler is attached after the button is placed, and once per call of this
            // method.
            switchButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(SwitchButton_PreviewMouseLeftButtonDown);
        }
        
        /// <summary>
        /// Name is a fixed key while FullName goes through the language lookup, giving tabs in this
        /// order: 综合看盘, 资金分析, 财务股性.
        /// </summary>
        protected override IEnumerable<Weldalio.NanoApps.LegacyPages.DragTabItemDataModel> CreateDefaultPage()
        {
            var one = new Weldalio.NanoApps.LegacyPages.DragTabItemDataModel
            {
                Name = "ZongHeKanPan",
                FullName = Languages.GetCurrentLanguageText("综合看盘", true),
            };
            var two = new Weldalio.NanoApps.LegacyPages.DragTabItemDataModel
            {
                Name = "ZiJinFenXi",
                FullName = Languages.GetCurrentLanguageText("资金分析", true),
            };
            var three = new Weldalio.NanoApps.LegacyPages.DragTabItemDataModel
            {
                Name = "CaiWuGuXing",
                FullName = Languages.GetCurrentLanguageText("财务股性", true)
            };

            return new List<Weldalio.NanoApps.LegacyPages.DragTabItemDataModel> { one, two, three };
        }

        void UpdateInnerTradeEntryStatus(Weldalio.Core.Security security)
        {
            // Both checks are needed: if the flag turns on after the toolbar was built, the field
            // is still null and nothing changes.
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
