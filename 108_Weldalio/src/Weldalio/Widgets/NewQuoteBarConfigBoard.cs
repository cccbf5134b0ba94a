using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Brushes = System.Windows.Media.Brushes;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The bottom index bar's settings board in the form the status bar (NewStatusBarWidget) uses: the status bar
    /// builds the dialog window, its buttons and the saving, and fills the board with drag tags; the board gives the
    /// chosen-index panel (top) and the search box with the common-index panel (middle), and keeps the choice.
    /// NewQuoteBarConfigBoard.xaml.cs is the older self-contained
    /// dialog. An index found by the search is a network index (Default -1): the board tells the status bar through
    /// AddNetModel/RemoveNetModel, which edit its cached collection.
    /// </summary>
    public class NewQuoteBarConfigBoard
    {
        /// <summary>At most five indices on the bar, as the older board.</summary>
        private const int MaxSelectedCount = 5;

        private readonly WrapBehaviors wrapBehaviors = new WrapBehaviors();
        private readonly WrapPanel selectedPanel = new WrapPanel();
        private readonly WrapPanel unselectedPanel = new WrapPanel { Margin = new Thickness(0, 4, 0, 0) };
        private readonly Label selectTipLabel = new Label { Margin = new Thickness(8, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, Height = 28 };
        private readonly TextBox inputText = new TextBox { Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center, Height = 30, Width = 300 };
        private readonly ListBox searchResultListBox = new ListBox { Width = 300, MaxHeight = 160, BorderThickness = new Thickness(1) };
        private readonly Popup searchResultPopup = new Popup { Placement = PlacementMode.Bottom, StaysOpen = false };
        private UIElement middleLayout;

        public event Action<QuoteBarDataModel> AddNetModel;
        public event Action<QuoteBarDataModel> RemoveNetModel;

        public NewQuoteBarConfigBoard()
        {
            // A reorder by dragging in the chosen panel marks the board changed, as a click does.
            Interaction.GetBehaviors(selectedPanel).Add(wrapBehaviors);
            searchResultPopup.PlacementTarget = inputText;
            searchResultPopup.Child = searchResultListBox;
            inputText.TextChanged += (s, e) => Search(inputText.Text);
            inputText.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    AddSearchResult(searchResultListBox.SelectedItem as StatusBoardElfItem);
                    e.Handled = true;
                }
            };
            searchResultListBox.MouseDoubleClick += (s, e) => AddSearchResult(searchResultListBox.SelectedItem as StatusBoardElfItem);
        }

        /// <summary>Set by any add, remove or reorder; the status bar sets it on a reset and saves only when it is set.</summary>
        public bool isChanged
        {
            get => wrapBehaviors.isChanged;
            set => wrapBehaviors.isChanged = value;
        }

        public int SelectCount => selectedPanel.Children.Count;

        /// <summary>The chosen indices' tags in their bar order.</summary>
        public IEnumerable<WeldalioDragTag> selectedList => selectedPanel.Children.OfType<WeldalioDragTag>();

        /// <summary>The common indices' tags; a chosen one stays there collapsed, so a tag's place is its model's Default.</summary>
        public IEnumerable<WeldalioDragTag> unSelectedList => unselectedPanel.Children.OfType<WeldalioDragTag>();

        public UIElement makeTopLayout()
        {
            var stackPanel = new StackPanel { Orientation = Orientation.Vertical };
            stackPanel.Children.Add(selectTipLabel);
            stackPanel.Children.Add(selectedPanel);
            stackPanel.SetBackgroundKey(BrushKeys.F1);
            var border = new Border { BorderThickness = new Thickness(1), Child = stackPanel };
            border.SetBorderBrushKey(BrushKeys.L2);
            return border;
        }

        public UIElement makeMiddleLayout(string title)
        {
            var label = new Label { Margin = new Thickness(8, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, Height = 28, Content = Languages.GetCurrentLanguageText(title) };
            var stackPanel = new StackPanel { Orientation = Orientation.Vertical };
            stackPanel.Children.Add(inputText);
            stackPanel.Children.Add(label);
            stackPanel.Children.Add(unselectedPanel);
            stackPanel.SetBackgroundKey(BrushKeys.F1);
            var border = new Border { BorderThickness = new Thickness(1), Child = stackPanel };
            border.SetBorderBrushKey(BrushKeys.L2);
            middleLayout = border;
            return border;
        }

        /// <summary>
        /// Fills the chosen panel with the checked tags (left) and the common panel with the others (right), as the
        /// status bar made them; called again on a reset.
        /// </summary>
        public void InitItemData(List<WeldalioDragTag> left, List<WeldalioDragTag> right)
        {
            selectedPanel.Children.Clear();
            unselectedPanel.Children.Clear();
            foreach (var tag in right)
            {
                tag.OnItemClick = OnItemClick;
                unselectedPanel.Children.Add(tag);
            }
            foreach (var tag in left)
            {
                tag.OnItemClick = OnItemClick;
                selectedPanel.Children.Add(tag);
            }
            selectTipLabel.Content = TipString();
        }

        /// <summary>
        /// Add puts a checked copy of the index on the bar (refused at five) and hides a common index's own tag; Delete
        /// takes it off and shows the common tag again. A network index is added to or removed from the status bar's
        /// collection instead.
        /// </summary>
        private void OnItemClick(object value, ActionType type)
        {
            searchResultPopup.IsOpen = false;
            if (!(value is QuoteBarDataModel model))
            {
                return;
            }
            if (type == ActionType.Add)
            {
                if (SelectCount >= MaxSelectedCount)
                {
                    TippBox.Show("", Languages.GetCurrentLanguageText("添加已达上限", false), middleLayout, PlacementMode.Center, 2);
                    return;
                }
                if (model.Default == StatusXmlManager.NetWorkDefault)
                {
                    AddNetModel?.Invoke(model);
                }
                else
                {
                    unselectedPanel.Children[model.Default].Visibility = Visibility.Collapsed;
                }
                var tag = new WeldalioDragTag(model) { Margin = new Thickness(0, 8, 8, 0), Width = 90, HasChecked = true, OnItemClick = OnItemClick };
                selectedPanel.Children.Add(tag);
            }
            else
            {
                var tag = selectedList.FirstOrDefault(it => it.model == model);
                if (tag != null)
                {
                    selectedPanel.Children.Remove(tag);
                }
                if (model.Default == StatusXmlManager.NetWorkDefault)
                {
                    RemoveNetModel?.Invoke(model);
                }
                else
                {
                    unselectedPanel.Children[model.Default].Visibility = Visibility.Visible;
                }
            }
            selectTipLabel.Content = TipString();
            isChanged = true;
        }

        /// <summary>"已选(n/5):", in red once the bar is full.</summary>
        private string TipString()
        {
            if (SelectCount == MaxSelectedCount)
            {
                selectTipLabel.Foreground = Brushes.Red;
            }
            else
            {
                selectTipLabel.SetForegroundKey(BrushKeys.C2);
            }
            return Languages.GetCurrentLanguageText(string.Format("已选({0}/{1}):", SelectCount, MaxSelectedCount));
        }

        /// <summary>Looks the text up as a code or name; a result already on the bar is shown as added.</summary>
        private async void Search(string text)
        {
            searchResultListBox.Items.Clear();
            if (string.IsNullOrWhiteSpace(text))
            {
                searchResultPopup.IsOpen = false;
                return;
            }
            var reply = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(Languages.GetSimplifiedStr(text)));
            if (text != inputText.Text)
            {
                return;
            }
            searchResultListBox.Items.Clear();
            foreach (var item in reply.data)
            {
                var row = new StatusBoardElfItem
                {
                    codeItem = item,
                    isAdd = selectedList.Any(it => it.model is QuoteBarDataModel bar && bar.Code == item.code && bar.Market == item.market_str),
                };
                row.AddItemEvent += (name, market, code) => AddSearchResult(row);
                searchResultListBox.Items.Add(row);
            }
            searchResultListBox.SelectedIndex = 0;
            searchResultPopup.IsOpen = searchResultListBox.Items.Count > 0;
        }

        /// <summary>
        /// A found index that is a common one is added as that common index (its tag hidden); any other becomes a
        /// network index (Default -1).
        /// </summary>
        private void AddSearchResult(StatusBoardElfItem row)
        {
            if (row == null || row.isAdd)
            {
                return;
            }
            var item = row.codeItem;
            inputText.Text = "";
            var common = unSelectedList.FirstOrDefault(it => it.Visibility == Visibility.Visible && it.model is QuoteBarDataModel bar && bar.Code == item.code && bar.Market == item.market_str);
            var model = common?.model as QuoteBarDataModel ?? new QuoteBarDataModel
            {
                Index = 0,
                Default = StatusXmlManager.NetWorkDefault,
                Name = item.name,
                Market = item.market_str,
                Code = item.code,
            };
            OnItemClick(model, ActionType.Add);
        }
    }
}
