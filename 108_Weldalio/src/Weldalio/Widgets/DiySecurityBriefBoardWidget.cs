/*
 * Hosts one of two inner widgets in a grid and switches between them by the market of the assigned
 * security. Futures, spot, option and arbitrage-market securities go to a future-position widget
 * with its header hidden; all other securities go to a security brief board widget. Both are
 * created lazily through ModuleHost, added to the grid once and toggled by visibility, so the
 * hidden one stays alive while the other is shown. Menu items are forwarded from the
 * future-position widget while it is visible.
 */
using static Weldalio.DataModel.Business.MarketTypeExtension;
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Interface;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using System.Linq;
namespace Weldalio.Widgets
{
    /// <summary>
    /// Module registration that creates the widget below under the DiySecurityBriefBoard key.
    /// </summary>
    public class DiySecurityBriefBoardModule : Weldalio.Sdk.ModuleModel.ViewableModule
    {
        public override string WidgetKey => WidgetKeys.DiySecurityBriefBoard;
        public override Widget CreateWidget()
        {
            return new DiySecurityBriefBoardWidget();
        }
    }
    public class DiySecurityBriefBoardWidget : Widget, ISecuritySettable, IDiyMenuItemSettable, IDiyWidget
    {
        private Security _security;
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get => _security;
            set
            {
                // Assigning the same security again returns early, so the inner widgets are not
                // reset.
                if (_security == value) return;
                _security = value;
                if (_security.Market.IsFutureOrSpot() || _security.Market.IsOption() || _security.Market.IsDiyArbitrageMarket())
                {
                    // Created on first use and reused afterwards, then given the security, marked
                    // as a DIY widget and shown without its own header.
                    widgetFuturePosition ??= ModuleHost.CreateWidget(WidgetKeys.FuturePosition);
                    (widgetFuturePosition as ISecuritySettable).Security = value;
                    (widgetFuturePosition as IDiyWidget).IsDiyWidget = true;
                    (widgetFuturePosition as IHeaderSettable).HeaderVisiable = false;
                    SetTheWidgetVisibility(widgetFuturePosition);
                }
                else
                {
                    widgetSecurityBriefBoard ??= ModuleHost.CreateWidget(WidgetKeys.SecurityBriefBoard);
                    (widgetSecurityBriefBoard as ISecuritySettable).Security = value;
                    SetTheWidgetVisibility(widgetSecurityBriefBoard);
                }
            }
        }
        public List<DiyMenuItem> MenuItems
        {
            get
            {
                // Returns a fresh empty list when the brief board is showing or no futures-type
                // security has been assigned yet.
                if (widgetFuturePosition != null && widgetFuturePosition.IsVisible)
                {
                    return (widgetFuturePosition as IDiyMenuItemSettable).MenuItems;
                }
                return new List<DiyMenuItem>();
            }
            // Menu items are read-only here, and assigning them throws.
            set => throw new NotImplementedException("不允许set MenuItems");
        }
        private bool _isDiyWidget = false;
        public bool IsDiyWidget
        {
            get => _isDiyWidget;
            set
            {
                _isDiyWidget = value;
                // Forwards the flag even before any security is set, creating the future-position
                // widget if needed; that widget is not added to the grid until a matching security
                // arrives.
                widgetFuturePosition ??= ModuleHost.CreateWidget(WidgetKeys.FuturePosition);
                (widgetFuturePosition as IDiyWidget).IsDiyWidget = _isDiyWidget;
            }
        }
        public DiySecurityBriefBoardWidget()
        {
            Child = CreateDefaultLayout();
        }
        private System.Windows.UIElement CreateDefaultLayout()
        {
            gridMain = new Grid();
            return gridMain;
        }
        private void SetTheWidgetVisibility(Widget showWidget)
        {
            // Shows the chosen widget, adds it to the grid only the first time, and collapses the
            // other widget if it exists, so only the chosen one is visible.
            showWidget.Visibility = System.Windows.Visibility.Visible;
            if (!gridMain.Children.Contains(showWidget))
            {
                gridMain.Children.Add(showWidget);
            }
            if (widgetFuturePosition != null && widgetFuturePosition != showWidget)
            {
                widgetFuturePosition.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (widgetSecurityBriefBoard != null && widgetSecurityBriefBoard != showWidget)
            {
                widgetSecurityBriefBoard.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Created in the constructor; SetTheWidgetVisibility relies on it being non-null.
        /// </summary>
        private Grid gridMain;
        private Widget widgetFuturePosition;
        private Widget widgetSecurityBriefBoard;


        public override bool isLogicSealMember { get; set; }
        public override void MarketChanged(string market) { }
        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        /// <summary>
        /// Disposes both inner widgets, whichever of them were created.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (widgetFuturePosition is IDisposable disposable)
            {
                disposable.Dispose();
            }
            if (widgetSecurityBriefBoard is IDisposable briefDisposable)
            {
                briefDisposable.Dispose();
            }
        }
    }
}
