/*
 * Shows a stock's sticky notes as a WPF control, with a bottom bar to add a note, save, edit a
 * short title and pick a label colour. The view model's Notes collection drives the list: Add
 * events create item views, Remove events drop the matching view, and Reset clears the panel. On
 * save, the title and each modified visible note are checked for content security first. A failed
 * check shows a warning tip and stops the save before that part is written. Focus goes to the
 * caret at the end of the last note, with a one-second delay when the IsFirstLoaded flag turns
 * true, and Ctrl+S and Escape are handled at preview level.
 */
using Weldalio.LayoutManager;
using Weldalio.LayoutManager.Interface;
using Weldalio.Sdk.ContentSecurity;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Plugins;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;


namespace Weldalio.Plugins;

public class StockNoteContentView : UserControl
{
    /// <summary>
    /// Null until DataContext is a StockNoteViewModel, so every handler checks it before use.
    /// </summary>
    public StockNoteViewModel? ViewModel => DataContext as StockNoteViewModel;

    /// <summary>
    /// Starts as BadSecurity, so DataContextChanged pushes nothing into a new view model until a
    /// real security has been assigned.
    /// </summary>
    private Core.Security _curSecurity = Core.Security.BadSecurity;

    public Core.Security Security
    {
        get => _curSecurity;
        // The value is kept locally as well, because the view model may be attached later, and
        // DataContextChanged then hands it the stored security.
        set
        {
            _curSecurity = value;
            if (ViewModel != null) //VM可能延迟赋值
            {
                ViewModel.Security = value;
            }
        }
    }

    private readonly DockPanel _notesPanel = new() { LastChildFill = true };
    private WeldalioStatisticsTextBox _txtDescription;
    private Button _newNoteButton;
    private Button _saveNoteButton;
    private DockPanel _mainConfirmPanel;
    private DockPanel _titlePanel = new DockPanel();
    private bool _isSaving;

