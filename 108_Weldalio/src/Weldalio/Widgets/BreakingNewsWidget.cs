/*
 * Hosts the realtime analysis popup content: the constructor wraps a decrypt_market control in a
 * UserControl and makes it the widget's Child. The title, text_info and url properties are what
 * that control reads back through IJiepanConfigurable when it becomes visible or is clicked.
 * StartDataFeed, StopDataFeed and MarketChanged do nothing here, so the widget receives no pushed
 * data of its own.
 */
using Weldalio.Sdk.ModuleModel;

using System.Windows.Controls;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Realtime analysis widget
    /// </summary>
    public class BreakingNewsWidget : Widget, IJiepanConfigurable
    {
        #region Properties
        public string title { get; set; } = string.Empty;

        public string text_info { get; set; } = string.Empty;

        /// <summary>
        /// Url for web pages
        /// </summary>
        public string url { get; set; } = string.Empty;
        #endregion


        /// <summary>
        /// The layout is built before WidgetKey is assigned, so the decrypt_market control already
        /// holds this widget as its parent and can read its properties later.
        /// </summary>
        public BreakingNewsWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = this.CreateDefaultLayout();
            WidgetKey = WidgetKeys.RealtimeAnalysis;
        }

        /// <summary>
        /// Always reports false, and assignments are discarded by the empty setter.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Initialize default layout
        /// </summary>
        /// <returns>default layout</returns>
        public UserControl CreateDefaultLayout()
        {
            var layout = new UserControl();
            layout.SetDefaultFontConfig();

            var style = new decrypt_market(this);
            layout.Content = style;
            return layout;
        }

        #region Widget Members
        public override void StartDataFeed()
        {

        }

        public override void StopDataFeed()
        {

        }

        #endregion Widget Members

        public override void MarketChanged(string market)
        {

        }
    }
}
