/*
 * Places an add icon just below the last data row of a paint grid and opens an add dialog when it
 * is clicked. On each LoadDataCompleted notification, LocateIcon creates the icon once in the
 * container's parent grid and hides it. It shows the icon again only when the panel is visible,
 * rows exist, a row height of space is left at the bottom of the drawing area and the
 * QuoteFields.zero header has a draw area. A click opens either the arbitrage editor or the
 * block-stock add window, depending on the grid's business config.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Weldalio.Interface;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using System.Windows.Input;
using Weldalio.UI;
using System.Windows.Media;
using Weldalio.BusinessModule;
using Weldalio.Bratenor;
using Weldalio.Sdk;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using PageNames = Weldalio.Context.Misc.PageNames;
using BratenorKeyInput = Weldalio.Bratenor.BratenorKeyInput;
using BratenorMouseInput = Weldalio.Bratenor.BratenorMouseInput;

namespace Weldalio.DataVisualization.Component
{
    class IconAddFunction : IPaintGridFunction
    {
        private WeldalioIconConst _iconAdd;
        public PaintGridComponentType ComponentType
        {
            get
            {
                return PaintGridComponentType.IconAdd;
            }
        }
        public IPaintGridOuterDataProvider DataProvider { get; set; }

        public IPaintGridContainer Containers { get; set; }

        public List<PaintGridEventType> NeededEvents { get; set; }

        public ISecurityGrid SecurityGrid { get; set; }

        public bool IsNeedReverseNotify { get; set; }

        public event GridNotifyHostEventHandler NotifyHostEvent;

        public IconAddFunction()
        {
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.LoadDataCompleted);
        }

        #region IPaintGridFunction Members

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            if (type == PaintGridEventType.LoadDataCompleted)
            {
                LocateIcon();
            }
        }
        void LocateIcon()
        {
            // A hidden panel returns before the icon is created or hidden, so an existing icon
            // keeps the visibility it already had.
            if (!Containers.GetPaintPanel().IsVisible)
            {
                return;
            }
            if (_iconAdd == null)
            {
                _iconAdd = new WeldalioIconConst("DrawingGroup.SelfAdd")
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    SizePattern = IconSizePattern.Secondary
                };
                _iconAdd.MouseLeftButtonUp += _iconAdd_MouseLeftButtonUp;

                this.Containers.GetParentGrid().Children.Add(_iconAdd);
            }
            // Hidden first, so every early return below leaves it collapsed.
            _iconAdd.Visibility = Visibility.Collapsed;
            if (DataProvider.DisplayedDataOrder.Count == 0)
            {
                return;
            }
            double canvasWidth = 16;
            double iconWidth = 16;
            // Example: with RowHeight 24, 10 rows and HeaderHeight 30, the value is 24*10 + 30 +
            // (24-16)/2 = 274. That puts the icon, centred vertically, in the row slot just after
            // the data.
            double iconY = DataProvider.RowHeight * DataProvider.DisplayedDataOrder.Count +
                DataProvider.HeaderHeight + (DataProvider.RowHeight - iconWidth) / 2; // 16是图标的尺寸
            // If that Y is greater than the drawing area height minus one row height, the icon
            // stays hidden.
            if (iconY > Containers.DrawingArea.Height - DataProvider.RowHeight)
            {
                return;
            }
            Rect headerArea;
            if (DataProvider.HeadersDrawArea.TryGetValue(QuoteFields.zero, out headerArea))
            {
                double leftOffset = 5;
                // Right-aligns the 16-wide icon 5 units inside the zero-field header. Math.Max
                // keeps it at the header's X when the header is narrower than 21.
                double iconFirstX = headerArea.X + Math.Max(0, headerArea.Width - canvasWidth - leftOffset);
                _iconAdd.Margin = new Thickness(iconFirstX, iconY, 0, 0);
                _iconAdd.Visibility = Visibility.Visible;
            }
        }

        private void _iconAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var gridBusinessConfig = SecurityGrid as IPaintGridBusinessConfig;
            // Without a business config, or when its current config is null, the click does
            // nothing.
            if (gridBusinessConfig != null && gridBusinessConfig.CurrentSecurityGridConfig != null)
            {
                // 新增期现套利看板
                if (gridBusinessConfig.CurrentSecurityGridConfig.IsSupportAddArbitrageMenuItem)
                {
                    DiyArbitrageEditControl.ShowDiyArbitrageEditWindow(Window.GetWindow(SecurityGrid as DependencyObject), DiyArbitrageOperation.Add, null);
                    return;
                }
                else
                {
                    var blockStockChangeSetable = Containers.GetPaintPanel().GetNearestParentWithType<IBlockStockChangeSetable>();
                    Helpers.ShowBlockStockAddSecuritesWindow("Common.AddStock", WeldalioWindow.GetParentWindow(Containers.GetPaintPanel()), blockStockChangeSetable, SecurityGrid.GridBlock);
                    // After the add-stock window is opened, an action with fixed arguments is
                    // reported through BratenorControl.
                    BratenorControl.SendActionAnywhere(24894, PageNames.FavouritesPage, BratenorKeyInput.NoneKey, BratenorMouseInput.LeftButtonDown, 0, null, "添加股票", "齿轮设置");
                }
            }

        }
        #endregion

        #region IPaintGridFunction Members

        public void RemoveComponent()
        {
        }

        #endregion
    }
}