    public StockNoteContentView()
    {
        DataContextChanged += (s, e) =>
        {
            // Detaching from the old view model stops its collection from adding views to this
            // panel after a swap.
            if (e.OldValue is StockNoteViewModel oldVm)
            {
                oldVm.Notes.CollectionChanged -= SubscribeNotesCollectionChanged;
            }
            if (e.NewValue is StockNoteViewModel vm)
            {
                if (!Core.Security.IsNullOrBad(_curSecurity))
                {
                    vm.Security = _curSecurity;
                }
                // Removing before adding keeps exactly one subscription if the same view model is
                // assigned again.
                vm.Notes.CollectionChanged -= SubscribeNotesCollectionChanged;
                vm.Notes.CollectionChanged += SubscribeNotesCollectionChanged;
            }
        };
        
        Focusable = false;
        PreviewKeyDown += OnPreviewKeyDown;
        BuildUI();
    }

    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Modifiers must equal Control exactly, so Ctrl+Shift+S is not treated as save; Ctrl+S
        // runs the same path as the Save button.
        if (e.Key == Key.S && Keyboard.Modifiers == ModifierKeys.Control)
        {
            OnSaveClicked(this, new RoutedEventArgs());
            e.Handled = true;
        }
        if (e.Key == Key.Escape)
        {
            // In the main window Escape is left unhandled; elsewhere it closes the layout of the
            // nearest docking widget ancestor.
            if (Window.GetWindow(this) == Application.Current.MainWindow)
                return;
            // 关闭联动图窗口
            var dockingWidget = this.FindVisualParents<IDockingWidget>().FirstOrDefault();
            dockingWidget?.DockingLayout?.Close();
            e.Handled = true;
        }
    }

    /// <summary>
    /// The note view DoFocus targets. The Add handler sets it, deleting clears it, and DoFocus
    /// falls back to the panel's last child when it is null.
    /// </summary>
    private StockNoteItemView lastItem;
    private void BuildUI()
    {
        var notesScroll = new ScrollViewer
        {
            Content = _notesPanel,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        var grid = new Grid();
        grid.SetBackgroundKey(BrushKeys.F2);
        // Two rows: a star-sized notes area above a fixed 50-pixel button bar.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Pixel) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });

        var buttonPanel = BuildConfirmPanel();

        // Tag carries the view model's IsFirstLoaded flag; the descriptor watcher below calls
        // OnContentChanged whenever the binding changes it.
        _notesPanel.SetBinding(TagProperty, new Binding("IsFirstLoaded") { Mode = BindingMode.TwoWay });
        DependencyPropertyDescriptor.FromProperty(TagProperty, typeof(DockPanel)).AddValueChanged(_notesPanel, OnContentChanged);

        DockPanel.SetDock(buttonPanel, Dock.Bottom);
        DockPanel.SetDock(notesScroll, Dock.Top);
        Grid.SetColumn(notesScroll, 0);
        Grid.SetColumn(buttonPanel, 0);
        Grid.SetRow(notesScroll, 0);
        Grid.SetRow(buttonPanel, 1);
        
        grid.Children.Add(notesScroll);
        grid.Children.Add(buttonPanel);

        Content = grid;
    }
    
    private DockPanel BuildConfirmPanel()
    {
        // LastChildFill is false, so the title panel docked right keeps its own width instead of
        // stretching over the buttons.
        _mainConfirmPanel = new DockPanel
        {
            LastChildFill = false,
            Height = 40,
            VerticalAlignment = VerticalAlignment.Center,
        };

        _newNoteButton = new WeldalioSecondaryButton
        {
            Margin = new Thickness(5),
            MinWidth = 60,
            Content = "新建",
        };
        _newNoteButton.Click += OnNewNoteClicked;

        _saveNoteButton = new WeldalioSecondaryButton
        {
            Margin = new Thickness(5),
            MinWidth = 60,
            Content = "保存",
        };
        _saveNoteButton.Click += OnSaveClicked;
        
        var titleLabel = new Label
        {
            VerticalAlignment = VerticalAlignment.Center
        };
        ContentControlExtension.SetContentKey(titleLabel, "Charting.MyNotes.TipTextMark");

        // MaxLength 8 caps the title at eight characters, matching the preview text key.
        _txtDescription = new WeldalioStatisticsTextBox()
        {
            MaxLength = 8,
            Width = 160,
            Margin = new Thickness(0, 0, 10, 0),
            PreviewTextKey = "Common.MaxEightChar"
        };
        // PropertyChanged trigger sends every keystroke to the view model's Title, not only on
        // focus loss.
        _txtDescription.SetBinding(TextBox.TextProperty, new Binding("Title") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });


        // Colour flows both ways: Tag is bound one-way from LabelColor and OnColorChanged copies
        // it into BrushKey, while a user pick raises BrushKeyChangedEvent, which writes
        // LabelColor. Cyan6 is only the value shown before the binding resolves.
        var selectColorControl = new ColorOnlyButton() { Tag = BrushKeys.Cyan6, BrushKey = BrushKeys.Cyan6, Margin = new Thickness(0, 0, 8, 0) };
        selectColorControl.BrushKeyChangedEvent += SelectColorControl_BrushKeyChanged;
        selectColorControl.SetBinding(TagProperty, new Binding("LabelColor") { Mode = BindingMode.OneWay });
        var colorDescriptor = DependencyPropertyDescriptor.FromProperty(TagProperty, typeof(ColorOnlyButton));
        colorDescriptor.AddValueChanged(selectColorControl, OnColorChanged);

        DockPanel.SetDock(_newNoteButton, Dock.Left);
        DockPanel.SetDock(_saveNoteButton, Dock.Left);
        DockPanel.SetDock(_txtDescription, Dock.Right);
        DockPanel.SetDock(titleLabel, Dock.Right);
        DockPanel.SetDock(selectColorControl, Dock.Right);

        _mainConfirmPanel.Children.Add(_newNoteButton);
        _mainConfirmPanel.Children.Add(_saveNoteButton);
        _titlePanel.Children.Add(selectColorControl);
        _titlePanel.Children.Add(_txtDescription);
        _titlePanel.Children.Add(titleLabel);
        _mainConfirmPanel.AddChild(_titlePanel, Dock.Right);
        var widthDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(DockPanel));
        widthDescriptor.AddValueChanged(_mainConfirmPanel, OnWidthChanged);
        // Unloaded removes both watchers, so Loaded adds them back. Removing first keeps one
        // registration on the first load, and the direct calls apply the current width and colour
        // at once.
        Loaded += (s, e) =>
        {
            widthDescriptor.RemoveValueChanged(_mainConfirmPanel, OnWidthChanged);
            widthDescriptor.AddValueChanged(_mainConfirmPanel, OnWidthChanged);
            OnWidthChanged(_mainConfirmPanel, EventArgs.Empty);
            colorDescriptor.RemoveValueChanged(selectColorControl, OnColorChanged);
            colorDescriptor.AddValueChanged(selectColorControl, OnColorChanged);
            OnColorChanged(selectColorControl, EventArgs.Empty);
        };
        Unloaded += (s, e) =>
        {
            widthDescriptor.RemoveValueChanged(_mainConfirmPanel, OnWidthChanged);
            colorDescriptor.RemoveValueChanged(selectColorControl, OnColorChanged);
        };
        return _mainConfirmPanel;
    }

    private void OnWidthChanged(object? sender, EventArgs e)
    {
        if (sender is not DockPanel dockPanel)
        {
            return;
        }

        // Hidden rather than Collapsed keeps the title panel's space. For example, a bar 300
        // pixels wide hides it, and one 400 wide shows it.
        _titlePanel.Visibility = dockPanel.ActualWidth < 350 ? Visibility.Hidden : Visibility.Visible;
    }
    
    /// <summary>
    /// Async void because it awaits inside a property-change callback. It acts only in a floating
    /// window and only once, when the bound flag becomes true.
    /// </summary>
    private async void OnContentChanged(object? sender, EventArgs e)
    {
        if (sender is DockPanel dockPanel)
        {
            if (Window.GetWindow(this) == Application.Current.MainWindow)
            {
                return;
            }

            if (dockPanel.Tag is bool flag && flag)
            {
                // After the one-second wait, focus is set first. Then the watcher is detached
                // before Tag is reset, so the reset cannot re-enter this handler.
                await Task.Delay(1000);
                DoFocus();
                DependencyPropertyDescriptor.FromProperty(TagProperty, typeof(DockPanel)).RemoveValueChanged(_notesPanel, OnContentChanged);
                _notesPanel.SetValue(TagProperty, DependencyProperty.UnsetValue);
            }
        }
    }

    private void OnColorChanged(object? sender, EventArgs e)
    {
        if(sender is not ColorOnlyButton colorButton)
        {
            return;
        }
        if(colorButton.Tag is string tag)
        {
            colorButton.BrushKey = tag;
        }
    }

    private void SelectColorControl_BrushKeyChanged(ColorOnlyButton button, string? brushKey)
    {
        if (brushKey != null && ViewModel != null)
        {
            ViewModel.LabelColor = brushKey;
        }
    }

    public void DoFocus()
    {
        // With no note views there is nothing to focus.
        if (_notesPanel.Children.Count <= 0)
        {
            return;
        }

        if (lastItem == null && _notesPanel.Children.Count >= 1)
        {
            lastItem = _notesPanel.Children[_notesPanel.Children.Count - 1] as StockNoteItemView;
        }

        var item = lastItem;
        // Queued at Background priority so it runs after higher-priority dispatcher work, such as
        // layout of a view that was just added. The item is captured locally so a later change to
        // lastItem does not redirect it.
        Dispatcher.InvokeAsync(() =>
        {
            if (item == null || item.NoteBox == null) return;
            item.NoteBox.Focusable = true;
            item.NoteBox.Focus();
            // Puts the caret after the last character. A 12-character note gets caret 12, and null
            // text gives 0.
            item.NoteBox.CaretIndex = item.NoteBox.Text?.Length ?? 0;
        }, DispatcherPriority.Background);
    }

    /// <summary>
    /// Keeps _notesPanel in step with Notes. Replace and Move actions are ignored.
    /// </summary>
    private void SubscribeNotesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
        {
            foreach (StockNoteItem noteItem in e.NewItems)
            {
                if (noteItem != null)
                {
                    var newItem = CreateNoteItemView(noteItem);
                    // Overwrites the StickyNote tag set in CreateNoteItemView with the view model.
                    newItem.Tag = ViewModel;
                    _notesPanel.AddChild(newItem, Dock.Bottom);
                    // After a multi-item Add, the last added view becomes the focus target.
                    lastItem = newItem;
                }
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
        {
            foreach (StockNoteItem noteItem in e.OldItems)
            {
                if (noteItem != null)
                {
                    // Views are matched to removed notes by DataContext reference.
                    var viewToRemove = _notesPanel.Children.OfType<StockNoteItemView>()
                        .FirstOrDefault(v => v.DataContext == noteItem);

                    if (viewToRemove != null)
                    {
                        _notesPanel.Children.Remove(viewToRemove);
                    }
                }
            }
        }
        else if(e.Action == NotifyCollectionChangedAction.Reset)
        {
            _notesPanel.Children.Clear();
        }
    }

    private StockNoteItemView CreateNoteItemView(StockNoteItem item)
    {
        var newItem = new StockNoteItemView
        {
            DataContext = item,
            MinHeight = 32,
            Tag = item.StickyNote
        };

        newItem.NoteBox.GotKeyboardFocus += (sender, e) =>
        {
            // Only in global mode does focusing a note switch the view model's Security to that
            // note's own security code.
            if (ViewModel == null || item == null || !ViewModel.GeneralSettings.IsGlobalMode) return;
            ViewModel.Security = item.SecurityCode;
        };
        
        newItem.OnDeleteAction += NewItemOnOnDeleteAction;
        
        return newItem;
    }

    /// <summary>
    /// Removes the view straight from the panel and unhooks its delete handler. Clearing lastItem
    /// lets DoFocus fall back to whichever note is now last.
    /// </summary>
    private void NewItemOnOnDeleteAction(object sender, MouseButtonEventArgs e)
    {
        if(sender is not StockNoteItemView itemView)
        {
            return;
        }
        lastItem = null;
        itemView.OnDeleteAction -= NewItemOnOnDeleteAction;
        _notesPanel.Children.Remove(itemView);
        DoFocus();
    }

    private void OnNewNoteClicked(object sender, RoutedEventArgs e)
    {
        if (ViewModel == null)
        {
            return;
        }
        
        // DoFocus then targets lastItem, which the collection handler updates whenever this raises
        // an Add on Notes.
        ViewModel.AddNewNoteToList();
        DoFocus();
    }

    private async void OnSaveClicked(object sender, RoutedEventArgs e)
    {
        if (ViewModel == null)
        {
            return;
        }
        
        // Saving is skipped when neither notes nor title report changes, so Ctrl+S on an unchanged
        // view shows no tip.
        if (!ViewModel.HasModifiedNotes && !ViewModel.IsTitleModified)
        {
            return;
        }
        
        var saveSuccess = await SaveNotesWithSecurityCheckAsync(Security);
        if (saveSuccess)
        {
            // The success tip appears only when the save path returns true.
            ShowTip(this, Languages.GetCurrentLanguageText("便签已保存"));
        }
    }

    private async Task<bool> SaveNotesWithSecurityCheckAsync(Core.Security security)
    {
        // _isSaving blocks a second save, for example Ctrl+S pressed while validation is still
        // awaiting, and such a call returns false.
        if (_isSaving || ViewModel == null) return false;
        _isSaving = true;
        var saveSuccess = false;
        try
        {
            // 本地便签标题未通过时
            if (ViewModel.IsTitleModified)
            {
                if (!await ContentSecurityTipAsync(SecurityAppId.StickyNoteTextMarker, _txtDescription.Text, _txtDescription, new(0, 4), DirectionType.Bottom))
                {
                    //校验不通过
                    _txtDescription.Focus();
                    _txtDescription.CaretIndex = _txtDescription.Text?.Length ?? 0;
                    Logger.Error($"stocknote title error SaveNotesWithSecurityCheckAsync {this.Security}{_txtDescription.Text}");
                    return saveSuccess;
                }

                // The title is saved before any note is checked. If a note then fails, the method
                // still returns true because the title was written.
                ViewModel.SaveTitle(security);
                saveSuccess = true;
            }

            if (!ViewModel.HasModifiedNotes)
                return saveSuccess;
            
            // Walks the panel's views rather than Notes, so only visible views with modified,
            // non-empty content are validated. The first failure focuses that note and stops
            // before any note is saved.
            var modifiedItemViews = _notesPanel.Children.GetEnumerator();
            while (modifiedItemViews.MoveNext())
            {
                if (modifiedItemViews.Current is not StockNoteItemView itemView || !itemView.IsVisible) continue;
                if (itemView.DataContext is not StockNoteItem noteItem || !noteItem.IsModified || string.IsNullOrEmpty(noteItem.Content))
                {
                    continue;
                }

                // The text sent for checking is the note content followed by its title.
                var title = noteItem.Content + noteItem.Title;
                var result = await ContentSecurityTipAsync(SecurityAppId.StickyNoteTextMarker, title, itemView.NoteBox, new(0, 4), DirectionType.Bottom);
                //内容校验不通过
                if (!result)
                {
                    itemView.NoteBox.Focus();
                    itemView.NoteBox.CaretIndex = itemView.NoteBox.Text?.Length ?? 0;
                    Logger.Error($"stocknote content error SaveNotesWithSecurityCheckAsync {this.Security}{noteItem.Title}");
                    return saveSuccess;
                }
            }

            // In global mode, each distinct security code among modified notes gets one SaveNotes
            // call, and null or bad codes are skipped. For example, three modified notes on two
            // codes give two calls.
            if (ViewModel.GeneralSettings.IsGlobalMode)
            {
                var allSecurities = ViewModel.Notes
                    .Where(it => it.IsModified)
                    .ToList()
                    .Select(it => it.SecurityCode)
                    .ToHashSet();
                if (allSecurities != null)
                {
                    foreach (var s in allSecurities)
                    {
                        if (!Core.Security.IsNullOrBad(s))
                        {
                            ViewModel.SaveNotes(s);
                        }
                    }
                }
            }
            else
            {
                // Outside global mode, everything is saved under the security passed in, which
                // OnSaveClicked takes from the Security property.
                ViewModel.SaveNotes(security);
            }

            saveSuccess = true;
            
            // If the list ends up empty after saving, a blank note is added and focused so the
            // panel always offers an input.
            if (ViewModel.Notes.Count <= 0)
            {
                ViewModel.AddNewNoteToList();
                DoFocus();
            }
        }
        finally
        {
            // Runs on early returns and exceptions too, so a failed save never leaves further
            // saves blocked.
            _isSaving = false;
        }
        return saveSuccess;
    }
    
    public async Task<bool> ContentSecurityTipAsync(
        SecurityAppId appId,
        string content,
        FrameworkElement frameworkElement,
        (double H, double V)? offset = null, DirectionType directionType = DirectionType.Bottom,
        BubbleCloseType bubbleCloseType = BubbleCloseType.Delay,
        bool isTopMost = false,
        bool isShowMainWindow = false
        )
    {

        // Returns true only for Success. Fail shows the non-compliance text, and any other result
        // shows the general error text.
        var res = await ContentSecurityValidate.ValidateContentAsync(appId, content);
        if (res != ContentSecurityResult.Success)
        {
            MildTip tip = new(frameworkElement);
            tip.DirectionType = directionType;
            tip.TextKey = res == ContentSecurityResult.Fail ? "Danmaku.NoCompliance" : "ContentSecurity.ErrorTip";
            tip.TipTypeKey = TipIconType.Warn;
            tip.CloseType = bubbleCloseType;
            tip.Offset = (0, 2);

            // The tip is owned by the floating layout window of the nearest docking widget, or by
            // the main window when there is none, so it shows over the window holding the control.
            var dockingWidget = this.get_nearest_parent_with_type<IDockingWidget>();
            var tipWindow = Application.Current.MainWindow;
            if (dockingWidget is not null)
            {
                var parentWindow = dockingWidget.GetFloatLayoutParentWindow();
                tipWindow = parentWindow;
            }
            tip.TipOwnerWindow = tipWindow;
            tip.Topmost = isTopMost;
            tip.OpenTip();
            return false;
        }

        return true;
    }

    
    
    
    /// <summary>
    /// Shows a success tip above the element that closes after the given duration, with the owner
    /// window chosen the same way as in ContentSecurityTipAsync.
    /// </summary>
    private void ShowTip(FrameworkElement element, string text, string iconKey = "DrawingGroup.SuccessTip", int duration = 3)
    {
        MildTip tip = new(element);
        tip.Text = text;
        tip.Offset = (0, 2);
        tip.IconGeometryKey = iconKey;
        tip.OperationButton = null;
        tip.CornerRadius = new(2);
        tip.BorderThickness = new(1);
        tip.AutoCloseDuration = duration;
        tip.DirectionType = DirectionType.Top;
        var dockingWidget = this.get_nearest_parent_with_type<IDockingWidget>();
        var tipWindow = Application.Current.MainWindow;
        if (dockingWidget is not null)
        {
            var parentWindow = dockingWidget.GetFloatLayoutParentWindow();
            tipWindow = parentWindow;
        }
        tip.TipOwnerWindow = tipWindow;
        tip.OpenTip();
    }
    
}
