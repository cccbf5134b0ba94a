using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.UI.StandardWindows;
using Weldalio.Util;
using Jalsavan.Sdk;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The editor's members that its other pieces and IndicatorWindowManager call.
    /// </summary>
    public partial class MyLanguageEditor
    {
        /// <summary>
        /// Takes the window's start: the security, page, period and chart indicators it is opened
        /// for, the saved window config (tab and group order, sizes), then rebuilds the trees and
        /// opens the requested indicator (else the last selected one).
        /// </summary>
        public async Task SetStartedOpenTabItemAsync(Security security, IndicatorWindowConfig config, string pageName, Period period,
            string indicatorId, List<string> candleIndicatorList, IndicatorManagerFromType fromType, WeldalioWindow parentWindow,
            string sourceCode, string paramJson)
        {
            _localSecurity = security;
            _pageName = pageName;
            _currentPeriod = period;
            _addedIndicatorList = candleIndicatorList ?? new List<string>();
            _indicatorManagerFromType = fromType;
            _parentWindow = parentWindow;
            _dragTabCollectionsCache = config?.DragIndicatorList;
            _customGroupOrderListCache = config?.CustomIndicatorGroupList?.Where(n => n != null).ToList();
            if (_candleChartGroup == null)
                CreateChartWidget(security);
            string openingId = !string.IsNullOrEmpty(indicatorId) ? indicatorId : config?.LastSelectIndicatorId ?? string.Empty;
            await LoadAllIndicatorAsync(openingId, true);
            // A third-party script arrives as source code: it opens as a new indicator with that code.
            if (!string.IsNullOrEmpty(sourceCode) && _leftBottomRootVM.ChildItems.Count > 0 && _leftBottomRootVM.ChildItems[0].ChildItems.Count > 0
                && await TryCreateNewIndicatorAsync(_leftBottomRootVM.ChildItems[0].ChildItems[0].NodeName, GetNextNewIndicatorName())
                && TryGetCurrentViewModel(out var vm))
            {
                vm.SourceCode = sourceCode;
                _currentFormulaEditor.Text = sourceCode;
            }
        }

        /// <summary>
        /// Asks for each open tab with unsaved changes; false when a save fails, so the window stays open.
        /// </summary>
        public async Task<bool> CheckAllDragIndicatorSavedAsync()
        {
            foreach (var vm in DragTabItemViewModels.ToList())
            {
                if (!await CheckHasSavedAsync(vm))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// An indicator edited since its last save is offered for saving; true when nothing is left
        /// unsaved by the user's choice.
        /// </summary>
        private async Task<bool> CheckHasSavedAsync(LeftTreeViewItemViewModel viewModel)
        {
            if (viewModel == null || string.IsNullOrEmpty(viewModel.IndicatorId))
                return true;
            if (!viewModel.SourceCodeHasChanged && !_tempCache.Contains(viewModel.IndicatorId))
                return true;
            if (DialogWindowShow.Show(string.Concat("指标“", viewModel.NodeName, "”已修改，是否保存？"), "保存指标", "保存", "不保存", _parentWindow, null) != StandardDialogResult.OK)
            {
                _tempCache.Remove(viewModel.IndicatorId);
                return true;
            }
            return await SaveCurrentIndicatorAsync(viewModel);
        }

        /// <summary>
        /// The top tree's main-chart and deputy-chart nodes: their children are the indicators the
        /// page shows after the window closes.
        /// </summary>
        public List<LeftTreeViewItemViewModel> GetModifiedIndicators()
        {
            return _leftTopRootVM.ChildItems.ToList();
        }

        /// <summary>
        /// Keeps the custom groups' order (the bottom tree's first root) for the window config.
        /// </summary>
        public void TrySaveCustomIndicatorOrder()
        {
            if (_leftBottomRootVM.ChildItems.Count == 0)
                return;
            _customGroupOrderListCache = _leftBottomRootVM.ChildItems[0].ChildItems.Select(g => g.NodeName).ToList();
        }

        /// <summary>
        /// Writes the window's state (the config IndicatorWindowManager reads at the next open).
        /// </summary>
        public void TrySaveIndicatorWindowConfig()
        {
            try
            {
                var config = new IndicatorWindowConfig
                {
                    IsMaximum = _parentWindow?.WindowState == WindowState.Maximized,
                    DragIndicatorList = DragTabItemViewModels.Select(v => v.IndicatorId).ToList(),
                    LastSelectIndicatorId = _lastClickVM?.IndicatorId,
                    LastSelectIndicatorName = _lastClickVM?.NodeName,
                    LeftTopTreeViewHeight = LeftTopTreeView.ActualHeight,
                    LeftBottomTreeViewHeight = LeftBottomTreeView.ActualHeight,
                    LeftContainerWidth = LeftTreeViewContainer.ActualWidth,
                    RightContainerWidth = IndicatorEditorRightContainer.ActualWidth,
                    CustomIndicatorGroupList = _customGroupOrderListCache?.Cast<string?>().ToList()
                };
                AppService.ConfigAccessor.Set(config);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "MyLanguageEditor.TrySaveIndicatorWindowConfig");
            }
        }

        /// <summary>
        /// Opens the indicator as a click on its tree item does: its tab, made current.
        /// </summary>
        private async Task OpenIndicatorByClickTreeViewItem(LeftTreeViewItemViewModel viewModel)
        {
            if (viewModel == null)
                return;
            await OpenNewDragTabItemAsync(viewModel);
        }

        /// <summary>
        /// Puts an indicator on the chart: under the top tree's main-chart (0) or deputy-chart (1)
        /// node, once (RemoveFromTopCollection undoes it).
        /// </summary>
        private void AddToFavouriteList(LeftTreeViewItemViewModel viewModel)
        {
            if (viewModel == null || _leftTopRootVM.ChildItems.Count < 2)
                return;
            var node = _leftTopRootVM.ChildItems[viewModel.IsMainIndicator ? 0 : 1];
            viewModel.IsAddedToChart = true;
            if (node.ChildItems.All(item => item.IndicatorId != viewModel.IndicatorId))
                node.ChildItems.Add(viewModel);
        }

        /// <summary>
        /// A square indicator whose subscription was removed: off the chart, its tab and the square group.
        /// </summary>
        private async Task UninstallSquareIndicatorAsync(string indicatorId)
        {
            RemoveFromTopCollection(indicatorId, true);
            RemoveFromTopCollection(indicatorId, false);
            foreach (var tab in DragTabItemViewModels.Where(v => v.IndicatorId == indicatorId).ToList())
                DragTabItemViewModels.Remove(tab);
            if (_leftBottomRootVM.ChildItems.Count > 2)
            {
                foreach (var category in _leftBottomRootVM.ChildItems[2].ChildItems)
                {
                    var item = category.ChildItems.FirstOrDefault(v => v.IndicatorId == indicatorId);
                    if (item != null)
                    {
                        category.ChildItems.Remove(item);
                        break;
                    }
                }
            }
            // It leaves the cache under its name too (IndicatorConfig's removal), not by id alone.
            if (IndicatorConfig.Instance.UserMyLanguagePackIdToIndicatorModelDic.TryGetValue(indicatorId, out var model))
                IndicatorConfig.RemoveCacheIndicatorModel(model);
            if (_lastClickVM?.IndicatorId == indicatorId)
                await OpenNewDragTabItemAsync(DragTabItemViewModels.LastOrDefault());
        }

        /// <summary>
        /// The chart's answer to a test: success goes on by the button that started it; a failure
        /// is shown in the result area.
        /// </summary>
        public void HandlePlotResult(bool isSuccess, string errMessage, int errorLineNumber = 0)
        {
            Dispatcher.InvokeAsync(async () =>
            {
                IsBtnClick = false;
                if (isSuccess)
                {
                    if (TryGetCurrentViewModel(out var vm))
                        await HandlePlotSuccessAsync(vm, _lastClickFrom);
                    return;
                }
                RemoveIndicatorResultContainer();
                TestResultContainer.Children.Add(new TextBlock { Text = errMessage, TextWrapping = TextWrapping.Wrap });
                TestResultContainer.Visibility = Visibility.Visible;
                _lastClickFrom = EditorClickFrom.FromOthers;
            });
        }

        /// <summary>
        /// The test's values as a table in the result area.
        /// </summary>
        public void UpdateTestState(DataTable data_table)
        {
            Dispatcher.InvokeAsync(() =>
            {
                RemoveIndicatorResultContainer();
                TestResultContainer.Children.Add(new DataGrid { ItemsSource = data_table.DefaultView, IsReadOnly = true, AutoGenerateColumns = true });
            });
        }

        private void RemoveIndicatorResultContainer()
        {
            TestResultContainer.Children.Clear();
        }

        private void ClearPreviousTestResult()
        {
            RemoveIndicatorResultContainer();
            TestResultContainer.Visibility = Visibility.Collapsed;
        }
        #region handlers the pieces attach

        /// <summary>A click elsewhere in the editor closes the function preview.</summary>
        private void MyLanguageEditor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _previewPopup.IsOpen = false;
        }

        private void currentFormulaEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            _previewPopup.IsOpen = false;
        }

        private void currentFormulaEditor_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _previewPopup.IsOpen = false;
        }

        private void currentFormulaEditor_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            _previewPopup.IsOpen = false;
        }

        /// <summary>Typing into a read-only indicator is refused with HaveAccess's tip.</summary>
        private void currentFormulaEditor_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!HaveAccess())
                e.Handled = true;
        }

        /// <summary>The editing keys, as typed text, are refused on a read-only indicator.</summary>
        private void currentFormulaEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Enter || e.Key == Key.Tab) && !HaveAccess())
                e.Handled = true;
        }

        /// <summary>The colour library's choice is inserted on confirm only when it changed.</summary>
        private void _colorPalette_BrushKeyChangedEvent(string brushKey)
        {
            _brushKeyOrOpacityChanged = true;
        }

        private void _colorPalette_OpacityChangedEvent(ColorPaletteControl sender, double opacity)
        {
            _brushKeyOrOpacityChanged = true;
        }

        /// <summary>Closing the colour window without confirming drops the choice; each opening makes a new window.</summary>
        private void _colorPopup_Closed(object sender, CancelEventArgs e)
        {
            _brushKeyOrOpacityChanged = false;
            if (sender is Window window)
            {
                window.Closing -= _colorPopup_Closed;
                // The palette panel is the next window's content: a panel still held here could not be set there.
                window.Content = null;
            }
        }

        /// <summary>Closes the test chart panel and its result.</summary>
        private void formulaChartGroupCloseIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chartGroupContainerGrid.Visibility = Visibility.Collapsed;
            formulaChartGroupCloseIcon.Visibility = Visibility.Collapsed;
            ClearPreviousTestResult();
        }

        /// <summary>
        /// A tree item's right click opens the group menu or the indicator menu on that item (the
        /// item is the clicked element's: the top tree takes it for all its items, the bottom
        /// tree's item panels through IStyleConnector.Connect's connection 21).
        /// </summary>
        private void TreeViewItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is not FrameworkElement element || element.DataContext is not LeftTreeViewItemViewModel viewModel || viewModel.IsRootGroup)
                return;
            var menu = viewModel.IsGroup ? _groupMenu : _indicatorMenu;
            menu.DataContext = viewModel;
            foreach (var item in menu.Items.OfType<MenuItem>())
                item.DataContext = viewModel;
            menu.PlacementTarget = element;
            menu.IsOpen = true;
            e.Handled = true;
        }

        private static LeftTreeViewItemViewModel ViewModelOf(object sender)
        {
            return (sender as FrameworkElement)?.DataContext as LeftTreeViewItemViewModel;
        }

        /// <summary>A tree item's plus icon puts the indicator on the chart.</summary>
        private void indicatorAddIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AddToFavouriteList(ViewModelOf(sender));
            e.Handled = true;
        }

        /// <summary>A charted item's minus icon takes it off the chart.</summary>
        private void indicatorMinusIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = ViewModelOf(sender);
            if (viewModel == null)
                return;
            RemoveFromTopCollection(viewModel.IndicatorId, viewModel.IsMainIndicator);
            viewModel.IsAddedToChart = false;
            e.Handled = true;
        }

        private async void indicatorDeleteIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            await DeleteIndicatorTreeView(ViewModelOf(sender));
        }

        private async void indicatorSquareUninstallBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = ViewModelOf(sender);
            if (viewModel == null)
                return;
            e.Handled = true;
            await UninstallSquareIndicatorAsync(viewModel.IndicatorId);
        }

        /// <summary>An item's description icon opens the indicator's detail page.</summary>
        private void indicatorDescription_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = ViewModelOf(sender);
            if (viewModel == null)
                return;
            e.Handled = true;
            if (_indicatorDetailWindow == null)
            {
                _indicatorDetailWindow = new IndicatorDetailWindow { Owner = _parentWindow };
                _indicatorDetailWindow.Closed += (_, _) => _indicatorDetailWindow = null;
            }
            _indicatorDetailWindow.OpenDetailPage(viewModel.IndicatorId, viewModel.IndicatorTypeVM);
            _indicatorDetailWindow.Show();
        }

        #endregion

        #region template elements' connection ids

        /// <summary>
        /// The id of the IStyleConnector.Connect case that attaches a template element's handlers,
        /// set on the element in MyLanguageEditor.xaml (the markup compiler only connects the
        /// view's own elements).
        /// </summary>
        public static readonly DependencyProperty ConnectionIdProperty = DependencyProperty.RegisterAttached(
            "ConnectionId", typeof(int), typeof(MyLanguageEditor), new PropertyMetadata(0, OnConnectionIdChanged));

        public static int GetConnectionId(DependencyObject element)
        {
            return (int)element.GetValue(ConnectionIdProperty);
        }

        public static void SetConnectionId(DependencyObject element, int value)
        {
            element.SetValue(ConnectionIdProperty, value);
        }

        private static void OnConnectionIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement element)
                return;
            element.Loaded -= ConnectTemplateElement;
            element.Loaded += ConnectTemplateElement;
        }

        /// <summary>
        /// Hands a template element, once, to the editor it is loaded under, as the original view's
        /// loader did for each template element carrying an event.
        /// </summary>
        private static void ConnectTemplateElement(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            DependencyObject parent = element;
            while (parent != null && parent is not MyLanguageEditor)
                parent = VisualTreeHelper.GetParent(parent);
            if (parent is not IStyleConnector editor)
                return;
            element.Loaded -= ConnectTemplateElement;
            editor.Connect(GetConnectionId(element), element);
        }

        #endregion
    }
}
