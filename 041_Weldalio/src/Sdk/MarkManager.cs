/*
 * Lists every security that has a number mark, a color mark or a sticky note, one row per
 * security, in a sorted data grid with a custom scroll bar, and lets the user edit marks, note
 * titles and a batch selection. On load, ResetMark merges the three kinds of data from the mark
 * and sticky-note services into row models keyed by security and fills the observable collection
 * behind the grid's view. The services' change events then add any missing rows and refresh mark
 * or note fields on existing ones; whenever rows are added, security names are requested
 * asynchronously. The scroll bar is bound to a scroll_bar_manager whose values count rows, and
 * wheel, key and bar input are clamped and forwarded to the grid's own scroll viewer. Per-row
 * popups change the color or number mark of the clicked security, checkboxes build the selection
 * the batch popup acts on, and Dispose detaches the service handlers attached in the constructor.
 */
using Weldalio.Api.Web;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extensions;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Security;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Sdk
{
    /// <summary>
    /// MarkManager.xaml 的交互逻辑
    /// </summary>
    public partial class MarkManager : UserControl, IDisposable
    {
        /// <summary>
        /// Default view over _items with the comparer as CustomSort; handlers call Refresh after
        /// changing marks so rows are sorted again.
        /// </summary>
        private readonly System.Windows.Data.ListCollectionView _view;
        /// <summary>
        /// One row model per security; the same instances sit in _items, so updating a model here
        /// updates the grid row. ResetMark replaces the whole dictionary.
        /// </summary>
        private Dictionary<Weldalio.Core.Security, SecurityItemModel> _securityItems = new Dictionary<Weldalio.Core.Security, SecurityItemModel>();
        /// <summary>
        /// Service handlers and the sort are set up before the grid gets its ItemsSource; scroll
        /// bar setup waits for Loaded because it needs the grid's measured height.
        /// </summary>
        public MarkManager()
        {
            Context<SecurityMarkService>.Current.MarkChanged += Current_MarkChanged;
            Context<SecurityMarkService>.Current.AllMarkChanged += Current_AllMarkChanged;
            Context<StickyNoteService>.Current.StickyNoteChanged += Current_StickyNoteChanged;
            var view = CollectionViewSource.GetDefaultView(_items) as System.Windows.Data.ListCollectionView;
            view.CustomSort = _comparer;
            _view = view;
            InitializeComponent();
            dataGrid.RowHeight = _controlGridRowHeight;
            dataGrid.ItemsSource = view;
            this.Loaded += MarkManager_Loaded;
            InitPopup();
            InitBatchPopup();
        }
        /// <summary>
        /// Enables or disables the header select-all model if the resource exists; ResetMark passes
        /// false when there are no rows.
        /// </summary>
        private void ResetGlobalCheck(bool any)
        {
            if (Resources.Contains("CheckGlobalModel"))
            {
                if (Resources["CheckGlobalModel"] is CheckGlobalModel header)
                {
                    header.Enabled = any;
                }
            }
        }

        /// <summary>
        /// Adds a row for any security not yet listed, then copies its current sticky note from the
        /// service into the row.
        /// </summary>
        private void Current_StickyNoteChanged(IReadOnlyList<Weldalio.Core.Security> obj)
        {
            var added = false;
            foreach (var security in obj)
            {
                if (!_securityItems.TryGetValue(security, out var item))
                {
                    item = new SecurityItemModel() { Security = security };
                    _securityItems[security] = item;
                    _items.Add(item);
                    ResetGlobalCheck(true);
                    added = true;
                }
                item.Note = Context<StickyNoteService>.Current.GetStickyNote(security);
            }
            if (added)
            {
                // Scroll maximum in rows is the row count minus visible rows, e.g. 20 rows with 12
                // visible gives 8, so the last scroll position shows the last 12 rows.
                manager.max_value = _items.Count - _maxRowCount;
                // Not awaited; names fill in later and the view is refreshed when they arrive.
                _ = InitSecurityName();
            }
        }

        /// <summary>
        /// Same add-if-missing pattern as the sticky-note handler, but copies both the number and
        /// color mark from the service.
        /// </summary>
        private void Current_MarkChanged(IReadOnlyList<Weldalio.Core.Security> obj)
        {
            var added = false;
            foreach (var security in obj)
            {
                if (!_securityItems.TryGetValue(security, out var item))
                {
                    item = new SecurityItemModel() { Security = security };
                    _securityItems[security] = item;
                    _items.Add(item);
                    ResetGlobalCheck(true);
                    added = true;
                }
                item.NumberMark = Context<SecurityMarkService>.Current.GetNumberMarkInfo(security);
                item.ColorMark = Context<SecurityMarkService>.Current.GetColorMarkInfo(security);
            }
            if (added)
            {
                manager.max_value = _items.Count - _maxRowCount;
                _ = InitSecurityName();
            }
            // Re-applies CustomSort, since changed marks can change a row's position.
            _view?.Refresh();
        }

        /// <summary>
        /// Re-reads the marks of every listed security; rows are never removed here, even if their
        /// marks are gone.
        /// </summary>
        private void Current_AllMarkChanged()
        {
            Current_MarkChanged(_securityItems.Keys.ToList());
        }

        #region  datagrid滚动条

        /// <summary>
        /// Rows displayed by the grid through _view.
        /// </summary>
        private readonly ObservableCollection<SecurityItemModel> _items = new ObservableCollection<SecurityItemModel>();

        /// <summary>
        /// Holds the scroll bar's visibility, value, viewport and maximum, all counted in rows;
        /// InitBar makes it the scroll bar's DataContext.
        /// </summary>
        private readonly Misc.scroll_bar_manager manager = new Misc.scroll_bar_manager();
        private StackPanel _layoutPanel = new StackPanel() { Orientation = Orientation.Vertical };
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Found on first access and then cached; stays null while the grid has no ScrollViewer in
        /// its visual tree.
        /// </summary>
        private ScrollViewer _dataGridScrollViewer
        {
            get
            {
                if (_scrollViewer == null)
                {
                    _scrollViewer = GetDataGridScrollViewer();
                }

                return _scrollViewer;
            }
            set { _scrollViewer = value; }
        }

        /// <summary>
        /// Visible row count; InitBar recomputes it from the grid's height, 12 is only the value
        /// before loading.
        /// </summary>
        private int _maxRowCount = 12;
        /// <summary>
        /// Fixed row height in pixels, used both for the grid's RowHeight and to derive
        /// _maxRowCount.
        /// </summary>
        private readonly double _controlGridRowHeight = 30; //80 * 0.375
        /// <summary>
        /// Rows moved per mouse wheel notch.
        /// </summary>
        private readonly int _wheelScrollRowCount = 3;

        /// <summary>
        /// Follows the first-child chain of the grid's visual tree and returns the first
        /// ScrollViewer found, or null if the chain ends first.
        /// </summary>
        private ScrollViewer GetDataGridScrollViewer()
        {
            DependencyObject dep = VisualTreeHelper.GetChild(dataGrid, 0);
            do
            {
                if ((dep = VisualTreeHelper.GetChild(dep, 0)) is ScrollViewer viewer)
                {
                    return viewer;
                }
            } while (VisualTreeHelper.GetChild(dep, 0) != null);

            return null;
        }

        /// <summary>
        /// Positive Delta scrolls up, e.g. first row 10 moves to 7 and negative Delta moves it to
        /// 13; the clamped value goes to manager, whose two-way binding moves the bar, and the
        /// bar's ValueChanged scrolls the grid.
        /// </summary>
        private void GridScrollViewerOnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            int firstRowIndex = GetFirstVisibleRowIndex();
            if (firstRowIndex == int.MinValue)
            {
                return;
            }

            double newScrollValue = e.Delta > 0 ? firstRowIndex - _wheelScrollRowCount : firstRowIndex + _wheelScrollRowCount;
            manager.scroll_value = GetScrollValueLegalValue(newScrollValue);
        }

        /// <summary>
        /// Returns int.MinValue as a sentinel when no scroll viewer exists, which makes callers
        /// ignore the input.
        /// </summary>
        private int GetFirstVisibleRowIndex()
        {
            if (_dataGridScrollViewer != null)
            {
                //这里取打平滚动前第一行(最上面那一行)行号
                return (int)_dataGridScrollViewer.VerticalOffset;
            }
            else
            {
                return int.MinValue;
            }
        }
        /// <summary>
        /// Arrow keys move one row and page keys move one screen of rows; any other key recomputes
        /// the current row, so the value is unchanged.
        /// </summary>
        private void GridScrollViewOnKeyDown(object sender, KeyEventArgs e)
        {
            var rowIndex = GetFirstVisibleRowIndex();
            if (rowIndex == int.MinValue)
            {
                return;
            }

            double newScrollValue = rowIndex;
            switch (e.Key)
            {
                case Key.Up:
                    newScrollValue = rowIndex - 1;
                    break;
                case Key.Down:
                    newScrollValue = rowIndex + 1;
                    break;
                case Key.PageUp:
                    newScrollValue = rowIndex - _maxRowCount;
                    break;
                case Key.PageDown:
                    newScrollValue = rowIndex + _maxRowCount;
                    break;
            }

            manager.scroll_value = GetScrollValueLegalValue(newScrollValue);
        }

        /// <summary>
        /// Clamps to the range 0 to manager.max_value, e.g. with a maximum of 8, 11 becomes 8 and
        /// -2 becomes 0.
        /// </summary>
        private double GetScrollValueLegalValue(double scrollValue)
        {
            if (scrollValue < 0)
            {
                return 0;
            }

            if (scrollValue > manager.max_value)
            {
                return manager.max_value;
            }

            return scrollValue;
        }

        /// <summary>
        /// Moves the grid to the bar's value, skipping differences of 0.1 or less so a value that
        /// already matches the grid's offset does not trigger another scroll.
        /// </summary>
        private void VerticalbarOnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var minGap = 0.1; //过滤差距小于此值的刷新
            if (Math.Abs(_dataGridScrollViewer.VerticalOffset - e.NewValue) > minGap)
            {
                this._dataGridScrollViewer.ScrollToVerticalOffset(e.NewValue);
            }

        }

        /// <summary>
        /// Runs from Loaded, because ActualHeight is only known after layout, e.g. 360 / 30 gives
        /// 12 visible rows; it must precede the bindings, which resolve against the DataContext set
        /// here.
        /// </summary>
        private void InitBar()
        {
            _maxRowCount = (int)(dataGrid.ActualHeight / _controlGridRowHeight);
            GridScrollBar.DataContext = manager;
            var margin = GridScrollBar.Margin;
            margin.Top = 25;
            GridScrollBar.Margin = margin;
            GridScrollBar.Orientation = Orientation.Vertical;
            GridScrollBar.SmallChange = 1;
            GridScrollBar.LayoutUpdated += OnLayoutUpdated;
            GridScrollBar.ValueChanged += VerticalbarOnValueChanged;
            manager.m_visible = Visibility.Visible;
            manager.portview_size = _maxRowCount;
            manager.scroll_value = 0;
            SetScrollBarBindings();
        }

        /// <summary>
        /// Path names must match manager's property names; only scroll_value is two-way, so
        /// dragging the bar writes the new row back to manager.
        /// </summary>
        private void SetScrollBarBindings()
        {
            SetBinding("m_visible", VisibilityProperty, GridScrollBar, BindingMode.OneWay);
            SetBinding("scroll_value", ScrollBar.ValueProperty, GridScrollBar, BindingMode.TwoWay);
            SetBinding("portview_size", ScrollBar.ViewportSizeProperty, GridScrollBar, BindingMode.OneWay);
            SetBinding("max_value", ScrollBar.MaximumProperty, GridScrollBar, BindingMode.OneWay);
        }

        /// <summary>
        /// The binding has no explicit source, so it resolves against the target element's
        /// DataContext.
        /// </summary>
        private void SetBinding(string sourcePropertyName, DependencyProperty targetProperty, FrameworkElement targetElement, BindingMode mode = BindingMode.OneWay)
        {
            var binding = new System.Windows.Data.Binding(sourcePropertyName) { Mode = mode };
            targetElement.SetBinding(targetProperty, binding);
        }

        /// <summary>
        /// Detaches itself once the track, thumb and a repeat button exist, so it no longer runs on
        /// every layout pass.
        /// </summary>
        private void OnLayoutUpdated(object o, EventArgs e)
        {
            if ((GridScrollBar.Track != null) && (GridScrollBar.Track.Thumb != null))
            {
                if (GridScrollBar.Track.IncreaseRepeatButton != null)
                {
                    GridScrollBar.LayoutUpdated -= OnLayoutUpdated;
                }

                if (GridScrollBar.Track.DecreaseRepeatButton != null)
                {
                    GridScrollBar.LayoutUpdated -= OnLayoutUpdated;
                }
            }
        }
        #endregion

        #region â–²é—®ç›˜

        ///<summary>
        ///é€‰ä¸­çš„证券
        ///</summary>
        private List<Weldalio.Core.Security> GetSecurities()
        {
            // Returns the security whose cell opened a popup, or an empty list; both single-row
            // popups use it as their GetSecuritiesHandler.
            if (selectedSecurity != null)
            {
                return new List<Weldalio.Core.Security> { selectedSecurity };
            }
            return new List<Weldalio.Core.Security>();
        }
        #endregion

        /// <summary>
        /// Used as the view's CustomSort, so rows are ordered by this comparer rather than by
        /// insertion order.
        /// </summary>
        private IComparer _comparer = new ColorCheckComparer(true);


        /// <summary>
        /// The batch menu is attached as the popup's child the first time it is shown.
        /// </summary>
        private void ShowBatchMarkMenu(object sender, RoutedEventArgs e)
        {
            if (_batchPopup.Child == null)
            {
                _batchPopup.Child = _checkMenu;
            }
            _batchPopup.IsOpen = true;
        }


        #region "witching-pop"
        /// <summary>
        /// Popup contents are created once and reused each time a popup opens.
        /// </summary>
        private CheckSettingNumberControl _numberMarkPopupItems = new CheckSettingNumberControl();
        private CheckSettingColorControl _colorMarkPopupItems = new CheckSettingColorControl();

        private Weldalio.UI.Controls.WeldalioControlPopup colorControlPopup;
        private Weldalio.UI.Controls.WeldalioControlPopup numberControlPopup;//角标
        /// <summary>
        /// Both popups get their content and a click handler, and each one reads its target
        /// securities through GetSecurities.
        /// </summary>
        private void InitPopup()
        {
            numberControlPopup = CreateControlPopup();
            numberControlPopup.ContentPanel = MakePopup(_numberMarkPopupItems);
            _numberMarkPopupItems.GetSecuritiesHandler = GetSecurities;
            _numberMarkPopupItems.OnClick += _numberMarkPopupItems_OnClick;

            colorControlPopup = CreateControlPopup();
            colorControlPopup.ContentPanel = MakePopup(_colorMarkPopupItems);
            _colorMarkPopupItems.OnClick += _colorMarkPopupItems_OnClick;

            _colorMarkPopupItems.GetSecuritiesHandler = GetSecurities;
        }

        /// <summary>
        /// LastChildFill is off and the control is docked at the top, so it keeps its own height
        /// instead of stretching.
        /// </summary>
        private DockPanel MakePopup(CheckSettingBaseControl control)
        {
            DockPanel itemPanel = new DockPanel();
            itemPanel.Margin = ThickNessHelper.zero;
            itemPanel.LastChildFill = false;
            itemPanel.Children.Add(control);
            DockPanel.SetDock(control, Dock.Top);
            return itemPanel;
        }

        /// <summary>
        /// Writes the chosen color mark into the clicked row; the popup closes and the selection
        /// clears even if no mark applied.
        /// </summary>
        private void _colorMarkPopupItems_OnClick(object sender, CheckSettingArgs<ColorMark> args)
        {
            if (selectedSecurity != null)
            {
                if (args.mark is ColorMark mark)
                {
                    if (_securityItems.TryGetValue(selectedSecurity, out var item))
                    {
                        item.ColorMark = mark;
                    }
                }
            }

            colorControlPopup.IsOpen = false;
            selectedSecurity = null;
            // Refresh so the row is sorted again under its new mark.
            _view?.Refresh();
        }

        /// <summary>
        /// Number-mark counterpart of the color handler, with the same close, clear and refresh
        /// steps.
        /// </summary>
        private void _numberMarkPopupItems_OnClick(object sender, CheckSettingArgs<NumberMark> args)
        {
            if (selectedSecurity != null)
            {
                if (args.mark is NumberMark mark)
                {
                    if (_securityItems.TryGetValue(selectedSecurity, out var item))
                    {
                        item.NumberMark = mark;
                    }
                }
            }
            numberControlPopup.IsOpen = false;
            selectedSecurity = null;
            _view?.Refresh();
        }
        #endregion

        #region "witching-bat pop"
        private Popup _batchPopup = new Popup();
        private CheckSettingControl _checkMenu;
        /// <summary>
        /// Any mouse-up inside the popup closes it, and StaysOpen false closes it on an outside
        /// click; the batch menu acts on the currently checked securities.
        /// </summary>
        private void InitBatchPopup()
        {
            _batchPopup.MouseUp += (sender, e) => { _batchPopup.IsOpen = false; };
            _checkMenu = new CheckSettingControl(CheckSettingFuncType.None);
            _checkMenu.GetSecuritiesHandler = () => SelectSecurities.Select(it => it.Key).ToList();
            _batchPopup.PlacementTarget = BatchChangeButton;
            _batchPopup.Placement = PlacementMode.Bottom;
            _batchPopup.StaysOpen = false;
        }
        /// <summary>
        /// Set of checked securities; values are always true, only the keys are read.
        /// </summary>
        private Dictionary<Weldalio.Core.Security, bool> SelectSecurities = new Dictionary<Weldalio.Core.Security, bool>();
        #endregion

        /// <summary>
        /// Records a press on a color cell; ShowColorPopup opens only after such a press, so a
        /// release without one is marked handled and ignored.
        /// </summary>
        private void ItemColorMouseDown(object sender, MouseButtonEventArgs e) => colorDown = true;
        private void ShowColorPopup(object sender, MouseButtonEventArgs e)
        {
            if (!colorDown)
            {
                e.Handled = true;
                return;
            }
            colorDown = false;
            var fe = sender as FrameworkElement;
            OpenPopup(colorControlPopup, fe);
        }

        /// <summary>
        /// Number-cell counterpart of the color press flag.
        /// </summary>
        private void ItemNumberMouseDown(object sender, MouseButtonEventArgs e) => numberDown = true;

        private void ShowNumberPopup(object sender, MouseButtonEventArgs e)
        {
            if (!numberDown)
            {
                e.Handled = true;
                return;
            }
            numberDown = false;
            var fe = sender as FrameworkElement;
            OpenPopup(numberControlPopup, fe);
        }
        /// <summary>
        /// Builds a bordered popup with an arrow and no padding; the top margin and negative
        /// vertical offset are both 4 pixels.
        /// </summary>
        private WeldalioControlPopup CreateControlPopup()
        {
            //绘制弹窗背景颜色
            WeldalioControlPopup popup = new WeldalioControlPopup()
            {
                BorderBrush = BrushKeys.L3,
                ShowArrow = true,
            };
            popup.Margin = new Thickness(0, 4, 0, 0);
            popup.Padding = ThickNessHelper.zero;
            popup.ChildControl.Padding = ThickNessHelper.zero;
            popup.ChildControl.Margin = ThickNessHelper.zero;
            popup.VerticalOffset = -4;
            return popup;
        }

        /// <summary>
        /// Reads the target security from the cell's Tag and closes both popups first, so at most
        /// one is open at a time.
        /// </summary>
        private void OpenPopup(Weldalio.UI.Controls.WeldalioControlPopup popup, FrameworkElement frameworkElement)
        {
            selectedSecurity = frameworkElement.Tag as Weldalio.Core.Security;
            colorControlPopup.IsOpen = false;
            numberControlPopup.IsOpen = false;
            popup.SetPlacementTarget(frameworkElement);
            popup.StaysOpen = false;
            popup.ArrowPos = PositionType.Left;
            popup.Placement = PlacementMode.Bottom;
            popup.SpliterLineVisibility = Visibility.Collapsed;
            popup.IsOpen = true;
            frameworkElement.Focus();
        }
        /// <summary>
        /// InitBar must run before ResetMark so the scroll maximum uses the measured visible row
        /// count.
        /// </summary>
        private async void MarkManager_Loaded(object sender, RoutedEventArgs e)
        {
            InitBar();
            ResetMark();
        }
        /// <summary>
        /// Merges number marks, color marks and notes into one row per security, e.g. a security
        /// with a color mark and a note gets a single row holding both.
        /// </summary>
        private void ResetMark()
        {
            var numberMarkInfos = Context<Weldalio.Sdk.Security.SecurityMarkService>.Current.GetStockWithNumberMark();
            var colorMarkInfos = Context<Weldalio.Sdk.Security.SecurityMarkService>.Current.GetStockWithColorMark();
            var stickyNotes = Context<Weldalio.Sdk.Security.StickyNoteService>.Current.GetAllStickyNote();
            var merged = new Dictionary<Weldalio.Core.Security, SecurityItemModel>();

            SecurityItemModel InitSecurity(Weldalio.Core.Security security)
            {
                SecurityItemModel item;
                if (!merged.TryGetValue(security, out item))
                {
                    item = new SecurityItemModel
                    {
                        Security = security
                    };
                    merged.Add(security, item);
                }
                return item;
            }

            foreach (var numberMarkInfo in numberMarkInfos)
            {
                InitSecurity(numberMarkInfo.Key).NumberMark = numberMarkInfo.Value;
            }

            foreach (var colorMarkInfo in colorMarkInfos)
            {
                InitSecurity(colorMarkInfo.Key).ColorMark = colorMarkInfo.Value;
            }

            foreach (var stickyNote in stickyNotes)
            {
                // Notes with no title and no entries are skipped, so such a security appears only
                // if it also has a mark.
                if (string.IsNullOrEmpty(stickyNote.Title) && !stickyNote.StickyNotes.Any())
                    continue;
                InitSecurity(stickyNote.Security).Note = stickyNote;
            }

            // Rows are rebuilt from scratch, so earlier rows and their checked state are dropped.
            _securityItems = merged;
            _items.Clear();
            foreach (var item in merged.Values)
                _items.Add(item);
            ResetGlobalCheck(_items.Any());

            manager.max_value = _items.Count - _maxRowCount;
            // Not awaited; names fill in after loading.
            InitSecurityName();
        }

        /// <summary>
        /// Requests security_name for all listed securities in one call and writes the localized
        /// name into the matching row; entries without a string name or a known security are
        /// skipped.
        /// </summary>
        private async Task InitSecurityName()
        {
            // With no rows no request is sent.
            if (!_securityItems.Any()) return;
            var dataCenter = NewProtocol.DataCenter;
            var securities = _items.Select(it => it.Security).ToList();
            var fields = new List<QuoteField>() { QuoteFields.security_name};
            var result = new RealtimeReplyDataWithCache(await dataCenter.RequestRealTimeV2WithCache(securities, fields, ""));
            foreach (var item in result.Data)
            {
                var (key, value) = item;
                if (value.TryGetValue(QuoteFields.security_name, out var name))
                {
                    if (_securityItems.TryGetValue(key, out var viewModel))
                    {
                        if (name is string nameStr)
                        {
                            viewModel.SecurityName = Languages.GetCurrentLanguageText(nameStr, true);
                        }
                    }
                }
            }
            _view?.Refresh();
        }

        /// <summary>
        /// If the checkbox shows the half-selected state, a click clears that state and selects
        /// everything; the header's state is then applied to every row.
        /// </summary>
        private void CheckManagerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is Weldalio.UI.Controls.CheckBorderCheckBox checkBox && checkBox.Tag is Weldalio.Sdk.CheckGlobalModel header)
            {
                if ((bool)checkBox.GetValue(Weldalio.UI.Attach.WeldalioInfoElement.HalfSelectedMarkProperty))
                {
                    checkBox.SetValue(Weldalio.UI.Attach.WeldalioInfoElement.HalfSelectedMarkProperty, false);
                    header.HeaderIsCheckd = true;
                    e.Handled = true;
                }
                UpdateCheckBoxColumContent(header.HeaderIsCheckd, header, false);
            }
        }

        /// <summary>
        /// Selecting all adds every security to SelectSecurities, deselecting clears it; each row's
        /// checkbox follows, and the batch button is enabled only while something is selected.
        /// </summary>
        private void UpdateCheckBoxColumContent(bool isSelectAll, CheckGlobalModel model, bool needChangeHeader = true)
        {
            if (!isSelectAll)
            {
                SelectSecurities.Clear();
            }
            foreach (var (security, item) in _securityItems)
            {
                if (isSelectAll)
                {
                    SelectSecurities[security] = true;
                }
                item.IsChecked = isSelectAll;
            }
            BatchChangeButton.IsEnabled = SelectSecurities.Count > 0;

            UpdateCheckBoxColumHeader(model);
        }

        /// <summary>
        /// Header becomes checked when every row is selected and unchecked when none is; otherwise
        /// it is marked partial, e.g. 2 of 5 rows selected.
        /// </summary>
        private void UpdateCheckBoxColumHeader(CheckGlobalModel model)
        {
            if (model == null)
            {
                return;
            }
            model.PartialSelect = false;
            if (SelectSecurities.Count == _securityItems.Count)
            {
                model.HeaderIsCheckd = true;
            }
            else if (SelectSecurities.Count == 0)
            {
                model.HeaderIsCheckd = false;
            }
            else
            {
                model.PartialSelect = true;
            }
        }

        /// <summary>
        /// Gives the header model a reference to its checkbox.
        /// </summary>
        private void CheckItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is Weldalio.UI.Controls.CheckBorderCheckBox checkBox && checkBox.Tag is Weldalio.Sdk.CheckGlobalModel header)
            {
                header.Owner = checkBox;
            }
        }

        /// <summary>
        /// Handles both checking and unchecking by reading IsChecked, then updates the selection,
        /// the batch button and the header state.
        /// </summary>
        private void CheckItem_Checked(object sender, RoutedEventArgs e)
        {

            if (sender is Weldalio.UI.Controls.CheckBorderCheckBox checkBox && checkBox.Tag is Weldalio.Core.Security security)
            {
                if (checkBox.IsChecked == true)
                {
                    SelectSecurities[security] = true;
                }
                else
                {
                    SelectSecurities.Remove(security);
                }
                BatchChangeButton.IsEnabled = SelectSecurities.Count > 0;
                if (this.Resources.Contains("CheckGlobalModel"))
                {
                    if (this.Resources["CheckGlobalModel"] is CheckGlobalModel header)
                    {
                        UpdateCheckBoxColumHeader(header);
                    }
                }
            }
        }

        /// <summary>
        /// Flips whether the note title is shown and saves that flag to the service with the note's
        /// current title.
        /// </summary>
        private void TitleVisible_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is WeldalioIcon weldalioIcon && weldalioIcon.Tag is Weldalio.Core.Security security)
            {
                if (_securityItems.TryGetValue(security, out var item))
                {
                    item.NoteTitleVisible = !item.NoteTitleVisible;
                    var stickyNote = Context<Weldalio.Sdk.Security.StickyNoteService>.Current.GetStickyNote(security);
                    Context<Weldalio.Sdk.Security.StickyNoteService>.Current.SetStickyNoteTitle(security, stickyNote.Title, item.NoteTitleVisible, false);
                }
            }
        }

        /// <summary>
        /// Saves the typed title to the service, returning early when the row already holds the
        /// same text so no duplicate write happens; exceptions are logged and not rethrown.
        /// </summary>
        private void WeldalioStatisticsTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender is TextBox textBox)
                {
                    if (textBox.Tag is Weldalio.Core.Security security)
                    {
                        if (_securityItems.TryGetValue(security, out var item))
                        {
                            if (item.NoteTitle == textBox.Text)
                            {
                                return;
                            }
                            item.NoteTitle = textBox.Text;
                            Context<Weldalio.Sdk.Security.StickyNoteService>.Current.SetStickyNoteTitle(security, item.NoteTitle, item.NoteTitleVisible, false);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Info(exception.ToString(), true);
            }
        }

        #region IDisposable Support

        private bool disposedValue = false; // 要检测冗余调用

        /// <summary>
        /// The services keep a reference to this control through its handlers until they are
        /// removed here; disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Context<SecurityMarkService>.Current.MarkChanged -= Current_MarkChanged;
                    Context<SecurityMarkService>.Current.AllMarkChanged -= Current_AllMarkChanged;
                    Context<StickyNoteService>.Current.StickyNoteChanged -= Current_StickyNoteChanged;
                }

                disposedValue = true;
            }
        }

        // 添加此代码以正确实现可处置模式。
        public void Dispose()
        {
            // 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Security of the cell that opened the current popup; the popup click handlers clear it.
        /// </summary>
        private Weldalio.Core.Security selectedSecurity;
        /// <summary>
        /// Press flags for color and number cells, reset when the matching popup opens.
        /// </summary>
        private bool colorDown;
        private bool numberDown;
    }
}
