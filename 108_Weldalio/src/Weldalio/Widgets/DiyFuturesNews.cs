/*
 * Shows news for a security by hosting one of two child widgets in a single Grid, chosen by the
 * quotation layout key that the security's market maps to. GoldSpot and IndexFuture get a
 * FuturesNews widget, and any other key gets a NewsBox widget. Each child is created through
 * ModuleHost the first time it is needed and then reused, so both can sit in the grid at once
 * while only the current one is visible. A config string is held locally until the FuturesNews
 * child exists and is handed to it when that child is created.
 */
using Weldalio.Core;
using Weldalio.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Registered under the DiyFuturesNews key, it builds a new widget on each CreateWidget call.
    /// </summary>
    public class DiyFuturesNewsModule : ViewableModule
    {
        public DiyFuturesNewsModule() { }

        public override string WidgetKey => WidgetKeys.DiyFuturesNews;

        public override Widget CreateWidget() => new DiyFuturesNewsWidget();
    }

    public class DiyFuturesNewsWidget : Widget, ISecuritySettable, IDiyConfig
    {
        Security _security;
        Widget widgetFuturesNews;
        Widget widgetNewsBox;
        Grid gridMain;
        /// <summary>
        /// Status string held until the FuturesNews child is created; it starts as "1" and is
        /// replaced only by non-empty SetConfig input.
        /// </summary>
        private string _aiEventStatus = "1";
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        public Security security
        {
            get => _security;
            set
            {
                // Setting the same reference again returns early, so the children are not
                // re-assigned or re-shown.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                // A market absent from the map leaves key at its default value, which is then
                // compared like any other key.
                Sdk.FuturePro.FuturesDataHelper.MarketToQuotationLayoutKey.TryGetValue(value.Market, out var key);
                if (key == QuotationLayoutKeys.GoldSpot ||
                    key == QuotationLayoutKeys.IndexFuture)
                {

                    if (widgetFuturesNews == null)
                    {
                        // The stored status is passed to the child only here, at creation; later
                        // SetConfig calls on this widget change the local field alone.
                        widgetFuturesNews = ModuleHost.CreateWidget(WidgetKeys.FuturesNews);
                        (widgetFuturesNews as IDiyConfig).SetConfig(_aiEventStatus);

                    }
                    (widgetFuturesNews as ISecuritySettable).Security = value;
                    // The Contains check keeps a reused child from being added to the grid twice
                    // when the market switches back and forth.
                    if (!gridMain.Children.Contains(widgetFuturesNews))
                    {
                        gridMain.Children.Add(widgetFuturesNews);
                    }
                    SetTheWidgetVisibility(widgetFuturesNews);
                    return;
                }
                else
                {
                    if (widgetNewsBox == null)
                    {
                        widgetNewsBox = ModuleHost.CreateWidget(WidgetKeys.NewsBox);
                    }
                    (widgetNewsBox as ISecuritySettable).Security = value;
                    if (!gridMain.Children.Contains(widgetNewsBox))
                    {
                        gridMain.Children.Add(widgetNewsBox);
                    }
                    SetTheWidgetVisibility(widgetNewsBox);
                }

            }
        }

        public DiyFuturesNewsWidget()
        {
            // The grid built here must exist before the security setter runs, because both of its
            // branches add children to it.
            Child = CreateDefaultLayout();
        }

        UIElement CreateDefaultLayout()
        {
            gridMain = new Grid();
            return gridMain;
        }

        /// <summary>
        /// Makes the given child visible and collapses the other one if it has been created; the
        /// collapsed child stays in the grid and keeps its last security.
        /// </summary>
        void SetTheWidgetVisibility(Widget showWidget)
        {
            showWidget.Visibility = Visibility.Visible;
            if (widgetFuturesNews != null && widgetFuturesNews != showWidget)
            {
                widgetFuturesNews.Visibility = Visibility.Collapsed;
            }
            if (widgetNewsBox != null && widgetNewsBox != showWidget)
            {
                widgetNewsBox.Visibility = Visibility.Collapsed;
            }
        }
        public override bool isLogicSealMember { get ; set; }

        /// <summary>
        /// These overrides do nothing, so this widget passes nothing on to its children from them.
        /// </summary>
        public override void MarketChanged(string market)
        { }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        /// <summary>
        /// Config comes from the FuturesNews widget; the stored status when it has not been created
        /// yet.
        /// </summary>
        public string GetConfig()
        {
            if (widgetFuturesNews != null)
            {
                return (widgetFuturesNews as IDiyConfig).GetConfig();
            }
            return _aiEventStatus;
        }

        /// <summary>
        /// Null or empty input is ignored, so the previous status (initially "1") stays.
        /// </summary>
        public void SetConfig(string config)
        {
            if (!string.IsNullOrEmpty(config))
            {
                _aiEventStatus = config;
            }
        }
    }
}
