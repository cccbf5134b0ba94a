/*
 * Shows a draggable tab strip whose tabs come from a saved entry collection, looked up through
 * IClawEntry by the control name, and writes the on-screen order back to that collection. Init
 * loads the collection into _collection, LoadDargTabItemCollection turns it into tabs, and
 * SaveSerializedData rebuilds it from the header panel's order after each add, remove, rename,
 * move or delete. A ClawEntryEvent for this control either swaps one tab in place or reloads the
 * whole collection; while the control is hidden, that reload waits in _isChanged until it is shown
 * again. Handlers of the public tab events run in a chain that CallHandle can stop early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Plugins;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Weldalio.Sdk.ModuleModel.PrisalinPrimary;
using Weldalio.UI;
using Weldalio.UI.Controls;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.NanoApps.LegacyPages
{
    public class SaveableDragTabControl : DragTabControl, INativeNavigationTabs
    {
        /// <summary>
        /// _adjustWindow and _directorySelector are rebuilt on every adjust request and read back
        /// after the dialog closes.
        /// </summary>
        private WeldalioWindow _adjustWindow;
        private PageDirectorySelector _directorySelector;
        /// <summary>
        /// Set when a reload event arrives while the control is hidden; the next time it is shown,
        /// one reload runs and the flag is cleared.
        /// </summary>
        private bool _isChanged;
        private const string CUSTOM_STR = "Custom";
        /// <summary>
        /// Names this control's entry collection and selects the DiscoveryPage-specific behaviour
        /// in several handlers.
        /// </summary>
        private readonly string _controlName;
        /// <summary>
        /// Loaded by Init and replaced by ReloadConfig; most methods dereference it, so Init must
        /// run first.
        /// </summary>
        private DragTabItemCollection _collection;

        public string SelectedNavigationKey => (SelectedItem as SaveableDragTabItem)?.QuoteName;

        /// <summary>
        /// Looks the key up by QuoteName. It returns false when no tab has that name, and a found
        /// tab reports true only if the selection actually stayed on it.
        /// </summary>
        public bool SelectNavigationKey(string key)
        {
            var item = FindTabItemByName(key);
            if (item == null)
                return false;
            SelectedItem = item;
            item.IsSelected = true;
            return ReferenceEquals(SelectedItem, item);
        }

        /// <summary>
        /// Yields tabs in on-screen order: HeaderPanel.Sort lists indices into Items in display
        /// order, and entries of other tab types are skipped. Before the template supplies the
        /// header panel, Items order is used instead.
        /// </summary>
        public IEnumerable<SaveableDragTabItem> SaveableDragTabItems
        {
            get
            {
                if (HeaderPanel == null)
                    return Items.Cast<SaveableDragTabItem>();
                var tabs = new List<SaveableDragTabItem>();
                foreach (var index in HeaderPanel.Sort)
                {
                    if (Items[index] is SaveableDragTabItem item)
                        tabs.Add(item);
                }

                return tabs;
            }
        }

        /// <summary>
        /// The most tabs the add button makes room for; 0 sets no limit.
        /// </summary>
        public int MaxTabCount { get; set; }

        /// <summary>
        /// The check a renamed tab's new name passes before it is kept (the tab and the name); a
        /// refused name gives the tab its former one back.
        /// </summary>
        public Func<FrameworkElement, string, Task<bool>> CheckBefore { get; set; }

        /// <summary>
        /// These hide the base class events of the same names; the constructor wires the base ones,
        /// and they are forwarded here through CallHandle.
        /// </summary>
        public event EventHandler<DragTabItemEventArgs> OnAddItem;
        public event EventHandler<DragTabItemEventArgs> OnRemoveItem;
        public event EventHandler<DragTabItemEventArgs> OnDeleteItem;
        public event EventHandler<DragTabItemEventArgs> OnRenameItem;
        public event EventHandler<DragTabItemEventArgs> OnItemMoved;
        public event EventHandler<DragTabItemEventArgs> OnResetItem;

        /// <summary>
        /// When set, a removed tab's model goes back to the unselected list, except on
        /// DiscoveryPage and for preview tabs. TryLoadLumiContainer can find it there again.
        /// </summary>
        public bool IsClawEntry { get; set; }

        public SaveableDragTabControl(string controlName)
        {
            SelectionChanged += (_, e) =>
            {
                // SelectionChanged is a routed event, so selections made in selectors inside the
                // tab content bubble up here; only this control's own changes count.
                if (!ReferenceEquals(e.Source, this))
                    return;
                if (IsVisible)
                    NavigationHooks.QueueVisit();
            };

            _controlName = controlName;
            // Implicit styles match the exact type, so the derived control points its style at the
            // DragTabControl style resource explicitly.
            SetResourceReference(StyleProperty, typeof(DragTabControl));
            // The base. prefix is needed because this class redeclares these event names; these
            // subscriptions reach the events the base control raises.
            base.OnRemoveItem += SaveableDragTabWrapping_OnRemoveItem;
            base.OnDeleteItem += SaveableDragTabWrapping_OnDeleteItem;
            base.OnRenameItem += SaveableDragTabWrapping_OnRenameItem;
            base.OnItemMoved += SaveableDragTabWrapping_OnItemMoved;
            base.OnResetItem += SaveableDragTabWrapping_OnResetItem;
            OnAdjustItem += SaveableDragTabControl_OnAdjustItem;
            AggregatorInstance.EventAggregator.Subscribe<ClawEntryEvent>(OnClawEntryEventHandler);
            IsVisibleChanged += OnVisibleChanged;
        }

        private void SaveableDragTabControl_OnAdjustItem(TabItem tabItem)
        {
            if (tabItem is not SaveableDragTabItem item)
                return;
            // Each entry without sub-entries becomes one category. An entry with sub-entries is
            // replaced by those sub-entries, and hidden entries are left out.
            var claw = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>();
            var curEntries = claw.GetAllEntries();
            var prefix = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;

            _directorySelector = new PageDirectorySelector();
            var categories = new System.Collections.ObjectModel.ObservableCollection<CategoryItem>();
            foreach (var entry in curEntries)
            {
                if (!entry.IsVisible)
                    continue;
                if (entry.SubEntries is null || !entry.SubEntries.Any())
                {
                    categories.Add(new CategoryItem(entry.Key){ UniqueId = entry.UniqueId });
                }
                else
                {
                    foreach (var sub in entry.SubEntries)
                        categories.Add(new CategoryItem(sub.Key) { UniqueId = sub.UniqueId });
                }
            }
            _directorySelector.Items = categories;
            // The tab's name minus the entry prefix identifies its current page. The name must be
            // at least as long as the prefix, or Substring throws.
            var oldCategory = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetClawPage(item.DataModel.Name.Substring(prefix.Length));
            _directorySelector.SelectedCategory = oldCategory;
            _adjustWindow = new WeldalioWindow(false, false)
            {
                Content = _directorySelector,
                Owner = WeldalioWindow.GetParentWindow(this),
                Width = 260,
                Height = 144,
                WindowStartupLocation = WindowStartupLocation.Manual,
                BorderThickness = Thicknesses.Zero,
                ResizeMode = ResizeMode.NoResize,
                SnapsToDevicePixels = true,
                AllowsTransparency = true
            };
            _adjustWindow.SetBackgroundKey(BrushKeys.Transparent);
            _adjustWindow.Focus();
            _adjustWindow.HideCaptionBar();

            // PointToScreen and the screen working area are in device pixels, while window Left
            // and Top are in device-independent units, so both are divided by the DPI scale. At
            // 150% (M11 = 1.5), a 100-unit-wide tab at screen x 300 gives left = 200 + (100 - 260)
            // / 2 = 120, which centres the window under the tab.
            var point = tabItem.PointToScreen(new Point(0, 0));
            // The working area is taken from the screen under the mouse cursor, not from the tab's
            // position.
            var workingArea = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position).WorkingArea;
            var scaleX = 1.0;
            var scaleY = 1.0;
            var presentationSource = PresentationSource.FromVisual(tabItem);
            if (presentationSource?.CompositionTarget != null)
            {
                scaleX = presentationSource.CompositionTarget.TransformToDevice.M11;
                scaleY = presentationSource.CompositionTarget.TransformToDevice.M22;
            }
            var left = point.X / scaleX + (tabItem.ActualWidth - _adjustWindow.Width) / 2;
            var top = point.Y / scaleY + tabItem.ActualHeight;
            // The right and bottom edges are clamped first, then left and top, so a window that
            // cannot fit keeps its top-left corner on screen. The bottom check reserves 160 units.
            if (left + _adjustWindow.Width > workingArea.Right / scaleX)
                left = workingArea.Right / scaleX - _adjustWindow.Width;
            if (top + 160 > workingArea.Bottom / scaleY)
                top = workingArea.Bottom / scaleY - 160;
            if (left < workingArea.Left / scaleX)
                left = workingArea.Left / scaleX;
            if (top < workingArea.Top / scaleY)
                top = workingArea.Top / scaleY;
            _adjustWindow.Left = left;
            _adjustWindow.Top = top;

            // ShowDialog blocks until the window closes. Nothing changes unless it returns true
            // and a different category was picked; then the page is moved, opened, and the move is
            // reported with the chosen name or an empty string.
            if (_adjustWindow.ShowDialog() == true && !string.Equals(oldCategory, _directorySelector.SelectedCategory))
            {
                Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().AdjustItemPage(item.DataModel, oldCategory, _directorySelector.SelectedCategory);
                Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GoToPage(_directorySelector.SelectedCategory, item.DataModel.Name);
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(
                    29808, Weldalio.Sdk.WeldalioBratenor.NoneKey, Weldalio.Sdk.WeldalioBratenor.LeftButtonDown, "导航", _directorySelector.SelectedName??"");
            }
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the control is hidden while another page is current, an empty selection is set
            // to the first tab, so the strip has a selected tab when shown again.
            if (ModuleHost.CurrentPageName != _controlName && !(bool)e.NewValue)
            {
                if (SelectedIndex == -1 && Items.Count>0)
                {
                    SelectedIndex = 0;
                }
            }
            // Only the change to visible, with a reload pending, triggers a reload. LastSelect,
            // when set, wins over the current tab and is used once.
            if (!_isChanged || !(bool)e.NewValue)
                return;
            _isChanged = false;
            if (!string.IsNullOrEmpty(LastSelect))
            {
                ReloadConfig(LastSelect);
                LastSelect = null;
            }
            else
            {
                ReloadConfig((SelectedItem as SaveableDragTabItem)?.QuoteName ?? "");
            }
        }

        /// <summary>
        /// A one-shot tab name to select after the next deferred reload; that reload clears it.
        /// </summary>
        public string LastSelect { get; set; }
        /// <summary>
        /// Fetches the collection again and rebuilds the tabs only if the count differs or any
        /// position's Name or header text differs. For example, three tabs against three keys,
        /// where the second header reads A but the key's FullName is B, triggers one rebuild.
        /// Positions are compared in Items order, not display order.
        /// </summary>
        private void ReloadConfig(string artifactId)
        {
            var newColl = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetEntryCollectionByEntryName(_controlName);
            if (Items.Count != newColl.SelectedItemKey.Count)
            {
                _collection = newColl;
                LoadDargTabItemCollection(_collection.SelectedItemKey, artifactId);
            }
            else
            {
                for (var i = 0; i < newColl.SelectedItemKey.Count; ++i)
                {
                    if (!((Items[i] as SaveableDragTabItem)?.DataModel?.Name == newColl.SelectedItemKey[i].Name))
                    {
                        _collection = newColl;
                        LoadDargTabItemCollection(_collection.SelectedItemKey, artifactId);
                        break;
                    }
                    if (!((Items[i] as SaveableDragTabItem)?.Header?.ToString() == newColl.SelectedItemKey[i].FullName))
                    {
                        _collection = newColl;
                        LoadDargTabItemCollection(_collection.SelectedItemKey, artifactId);
                        break;
                    }
                }
            }

            // The unselected list is always taken from the fresh collection, even when the tabs
            // were kept as they were, and the result is saved at the end.
            _collection.UnselectedItemKey = newColl.UnselectedItemKey;
            // If nothing is selected, for instance when no model matched artifactId during a
            // rebuild, the first tab is chosen.
            if (SelectedItem == null && Items.Count > 0)
                SelectedItem = Items[0];
            SaveSerializedData();
        }

        private void OnClawEntryEventHandler(ClawEntryEvent entryEvent)
        {
            // Events for other entry collections are ignored. With an ArtifactId, one tab is
            // replaced in place; without one, the whole collection reloads, at once if visible or
            // later through _isChanged.
            if (!String.Equals(_controlName,entryEvent.EntryName))
                return;
            if (!string.IsNullOrEmpty(entryEvent.ArtifactId))
            {
                // Matches the key whose Name ends with the ArtifactId. On DiscoveryPage the tab
                // sits one position later in Items than its key; other pages use the same
                // position. An index of -1 or a position past the end leaves item2insert null and
                // ends the handler.
                var index = _collection.SelectedItemKey.FindIndex(item => item.Name.EndsWith(entryEvent.ArtifactId));

                SaveableDragTabItem item2insert = null;
                if (_controlName == "DiscoveryPage")
                {
                    if (index >= 0 && Items.Count > index + 1)
                    {
                        if (Items[index+1] is SaveableDragTabItem item)
                        {
                            item2insert = item;
                        }
                    }
                }

                if (_controlName != "DiscoveryPage")
                {

                    if (index >= 0 && Items.Count > index)
                    {
                        if (Items[index] is SaveableDragTabItem item)
                        {
                            item2insert = item;
                        }
                    }
                }

                if (item2insert == null)
                    return;
                // Action 1 clears the preview flag and 2 sets it; any other value keeps the
                // model's flag.
                if (entryEvent.Action == 1)
                {
                    item2insert.DataModel.IsPreview = false;
                }
                else if (entryEvent.Action == 2)
                {
                    item2insert.DataModel.IsPreview = true;
                }

                // A fresh tab built on the same data model takes the old tab's place at the same
                // position, carrying over its selection and the updated preview flag.
                var newItem = new SaveableDragTabItem(item2insert.DataModel)
                {
                    Header = item2insert.DataModel.FullName,
                    MinWidth = NewItemsMinWidth,
                    MaxWidth = NewItemsMaxWidth,
                    IsSelected = item2insert.IsSelected,
                    IsLumiPreview = item2insert.DataModel.IsPreview,
                    IsLumiItem = true
                };
                newItem.SetValue(TabDragBehavior.IsDraggableProperty,true);
                RemoveItem(item2insert);
                var prefix = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
                // As in LoadDargTabItemCollection, a DiscoveryPage tab whose name lacks the entry
                // prefix can only be removed.
                if (_controlName == "DiscoveryPage" && !newItem.QuoteName.StartsWith(prefix))
                {
                    newItem.IsOnlyRemove = true;
                }
                InsertItems(_controlName == "DiscoveryPage" ? index + 1 : index, newItem);
                return;
            }
            if (!IsVisible)
            {
                _isChanged = true;
                return;
            }
            ReloadConfig((SelectedItem as SaveableDragTabItem)?.QuoteName ?? "");
        }

        public SaveableDragTabItem FindTabItemByName(string quoteName)
        {
            // Searches in on-screen order and returns the first match, or null.
            return SaveableDragTabItems.FirstOrDefault(item => item.QuoteName == quoteName);
        }

        public void Init()
        {
            // Must run before any reload, event or save, since those read _collection. The current
            // selection's name is kept for the rebuilt tabs.
            _collection = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().GetEntryCollectionByEntryName(_controlName);
            LoadDargTabItemCollection(_collection);
        }
        
        public void LoadDargTabItemCollection(IEnumerable<DragTabItemDataModel> models, string lastSelect)
        {
            // A null list leaves the tabs untouched. Otherwise a fixed first tab is kept, the tabs
            // are rebuilt from the non-preview models, and the existing preview tabs are appended
            // after them. For tabs [Fixed, A, P] with P a preview, and models [A, B, Q] with Q a
            // preview, the result is [Fixed, A, B, P].
            if (models == null)
                return;
            var prefix = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
            var firstItem = Items.Count > 0 && Items[0] is SaveableDragTabItem saveableItem && saveableItem.IsFixed
                ? saveableItem
                : (SaveableDragTabItem)null;
            // Captured before ClearItems, so the preview tabs survive the rebuild.
            var previewTabs = Items.OfType<SaveableDragTabItem>().Where(item => item.IsLumiPreview).ToList();
            ClearItems();
            if (firstItem != null)
            {
                Items.Add(firstItem);
            }

            foreach (var model in models)
            {
                if (model.IsPreview)
                    continue;
                var item = new SaveableDragTabItem(model)
                {
                    Header = model.FullName,
                    MinWidth = NewItemsMinWidth,
                    MaxWidth = NewItemsMaxWidth,
                    IsSelected = model.Name == lastSelect,
                    IsLumiPreview = model.IsPreview
                };
                // Names carrying the entry prefix mark embedded tabs, which may be dragged; on
                // DiscoveryPage all other tabs offer removal only.
                if (item.QuoteName.StartsWith(prefix))
                {
                    item.IsLumiItem = true;
                    item.SetValue(TabDragBehavior.IsDraggableProperty, true);
                }
                else if (_controlName == "DiscoveryPage")
                {
                    item.IsOnlyRemove = true;
                }

                AddItems(item);
            }

            foreach (var item in previewTabs)
            {
                item.IsSelected = item.DataModel.Name == lastSelect;
                AddItems(item);
            }

            OptionHideHeader();
        }

        private void OptionHideHeader()
        {
            // Only on the option page, the header area named CustomPanel shows only when more than
            // one tab exists. If the template has not produced it yet, the check moves to Loaded;
            // removing the handler first keeps a single subscription.
            if (_controlName == PageNames.OptionPage)
            {
                if (Template.FindName("CustomPanel", this) is Border control)
                    control.Visibility = Items.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                else
                {
                    Loaded -= OnLoaded;
                    Loaded += OnLoaded;
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so the check runs once per deferral.
            Loaded -= OnLoaded;
            if (Template.FindName("CustomPanel", this) is Border control)
                control.Visibility = Items.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool TryLoadLumiContainer(string key)
        {
            var prefix = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().ClawEntryPrefix;
            // Returns false when the key is not among the unselected models or no collection is
            // loaded. Otherwise the model moves from that list into a new selected, draggable tab.
            var model = _collection?.UnselectedItemKey?.FirstOrDefault(item => item.Name == key);

            if (model == null)
            {
                return false;
            }

            _collection?.UnselectedItemKey?.Remove(model);
            var item = new SaveableDragTabItem(model)
            {
                Header = model.FullName, MinWidth = NewItemsMinWidth, MaxWidth = NewItemsMaxWidth,
                IsLumiItem = true,
                IsLumiPreview = model.IsPreview
            };
            AddItems(item);
            item.IsSelected = true;
            SelectedItem = item;
            item.SetValue(TabDragBehavior.IsDraggableProperty, true);
            OptionHideHeader();
            // The save is queued at Background priority, after the dispatcher's pending layout
            // work, so the header order it reads includes the new tab.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                SaveSerializedData();
            }));
            return true;
        }

        /// <summary>
        /// 保存标签配置
        /// </summary>
        public void SaveSerializedData()
        {
            // Rebuilds the saved list from the on-screen order, leaving fixed tabs out, then
            // stores and saves the collection under this control's name. Both the header panel and
            // _collection must exist.
            _collection.SelectedItemKey.Clear();
            foreach (var index in HeaderPanel.Sort)
            {
                if (Items[index] is SaveableDragTabItem item && !item.IsFixed)
                    _collection.SelectedItemKey.Add(item.DataModel);
            }
            Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>().SetClawEntryCollection(_controlName, _collection);
            Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<IClawEntry>()?.Save(_controlName);
        }

        protected override void AddItemCommand_OnExecute(object sender, EventArgs e)
        {
            // Nothing is added once MaxTabCount is positive and reached.
            if (MaxTabCount > 0 && Items.Count >= MaxTabCount)
                return;
            var name = "新建标签";
            // Finds an unused header: 新建标签, then 新建标签1, 新建标签2 and so on. The regex reads any
            // trailing digits and they are incremented, while a name without digits gets a 1
            // appended.
            while (Items.Cast<TabItem>().Any(it => it.Header.Equals(name)))
            {
                var match = System.Text.RegularExpressions.Regex.Match(name, @"\d+$");

                if (match.Success)
                {
                    // 如果找到了数字，我们就把它加1
                    name = name.Replace(match.Value, (Convert.ToInt32(match.Value) + 1).ToString());
                }
                else
                {
                    name += "1";
                }
            }

            SaveableDragTabItem saveableDragTabItem = new SaveableDragTabItem()
            {
                Header = name,
                MinWidth = NewItemsMinWidth,
                MaxWidth = NewItemsMaxWidth,
                ResetVisibility = Visibility.Visible,
                ResetEnable = false
            };
            saveableDragTabItem.IsSelected = true;
            AddItems(saveableDragTabItem);
            // The tab is already in the strip and selected before it receives its name key and is
            // announced.
            SaveableDragTabControl_OnAddItem(saveableDragTabItem);
        }

        private void LoadDargTabItemCollection(DragTabItemCollection sortCollection)
        {
            if (sortCollection == null) return;
            // Keeps the current tab's name, so the same tab is selected after the rebuild.
            var lastSelect = (SelectedItem as SaveableDragTabItem)?.QuoteName ?? "";
            LoadDargTabItemCollection(sortCollection.SelectedItemKey, lastSelect);
        }

        private void SaveableDragTabControl_OnAddItem(SaveableDragTabItem saveableDragTabItem)
        {
            // The key is "Custom" plus a fresh unique identifier, and the visible header becomes
            // the stored FullName. Both are set before handlers run, and the save follows.
            var uniquely = PluginHelps.CreateUniquelyIdentifies();
            var name = $"Custom{uniquely}";
            saveableDragTabItem.FullName = saveableDragTabItem.Header.ToString();
            saveableDragTabItem.QuoteName = name;

            var args = new DragTabItemEventArgs(saveableDragTabItem);
            CallHandle(OnAddItem, args);
            SaveSerializedData();
        }

        private void SaveableDragTabWrapping_OnDeleteItem(TabItem tabItem)
        {
            var args = new DragTabItemEventArgs(tabItem);
            CallHandle(OnDeleteItem, args);
            // Only a SaveableDragTabItem triggers a save, but the header visibility is updated for
            // any deleted tab.
            if (tabItem is SaveableDragTabItem)
                SaveSerializedData();
            OptionHideHeader();
        }

        private void SaveableDragTabWrapping_OnRemoveItem(TabItem tabItem)
        {
            // Tabs of other types are ignored, so no OnRemoveItem is raised for them.
            if (tabItem is not SaveableDragTabItem item)
                return;
            var args = new DragTabItemEventArgs(tabItem);
            CallHandle(OnRemoveItem, args);
            // The removed model is kept in the unselected list, so it can come back through
            // TryLoadLumiContainer.
            if (IsClawEntry && _controlName != "DiscoveryPage" && !item.IsLumiPreview)
            {
                _collection.UnselectedItemKey.Add((tabItem as SaveableDragTabItem).DataModel);
            }

            if (_controlName == "DiscoveryPage")
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(
                    29806, Weldalio.Sdk.WeldalioBratenor.NoneKey, Weldalio.Sdk.WeldalioBratenor.LeftButtonDown, "删除", item.FullName??"");
            SaveSerializedData();
        }

        private async void SaveableDragTabWrapping_OnRenameItem(TabItem tabItem)
        {
            // FullName still holds the previous name here, since it is updated only after the
            // check passes, so copying FullName back into Header undoes a refused name.
            // CheckBefore applies only to SaveableDragTabItem tabs.
            if (CheckBefore != null && tabItem is SaveableDragTabItem renamed && !await CheckBefore(renamed, renamed.Header.ToString()))
            {
                renamed.Header = renamed.FullName;
                return;
            }
            var args = new DragTabItemEventArgs(tabItem);
            CallHandle(OnRenameItem, args);
            if (tabItem is SaveableDragTabItem item)
            {
                item.FullName = item.Header.ToString();
                Weldalio.Sdk.WeldalioBratenor.Current.SendActionNew(
                    29848, Weldalio.Sdk.WeldalioBratenor.NoneKey, Weldalio.Sdk.WeldalioBratenor.LeftButtonDown, "重命名", item.FullName??"");
                SaveSerializedData();
            }
        }

        private void SaveableDragTabWrapping_OnItemMoved(TabItem tabItem)
        {
            var args = new DragTabItemEventArgs(tabItem);
            CallHandle(OnItemMoved, args);
            if (tabItem is SaveableDragTabItem)
                SaveSerializedData();
        }

        private void SaveableDragTabWrapping_OnResetItem(TabItem tabItem)
        {
            var args = new DragTabItemEventArgs(tabItem);
            // A reset only raises the event; nothing is saved here.
            CallHandle(OnResetItem, args);
        }

        /// <summary>
        /// Runs handlers in subscription order and stops after the first one that leaves Handled
        /// false, so a handler must set Handled to true for the next to run. A null event does
        /// nothing.
        /// </summary>
        private void CallHandle(EventHandler<DragTabItemEventArgs> handles, DragTabItemEventArgs args)
        {
            if (handles == null)
                return;

            var invocationList = handles.GetInvocationList();
            foreach (var handler in invocationList)
            {
                ((EventHandler<DragTabItemEventArgs>) handler)(this, args);
                if (!args.Handled)
                    break;
            }
        }

    }
}
