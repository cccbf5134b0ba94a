/*
 * Drives a drop-down category picker that binds to itself: clicking the trigger toggles a popup
 * listing Items, picking a row sets SelectedCategory and closes the popup, and the add-new row
 * switches the popup into an editing state with a text box. Each change of SelectedCategory runs
 * SyncCurrentFlag, which marks the matching item as current and copies its name into SelectedName.
 * Confirming a new name builds an id from the entry prefix and a Guid, adds and selects the item,
 * and registers it as a custom page through the context's IClawEntry interface. Closing the popup
 * cancels any pending add, and popup focus is pushed to its native window with Win32 SetFocus.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System;
using System.ComponentModel;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// PageDirectorySelector.xaml 的交互逻辑
    /// </summary>
    public partial class PageDirectorySelector : UserControl, INotifyPropertyChanged
    {
        #region 依赖属性

        /// <summary>
        /// The default "Favorite" marks nothing unless an item with that UniqueId is in Items; the
        /// change callback keeps the IsCurrent flags and SelectedName in step.
        /// </summary>
        public static readonly DependencyProperty SelectedCategoryProperty = DependencyProperty.Register(
            nameof(SelectedCategory),
            typeof(string),
            typeof(PageDirectorySelector),
            new PropertyMetadata("Favorite", OnSelectedCategoryChanged));

        /// <summary>
        /// Written only by SyncCurrentFlag in this class; the default holds until an item matching
        /// SelectedCategory is found.
        /// </summary>
        public static readonly DependencyProperty SelectedNameProperty = DependencyProperty.Register(
            nameof(SelectedName),
            typeof(string),
            typeof(PageDirectorySelector),
            new PropertyMetadata("自选"));

        public string SelectedCategory
        {
            get => (string)GetValue(SelectedCategoryProperty);
            set => SetValue(SelectedCategoryProperty, value);
        }

        public string SelectedName
        {
            get => (string)GetValue(SelectedNameProperty);
            set => SetValue(SelectedNameProperty, value);
        }

        private static void OnSelectedCategoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PageDirectorySelector control)
                control.SyncCurrentFlag();
        }

        /// <summary>
        /// The property itself has no change notification, and items added or removed later are not
        /// re-synced until SelectedCategory changes again.
        /// </summary>
        public ObservableCollection<CategoryItem> Items { get; set; } = new ObservableCollection<CategoryItem>();

        /// <summary>
        /// Defaults to 4 and is only exposed for binding; ConfirmAddNew accepts names of any
        /// length.
        /// </summary>
        public static readonly DependencyProperty MaxCategoryNameLengthProperty = DependencyProperty.Register(
            nameof(MaxCategoryNameLength),
            typeof(int),
            typeof(PageDirectorySelector),
            new PropertyMetadata(4));

        private string _newCategoryName = string.Empty;

        /// <summary>
        /// Built once per control from theme keys; XAML can reach it because DataContext is this
        /// control.
        /// </summary>
        public Brush HoverColor { get; } = Weldalio.UI.Theme.SolidColorBrushes.MakeOpacityBrush(
            Weldalio.UI.BrushKeys.L5, Weldalio.UI.OpacityKeys.Opacity4);

        public int MaxCategoryNameLength
        {
            get => (int)GetValue(MaxCategoryNameLengthProperty);
            set => SetValue(MaxCategoryNameLengthProperty, value);
        }

        #endregion

        #region P/Invoke

        /// <summary>
        /// Win32 SetFocus, used by OnGotFocus to give keyboard focus to the popup's own window
        /// handle.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr SetFocus(IntPtr hwnd);

        #endregion

        #region 构造

        public PageDirectorySelector()
        {
            InitializeComponent();
            DataContext = this;   // 绑定上下文到自身

            // 初始化命令
            StartAddNewCommand = new LumiRelayCommand(_ => StartAddNew(), null);
            // Confirm is enabled only for a name that is not empty or whitespace; the
            // NewCategoryName setter asks WPF to re-query this.
            ConfirmAddNewCommand = new LumiRelayCommand(_ => ConfirmAddNew(), _ => CanConfirmAddNew());
            CancelAddNewCommand = new LumiRelayCommand(_ => CancelAddNew(), null);
            // A parameter that is not a CategoryItem becomes null, and SelectCategory ignores it.
            SelectCategoryCommand = new LumiRelayCommand(p => SelectCategory(p as CategoryItem), null);

            // Syncs against the initial SelectedCategory; if Items is still empty here it changes
            // nothing and SelectedName keeps its default.
            SyncCurrentFlag();
            // Whenever the popup gets focus, its native window is given Win32 focus so keyboard
            // input goes to the popup.
            CategoryPopup.GotFocus += OnGotFocus;
        }

        #region PopUp 相关

        private bool _isPopupOpen;
        private bool _isAddingNew;

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                _isPopupOpen = value;
                OnPropertyChanged(nameof(IsPopupOpen));
                // Closing the popup by any route, including a row click or a confirm, ends add
                // mode and clears the typed name.
                if (!_isPopupOpen)
                    CancelAddNew();
            }
        }
        public bool IsAddingNew
        {
            get => _isAddingNew;
            set
            {
                _isAddingNew = value;
                OnPropertyChanged(nameof(IsAddingNew));
            }
        }

        public string NewCategoryName
        {
            get => _newCategoryName;
            set
            {
                // Null is stored as empty so Trim in ConfirmAddNew cannot throw. Both the binding
                // and the command are notified.
                _newCategoryName = value ?? string.Empty;
                OnPropertyChanged(nameof(NewCategoryName));
                ((LumiRelayCommand)ConfirmAddNewCommand).RaiseCanExecuteChanged(); // 通知命令状态变化
            }
        }

        // 命令
        public ICommand StartAddNewCommand { get; }
        public ICommand ConfirmAddNewCommand { get; }
        public ICommand CancelAddNewCommand { get; }
        public ICommand SelectCategoryCommand { get; }

        #endregion

        // 初始化时同步 IsCurrent 标记，同时反向更新 SelectedName
        private void SyncCurrentFlag()
        {
            // Every item is visited, so the flag is cleared on all non-matching items; with no
            // match SelectedName keeps its previous value, and with duplicate ids the last match
            // wins.
            foreach (var item in Items)
            {
                item.IsCurrent = item.UniqueId == SelectedCategory;
                if (item.IsCurrent)
                    SelectedName = item.Name;
            }
        }

        private void SelectCategory(CategoryItem item)
        {
            if (item == null) return;

            // WPF runs the change callback only when the value differs, so picking the already
            // current item skips SyncCurrentFlag but still closes the popup.
            SelectedCategory = item.UniqueId;               // 触发依赖属性变化
            IsPopupOpen = false;
        }

        #region 新建项逻辑

        private void StartAddNew()
        {
            // Add mode starts from whatever the text box already holds rather than an empty name.
            NewCategoryName = NameTextBox.Text;
            IsAddingNew = true;
            // Queued at Input priority so focus is set only after the IsAddingNew change has gone
            // through the higher-priority dispatcher work.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                OnGotFocus(null, null);
                NameTextBox.Focus();   // 聚焦到文本框
                NameTextBox.SelectAll();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private bool CanConfirmAddNew() => !string.IsNullOrWhiteSpace(NewCategoryName);

        private void ConfirmAddNew()
        {
            // The trimmed name is stored, so "  Work " becomes "Work"; the empty check covers
            // direct calls that skip CanExecute.
            string name = NewCategoryName.Trim();
            if (string.IsNullOrEmpty(name))
                return;
            var page = Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<Weldalio.Context.IClawEntry>();
            // Dashes become underscores, so the id is the entry prefix followed by 32 hex digits
            // in five underscore-separated groups.
            string uniqueSubfix = System.Guid.NewGuid().ToString().Replace('-', '_');
            var newItem = new CategoryItem(name) { UniqueId = $"{page.ClawEntryPrefix}{uniqueSubfix}" };
            // Added before SelectedCategory is set so the resulting SyncCurrentFlag finds the new
            // item, flags it current and copies its name into SelectedName.
            Items.Add(newItem);
            SelectedCategory = newItem.UniqueId;            // 视为选中新建项
            IsAddingNew = false;
            // Closing the popup runs CancelAddNew and clears NewCategoryName; the name has already
            // been captured in newItem.
            IsPopupOpen = false;

            // Registers the custom page with the same id and name that were just added locally.
            Weldalio.Sdk.WeldalioContextHelper.WeldalioContext.GetInterface<Weldalio.Context.IClawEntry>().AddCustomPage(newItem.UniqueId, newItem.Name);
        }

        private void CancelAddNew()
        {
            IsAddingNew = false;
            NewCategoryName = string.Empty;
        }

        #endregion
        #endregion

        #region 事件处理（XAML 中绑定的简易处理）

        private void TriggerBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsPopupOpen = !IsPopupOpen;
        }

        private void CategoryRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement fe && fe.Tag is CategoryItem cat)
                SelectCategory(cat);
        }

        private void AddNewRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StartAddNew();
        }

        private void NewCategoryTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter confirms only when the name is not blank; Escape leaves add mode but keeps the
            // popup open.
            if (e.Key == Key.Enter && ConfirmAddNewCommand.CanExecute(null))
                ConfirmAddNewCommand.Execute(null);
            else if (e.Key == Key.Escape)
                CancelAddNewCommand.Execute(null);
        }

        private void ConfirmDialog_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the hosting window when it was opened with ShowDialog.
            Window.GetWindow(this).DialogResult = true;
        }

        private void CancelDialog_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = false;
        }
        #endregion

        #region INotifyPropertyChanged

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The popup child lives in its own presentation source; before the popup is shown the
            // source is null and nothing happens.
            var source = (HwndSource)PresentationSource.FromVisual(CategoryPopup.Child);
            if (source != null)
            {
                SetFocus(source.Handle);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// 简易 ICommand 实现。
    /// </summary>
    public class LumiRelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public LumiRelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Without a predicate the command can always execute.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);

        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so any WPF requery, not only
        /// RaiseCanExecuteChanged, makes bound controls call CanExecute again.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>手动触发可执行状态变化</summary>
        public void RaiseCanExecuteChanged()
        {
            // Invalidates every command in the application, not just this one.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
