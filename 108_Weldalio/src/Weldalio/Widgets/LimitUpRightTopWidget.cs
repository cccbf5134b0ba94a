/*
 * Container widget that stacks child widgets in one grid cell and shows one at a time by key.
 * AddWidgets stores each child under its key and adds it to the grid. SetShowWidget makes the
 * matching child visible and collapses the rest.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class LimitUpRightTopWidget : Widget
    {
        private Grid _gridMain = new Grid();
        private Dictionary<string, Widget> _widgets = new Dictionary<string, Widget>();
        public LimitUpRightTopWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = _gridMain;
        }

        public Widget AddWidgets(string addWidgetKey, Widget widget)
        {
            // A repeated key replaces the map entry, while the earlier widget stays a grid child.
            _widgets[addWidgetKey] = widget;
            _gridMain.Children.Add(widget);
            return _widgets[addWidgetKey];
        }

        public void SetShowWidget(string widgetKey)
        {
            foreach (var _widget in _widgets)
            {
                // An unknown key collapses every child.
                _widget.Value.Visibility = _widget.Key == widgetKey ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public override bool isLogicSealMember { get; set; }

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
