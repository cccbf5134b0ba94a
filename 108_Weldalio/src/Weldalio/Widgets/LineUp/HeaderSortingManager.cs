/*
 * Turns a click on a header's sort toggle into a sort order for the grid and keeps the sort icons
 * in step. It remembers the one button and header currently sorting. Each click flips or resets
 * the order, sets the icon geometry by resource name, unchecks the previously active button and
 * forwards the header and order to the grid. SetSortStatus applies a sort chosen elsewhere to the
 * same state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk.LineUp;
using Weldalio.UI;
using Weldalio.UI.Attach;

namespace Weldalio.Widgets.LineUp
{
    internal class HeaderSortingManager : IGridHeaderSortManager
    {
        public CustomGridHeader SortColumnHeader { get; set; }
        public ToggleButton GridSortingBtn { get; set; }
        public  ISecuritiesGridToHeader SecuritiesGridSort;
        
        /// <summary>
        /// Order of the active sort, shared across all columns; it starts as descending.
        /// </summary>
        private SortOrder _sortOrderType = SortOrder.Desc;

        public HeaderSortingManager(ISecuritiesGridToHeader securitiesGridSort)
        {
            SecuritiesGridSort = securitiesGridSort;
        }

        /// <summary>
        /// An unchecked button, or a checked one while the order is ascending, gives descending; a
        /// checked button while the order is descending gives ascending. Example: clicking the
        /// checked button of a column sorted descending switches it to ascending with the ascending
        /// icon.
        /// </summary>
        public void SecurityGridSorting(ToggleButton toggleButton)
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(toggleButton);
            
            // Walks up the visual tree from the button to the header it sits in.
            while (!(parentObject is CustomGridHeader)
                && parentObject != null)
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
            }
            // When no header is found this is null, and the alphabetical icon names are used.
            CustomGridHeader customGridHeader = parentObject as CustomGridHeader;

            // Icon based on the previously sorted header; the branches below replace it with one
            // for the clicked header.
            string strGuometry = SortColumnHeader?.GridHeaderSortType == SortType.AscendAndDescend ? CustomGridHeader.DescendResName : CustomGridHeader.AlphabeticalDescendResName;

            if (!toggleButton.IsChecked.Value 
                || (toggleButton.IsChecked.Value && _sortOrderType == SortOrder.Asc))
            {
                _sortOrderType = SortOrder.Desc;
                strGuometry = customGridHeader != null && customGridHeader.GridHeaderSortType == SortType.AscendAndDescend
                    ? CustomGridHeader.DescendResName 
                    : CustomGridHeader.AlphabeticalDescendResName;

            }
            else if (toggleButton.IsChecked.Value && _sortOrderType == SortOrder.Desc)
            {
                _sortOrderType = SortOrder.Asc;
                strGuometry = customGridHeader != null && customGridHeader.GridHeaderSortType == SortType.AscendAndDescend
                    ? CustomGridHeader.AscendResName
                    : CustomGridHeader.AlphabeticalAscendResName;

                toggleButton.SetResourceReference(WeldalioIconElement.GeometryProperty, strGuometry);
            }
            // The clicked button always ends up checked, whichever order was picked.
            toggleButton.IsChecked = true;
            toggleButton.SetResourceReference(WeldalioIconElement.GeometryProperty, strGuometry);

            // A different button that sorted before is reset to its descending icon and unchecked,
            // so only one header shows as sorted.
            if (GridSortingBtn != toggleButton
                && GridSortingBtn != null
                && SortColumnHeader != null)
            {
                string resourceName = SortColumnHeader.GridHeaderSortType == SortType.AscendAndDescend ? CustomGridHeader.DescendResName : CustomGridHeader.AlphabeticalDescendResName;
                GridSortingBtn.SetResourceReference(WeldalioIconElement.GeometryProperty, resourceName);
                GridSortingBtn.IsChecked = false;
            }
            GridSortingBtn = toggleButton;
            SortColumnHeader = customGridHeader;
            SecuritiesGridSort.SecurityGridSorting(customGridHeader, _sortOrderType);
        }

        /// <summary>
        /// If the header's sort button does not exist yet, only its SortBtnChecked flag is set and
        /// the tracked button and header stay unchanged. Otherwise the old button is unchecked, and
        /// this header's button takes over with the icon for sortType.
        /// </summary>
        public void SetSortStatus(CustomGridHeader customGridHeader, SortOrder sortType)
        {
            if (customGridHeader.SortSvgButton == null)
            {
                customGridHeader.SortBtnChecked = true;
                return;
            }

            if (GridSortingBtn != null)
            {
                GridSortingBtn.IsChecked = false;
            }
            SortColumnHeader = customGridHeader;
            GridSortingBtn = customGridHeader.SortSvgButton;

            _sortOrderType = sortType;

            string strGuometry = SortColumnHeader.GridHeaderSortType == SortType.AscendAndDescend ? CustomGridHeader.DescendResName : CustomGridHeader.AlphabeticalDescendResName;
            if (sortType == SortOrder.Asc)
            {
                strGuometry = SortColumnHeader.GridHeaderSortType == SortType.AscendAndDescend ? CustomGridHeader.AscendResName : CustomGridHeader.AlphabeticalAscendResName;
            }
            GridSortingBtn.SetResourceReference(WeldalioIconElement.GeometryProperty, strGuometry);
            GridSortingBtn.IsChecked = true;
        }
    }
}
