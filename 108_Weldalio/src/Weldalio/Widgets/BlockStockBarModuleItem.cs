/*
 * Builds one selectable sector entry for the block stock bar and keeps its average-change text in
 * step with a constituent stock source. The constructor hooks the tag's Checked event and builds
 * the layout, and NeedPercentRequest and ShowDropDownButton then reveal the optional parts. Once
 * Set_BlockPercentImpl attaches a source, each average update is passed to the UI thread, coloured
 * and formatted. Checking the tag raises BlockSelectionChanged with an Add command for the tag's
 * Block, and DragControl supplies a stand-alone copy of the entry for dragging.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Toolbar entry for one sector: name, optional average change with a split line, optional
    /// drop-down button. The whole entry is a WeldalioTag built in CreateLayout.
    /// </summary>
    public class BlockStockBarModuleItem : UserControl, IBolockStockChangeable, IDragMoveAble, IBlockStockPercentSettable
    {
        private StackPanel _outterPanel;
        readonly TextBlock _txtBlockName;
        readonly Rectangle _splitLine;
        readonly TextBlock _txtPercent;
        private TransparentButton _btnDropDwon;
        public readonly WeldalioTag BlockButton;
        private bool needPercentRequest;
        /// <summary>
        /// Holds only the first non-null source passed in, so its average handler is subscribed
        /// once.
        /// </summary>
        private IConstituentStock blockStockPercent { get; set; }

        /// <summary>
        /// The entry is its tag: checking the tag (a click, or the bar's drag behaviour on a release
        /// without a move) selects its block.
        /// </summary>
        public BlockStockBarModuleItem()
        {
            _outterPanel = new StackPanel();
            _txtBlockName = new TextBlock();
            _splitLine = new Rectangle();
            _txtPercent = new TextBlock();
            _btnDropDwon = new TransparentButton();
            BlockButton = new WeldalioTag();
            // Subscribed before CreateLayout sets IsChecked to false, so that assignment cannot
            // raise a selection.
            BlockButton.Checked += OnBlockTagClick;
            Content = CreateLayout();
        }

        public bool ShowDropDownButton
        {
            get
            {
                // IsVisible is false until the button is actually shown in a loaded tree, so this
                // can read false even after the setter made it Visible.
                return _btnDropDwon.IsVisible;
            }
            set
            {
                _btnDropDwon.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public event EventHandler DropDownClick;

        private FrameworkElement CreateLayout()
        {
            _splitLine.VerticalAlignment = VerticalAlignment.Stretch;
            _splitLine.Width = 1;
            _splitLine.Margin = new Thickness(2);
            _splitLine.Visibility = Visibility.Collapsed;
            // A resource reference, so the line's stroke follows the L2 brush if the theme
            // resources change.
            _splitLine.SetResourceReference(Rectangle.StrokeProperty, BrushKeys.L2);

            // Placeholder until the first average arrives; MinWidth keeps the entry from resizing
            // as the values change.
            _txtPercent.Text = "--";
            _txtPercent.TextAlignment = TextAlignment.Center;
            _txtPercent.MinWidth = 45;
            _txtPercent.Visibility = Visibility.Collapsed;
            
            BlockButton.Name = "WatchRadio";
            BlockButton.IsChecked = false;
            BlockButton.Margin = new Thickness(5, 0, 5, 0);
            
            // The icon is shown only when ShowDropDownButton is set, since the button starts
            // collapsed.
            WeldalioIcon up = new WeldalioIcon("DrawingGroup.Evenodd");
            up.SizePattern = IconSizePattern.Form;
            _btnDropDwon.Content = up;
            _btnDropDwon.Visibility = Visibility.Collapsed;
            _btnDropDwon.Click += OnDropDwonClick;

            _outterPanel.Orientation = Orientation.Horizontal;
            _outterPanel.Children.Add(_txtBlockName);
            _outterPanel.Children.Add(_splitLine);
            _outterPanel.Children.Add(_txtPercent);
            _outterPanel.Children.Add(_btnDropDwon);
            BlockButton.Content = _outterPanel;

            return BlockButton;
        }

        /// <summary>
        /// Puts the icon on the tag itself rather than in the inner panel, docked at the given
        /// side.
        /// </summary>
        public void AddIcon(string iconName, Dock dock)
        {
            this.BlockButton.IconGeometry = iconName;
            this.BlockButton.IconDockKey = dock;
        }

        public void SetBlockNameKey(string strKey)
        {
            this._txtBlockName.set_ui_text(strKey);
        }        

        private void OnDropDwonClick(object sender, RoutedEventArgs e)
        {
            DropDownClick?.Invoke(this, EventArgs.Empty);
        }

        public bool IsCanDrag(MouseButtonEventArgs e)
        {
            // Entries that show a drop-down button cannot be dragged, so a press on them is left
            // to the button.
            return !this.ShowDropDownButton;
        }


        public void Set_BlockPercentImpl(IConstituentStock blockpercenimpl)
        {
            // Later calls, and calls with null, are ignored; a source cannot be replaced once set.
            if (blockStockPercent == null && blockpercenimpl != null)
            {
                blockStockPercent = blockpercenimpl;
                blockStockPercent.UpdateAvgHandle += (double percentage) =>
                {
                    UpdateStargePercent(percentage);
                };
            }
        }

        private void UpdateStargePercent(double percent)
        {
            // Invoke with Send priority runs the update synchronously on the UI thread, so the
            // source may raise its handler from any thread.
            Dispatcher.Invoke(() =>
            {
                // Values within one millionth of zero count as unchanged and use the neutral
                // colour.
                if (percent > -1E-06 && percent < 1E-06)
                {
                    this._txtPercent.SetForegroundKey(BrushKeys.C2);
                }
                else
                {
                    if (percent > 0)
                    {
                        this._txtPercent.SetForegroundKey(BrushKeys.DataRise);
                    }
                    else
                    {
                        this._txtPercent.SetForegroundKey(BrushKeys.DataFall);
                    }
                }

                // Checked after the colouring: the sentinel is negative and would otherwise keep
                // the fall colour.
                if (percent == -99999)
                {
                    this._txtPercent.SetForegroundKey(BrushKeys.C2);
                    this._txtPercent.Text = "--";
                    return;
                }

                // For example 0.0123 gives rise colour and "+" followed by 1.23 in the culture's
                // percent pattern; negatives keep their own minus sign.
                this._txtPercent.Text = percent > 0 ? "+" + percent.ToString("P") : percent.ToString("P");
            }, DispatcherPriority.Send);
        }

        public FrameworkElement DragControl
        {
            get
            {
                // Each read builds a new entry with the same block, size and texts for use as the
                // drag visual; its percent text stays collapsed because NeedPercentRequest is left
                // false there.
                return new BlockStockBarModuleItem()
                {
                    BlockStockId = BlockStockId,
                    Height = ActualHeight,
                    Width = ActualWidth,
                    _txtBlockName = { Text = _txtBlockName.Text },
                    _txtPercent = { Text = _txtPercent.Text }
                };
            }
        }

        public bool dragable { get; set; }

        public bool NeedPercentRequest
        {
            get
            {
                return needPercentRequest;
            }

            set
            {
                // The percent text and split line are always shown or hidden together.
                needPercentRequest = value;
                if (needPercentRequest)
                {
                    _txtPercent.Visibility = Visibility.Visible;
                    _splitLine.Visibility = Visibility.Visible;
                }
                else
                {
                    _txtPercent.Visibility = Visibility.Collapsed;
                    _splitLine.Visibility = Visibility.Collapsed;
                }
            }
        }
        string _blockName;
        public string BlockName
        {
            get
            {
                return _blockName;
            }

            set
            {
                _blockName = value;
                // Only the shown name changes here; SetBlockNameKey sets the same text block from
                // a key instead.
                _txtBlockName.Text = _blockName;
            }
        }
        internal Weldalio.Core.Block BlockStockId;        
        public event BarEventHandler BlockSelectionChanged;

        private void OnBlockTagClick(object sender, RoutedEventArgs e)
        {
            // The Block is read from the tag's Tag, not from BlockStockId; with no Block there,
            // checking the tag raises nothing.
            Weldalio.Core.Block tag = (sender as WeldalioTag).Tag as Weldalio.Core.Block;
            if (tag != null)
            {
                FavoriteEventArgs favoriteEventArgs = new FavoriteEventArgs();
                // Every selection is reported as an Add command for that block.
                favoriteEventArgs.type = FavoriteCommand.Add;
                favoriteEventArgs.block = tag;
                if (BlockSelectionChanged != null)
                {
                    this.BlockSelectionChanged(this, favoriteEventArgs);
                }
            }
        }
    }
}
