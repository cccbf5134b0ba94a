/*
 * Builds in code the row view for one stock note: a title line with a timestamp, a security label
 * and a delete icon, above a multi-line text box. Every shown value comes from bindings by
 * property name against the DataContext, which is set from outside. Clicking the delete icon does
 * not remove the note; it hides the bound StockNoteItem, flags it as modified and then tells any
 * subscriber through OnDeleteAction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    public class StockNoteItemView : UserControl
    {
        public Label DeleteButton { get; private set; }
        public WeldalioTextField NoteBox { get; private set; }
        /// <summary>
        /// Public delegate field raised after a delete click has flagged the item; when it is null
        /// the click still hides the item but notifies no one.
        /// </summary>
        public MouseButtonEventHandler OnDeleteAction;

        readonly WeldalioIcon _deleteIcon = new WeldalioIcon("DrawingGroup.Delete");
        readonly TextBlock _titleLabel = new TextBlock { FontSize = Theme.Fonts.Smaller };
        readonly TextBlock _securityLabel = new TextBlock { Padding = new Thickness(0, 4, 0, 0), FontSize = Theme.Fonts.Smaller };

        public StockNoteItemView()
        {
            Margin = new Thickness(0, 1, 0, 0);
            BuildUI();
            // Applied after BuildUI so the whole control, not just the note box, uses the F1
            // background.
            this.SetBackgroundKey(BrushKeys.F1);
        }

        void BuildUI() {
            DeleteButton = new Label {
                Width = 16,
                Height = 16,
                Background = Brushes.Transparent,
                Content = _deleteIcon,
                Margin = new Thickness(0, 4, 8, 0),
            };
            // A Label acts as the button, so the click is handled on MouseDown rather than through
            // a Click event.
            DeleteButton.MouseDown += OnDeleteClicked;

            _titleLabel.SetForegroundKey(BrushKeys.Gray6);
            _titleLabel.Padding = new Thickness(8, 4, 8, 0);
            // These paths resolve against whatever DataContext is assigned later; until then the
            // labels stay empty.
            Binding titleBinding = new Binding("TimeStamp") { Mode = BindingMode.OneWay };
            _titleLabel.SetBinding(TextBlock.TextProperty, titleBinding);

            // 设置名称绑定
            MultiBinding nameBinding = new MultiBinding();
            nameBinding.Bindings.Add(new Binding("SecurityCode") { Mode = BindingMode.OneWay });
            nameBinding.Bindings.Add(new Binding("SecurityName") { Mode = BindingMode.OneWay });
            nameBinding.Converter = new Security2NameConverter();
            _securityLabel.SetBinding(TextBlock.TextProperty, nameBinding);

            // A null SecurityColor falls back to the Gray6 brush; any other value goes through
            // KeyToBrushConverter.
            _securityLabel.SetBinding(TextBlock.ForegroundProperty,
                new Binding("SecurityColor") {
                    TargetNullValue = Theme.Brushes[BrushKeys.Gray6],
                    Mode = BindingMode.OneWay,
                    Converter = new KeyToBrushConverter()
                });

            NoteBox = new WeldalioTextField() {
                BorderThickness = new Thickness(0),
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
            };

            NoteBox.SetBackgroundKey(BrushKeys.F1);
            NoteBox.SetForegroundKey(BrushKeys.Gray8);
            // TwoWay with PropertyChanged writes every keystroke into Content instead of waiting
            // for the box to lose focus.
            Binding textBinding = new Binding("Content") {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            NoteBox.SetBinding(TextBox.TextProperty, textBinding);

            DockPanel titlePanel = new DockPanel() { LastChildFill = true };
            // The delete button is added first and docked right so it holds the right edge; with
            // LastChildFill the security label, added last, takes the remaining width.
            titlePanel.AddChild(DeleteButton, Dock.Right);
            titlePanel.AddChild(_titleLabel, Dock.Left);
            titlePanel.AddChild(_securityLabel, Dock.Left);

            DockPanel container = new DockPanel() { LastChildFill = true };
            container.AddChild(titlePanel, Dock.Top);
            // As the last child with LastChildFill, the note box fills all space below the title
            // line.
            container.AddChild(NoteBox, Dock.Top);
            Content = container;

            Binding visibilityBinding = new Binding("IsVisible") {
                Mode = BindingMode.OneWay,
                Converter = new BooleanToVisibilityConverter()
            };
            // Binding the whole row's visibility to IsVisible is what makes the delete click
            // collapse this view.
            SetBinding(VisibilityProperty, visibilityBinding);
        }

        void OnDeleteClicked(object sender, MouseButtonEventArgs e)
        {
            // Does nothing when the DataContext is not a StockNoteItem, so OnDeleteAction fires
            // only for a real note.
            if (DataContext is StockNoteItem noteItem)
            {
                // Hiding the item collapses this row through the IsVisible binding; IsModified
                // marks the item as changed.
                noteItem.IsVisible = false;
                noteItem.IsModified = true;
                OnDeleteAction?.Invoke(this, e);
            }
        }
    }
}
