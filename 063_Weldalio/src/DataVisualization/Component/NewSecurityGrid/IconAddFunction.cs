/*
 * Adds a clickable add icon to a security grid that opens the custom arbitrage editing window. On
 * each model change while the paint panel is visible, the icon is created once if needed, hidden,
 * and then shown again only if there are rows, room below them and a header area for the zero
 * field. The icon sits just below the last displayed row, right-aligned within that header cell's
 * horizontal span.
 */
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Weldalio.BusinessModule;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Component.NewSecurityGrid
{
    class IconAddFunction : IPaintGridFunction, IPaintGridDataProvider, IPaintGridContainerProvider, IPaintGridFunctionEventRegister
    {
        /// <summary>
        /// Created on first use and added to the parent grid once, then reused and moved on every
        /// later update.
        /// </summary>
        private WeldalioIcon _iconAdd;

        #region IPaintGridProcesser成员
        public PaintGridComponentType ComponentType
        {
            get { return PaintGridComponentType.IconAdd; }
        }
        #endregion

        #region IPaintGridDataProvider成员

        public IPaintGridOuterDataProvider DataProvider
        {
            get;
            set;
        }

        #endregion

        #region IPaintGridContainerProvider成员

        public IPaintGridContainer Containers
        {
            get;
            set;
        }
        #endregion
        #region IPaintGridFunctionEventRegister

        public List<PaintGridEventType> NeededEvents { get; set; }
        public ISecurityGrid SecurityGrid { get; set; }
        public IconAddFunction()
        {
            NeededEvents = new List<PaintGridEventType>();
            NeededEvents.Add(PaintGridEventType.ModelChanged);
        }

        public void OnNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            switch (type)
            {
                case PaintGridEventType.ModelChanged:
                    {
                        // Updates are skipped while the paint panel is hidden, so the icon keeps
                        // its last position and visibility until a change arrives while it is
                        // visible.
                        if (!Containers.GetPaintPanel().IsVisible)
                        {
                            return;
                        }
                        LocateIcon();
                    }
                    break;
            }
        }

        private void LocateIcon()
        {
            if (_iconAdd == null)
            {
                _iconAdd = new WeldalioIcon("GeometryGroup.Add") { HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment=System.Windows.VerticalAlignment.Top, SizePattern = IconSizePattern.Middle};
                _iconAdd.MouseLeftButtonUp += new MouseButtonEventHandler(_iconAdd_MouseLeftButtonUp);
                Containers.GetParentGrid().Children.Add(_iconAdd);
            }
            // The icon is hidden first, so each early return below leaves it hidden: no rows, no
            // room below them, or no header area.
            _iconAdd.Visibility = System.Windows.Visibility.Collapsed;
            if (DataProvider.DisplayedDataOrder.Count == 0)
            {
                return;
            }
            double iconWidth = 16;
            double iconHeight = 16;
            // Example: row height 20, 5 rows, header 24 gives 100 + 24 + (20 - 16) / 2 = 126,
            // which centres the 16-pixel icon in the row slot just after the last row.
            double iconMarginTop = DataProvider.RowHeight * DataProvider.DisplayedDataOrder.Count
                + DataProvider.HeaderHeight + (DataProvider.RowHeight - iconHeight) / 2;
            // The icon is shown only if a full row of height still fits between its top and the
            // bottom of the drawing area.
            if (iconMarginTop > Containers.DrawingArea.Height - DataProvider.RowHeight)
            {
                return;
            }
            Rect closeButtonDrawArea;
            if (DataProvider.HeadersDrawArea.TryGetValue(QuoteFields.zero, out closeButtonDrawArea))
            {
                double rightPading = 5;
                // Right-aligns the icon in the cell with 5 pixels of padding; Math.Max pins it to
                // the cell's left edge when the cell is narrower than 21. Example: X 0, width 60
                // gives 0 + (60 - 16 - 5) = 39.
                double iconMarginLeft = closeButtonDrawArea.X
                    + Math.Max(0, closeButtonDrawArea.Width - iconWidth - rightPading);
                _iconAdd.Margin = new Thickness(iconMarginLeft, iconMarginTop, 0, 0);
                _iconAdd.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Opens the editor with the window that hosts the grid as its owner.
        /// </summary>
        void _iconAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //创建套利组合
            DiyArbitrageEditControl.ShowDiyArbitrageEditWindow(Window.GetWindow(SecurityGrid as DependencyObject));

        }
        #endregion
        #region IPaintGridComponent成员
        public void RegistComponent()
        {
        }
        public void RemoveComponent()
        {
        }

        public event GridNotifyHostEventHandler NotifyHostEvent;
        #endregion
    }
}
