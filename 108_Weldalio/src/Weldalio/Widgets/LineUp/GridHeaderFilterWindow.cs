/*
 * Shows a borderless drop-down popup under a grid header that hosts the range filter panel, and
 * turns the panel's OK, Reset and Cancel buttons into calls on the shared filter manager. The
 * panel's data context is the manager's filter collection, and OK reads the filter data back from
 * the manager when it applies the result. The header element the popup opens under must carry its
 * Field in Tag, because OK and Reset read the field from PlacementTarget.Tag before calling the
 * manager. Every button closes the popup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets.LineUp
{
    internal class GridHeaderFilterWindow : WeldalioPopUp
    {
        private IGridHeaderFilterManager _gridHeaderFilterManager;
        private GridHeaderFilterView _gridFilterView;
        public GridHeaderFilterWindow(IGridHeaderFilterManager manager)
        {
            this.AllowsTransparency = true;
            // With StaysOpen false, a click outside the popup closes it, the same as Cancel.
            this.StaysOpen = false;
            this.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.Name = "GridHeaderFilter";
            this.Height = 117;
            this.Width = 250;
            _gridHeaderFilterManager = manager;
            // The view is 2 pixels smaller each way than the popup (248x115 against 250x117),
            // which leaves room for the 1-pixel border drawn around it.
            this._gridFilterView = new GridHeaderFilterView()
            {
                Width = 248,
                Height = 115,
                DataContext = manager.GetFilterWndData().FilterCollection
            };
            var border = new Border();
            border.SetBackgroundKey(BrushKeys.Blue4);
            border.BorderThickness = new Thickness(1);
            border.SetBorderBrushKey(BrushKeys.Blue4);
            border.Child = this._gridFilterView;
            this.Child = border;

            this._gridFilterView.OK.Click += FilterOK_Click;
            this._gridFilterView.Reset.Click += FilterReset_Click;
            this._gridFilterView.Cancel.Click += FilterCancel_Click;
        }

        private void FilterCancel_Click(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
        }

        private void FilterOK_Click(object sender, RoutedEventArgs e)
        {
            var element = this.PlacementTarget as FrameworkElement;
            Field field = element.Tag as Field;
            MutilConditionFilter oldFilter = _gridHeaderFilterManager.GetFilterWndData();
            // An empty collection has nothing to apply, so the popup just closes.
            if (oldFilter.FilterCollection.Count <= 0)
            {
                this.IsOpen = false;
                return;
            }
            // Only the first range is checked. If either end has moved off its bound (say 0..100
            // narrowed to 10..100), that range becomes the field's condition. A range left at its
            // full bounds removes the field's condition instead.
            if (oldFilter.FilterCollection[0].MinValue != oldFilter.FilterCollection[0].StartValue ||
                oldFilter.FilterCollection[0].MaxValue != oldFilter.FilterCollection[0].EndValue)
                _gridHeaderFilterManager.AddFilterCondition(field, oldFilter.FilterCollection[0]);
            else
                _gridHeaderFilterManager.RemoveFilterCondition(field);
            this.IsOpen = false;
        }

        private void FilterReset_Click(object sender, RoutedEventArgs e)
        {
            // Reset clears the panel's state first, then drops the field's condition whatever the
            // panel held.
            _gridHeaderFilterManager.ResetFilterWnd();
            var element = this.PlacementTarget as FrameworkElement;
            Field field = element.Tag as Field;
            _gridHeaderFilterManager.RemoveFilterCondition(field);
            this.IsOpen = false;
        }
    }
}
