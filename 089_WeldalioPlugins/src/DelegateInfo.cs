using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Plugins {
    /// <summary>
    /// View model holding the two preformatted strings that DelegateInfo shows; an empty value
    /// means there is nothing to show.
    /// </summary>
    class DelegateInfoViewModel : Weldalio.Sdk.Controls.ViewModel {
        /// <summary>
        /// Clearing both strings makes the view fall back to showing only the title.
        /// </summary>
        public void Reset() {
            using (DeferRefresh()) {
                VolumnFormatted = string.Empty;
                MoneyFormatted = string.Empty;
            }
        }

        /// <summary>
        /// Sets both strings together inside one DeferRefresh scope rather than as two separate
        /// changes.
        /// </summary>
        public void Refresh(string volumnFormatted, string moneyFormatted) {
            using (DeferRefresh()) {
                VolumnFormatted = volumnFormatted;
                MoneyFormatted = moneyFormatted;
            }
        }

        public string VolumnFormatted { get => _volumnFormatted; set => RaiseAndSetIfChanged(ref _volumnFormatted, value); }
        public string MoneyFormatted { get => _moneyFormatted; set => RaiseAndSetIfChanged(ref _moneyFormatted, value); }
        string _volumnFormatted;
        string _moneyFormatted;
    }
    /// <summary>
    /// Horizontal row of a centered dot label followed by the text block, both styled with the
    /// Blue6 brush and the smaller font key.
    /// </summary>
    class DelegateInfo : View<DelegateInfoViewModel> {
        public DelegateInfo() {
            StackPanel root = new StackPanel { Orientation = Orientation.Horizontal };
            Label label = new Label {
                Content = "·",
                Width = 24,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Padding = new Thickness(0, 0, 4, 0)
            };
            label.SetForegroundKey(BrushKeys.Blue6);
            _tb.SetForegroundKey(BrushKeys.Blue6);
            label.SetFontSizeKey(FontKeys.Smaller);
            _tb.SetFontSizeKey(FontKeys.Smaller);
            root.Children.Add(label);
            root.Children.Add(_tb);
            Content = root;
        }

        protected override void Refresh() {
            var vm = GetViewModel();
            // If either part is null or empty, only the title is shown, so a half-filled line
            // never appears; for example, volume "100" with empty money gives just the title.
            if (string.IsNullOrEmpty(vm.VolumnFormatted) || string.IsNullOrEmpty(vm.MoneyFormatted)) {
                _tb.Text = title;
                return;
            }
            // Otherwise the line joins the title, a fixed word, the volume, a full-width comma and
            // the money.
            _tb.Text = $"{title}前方{vm.VolumnFormatted}，{vm.MoneyFormatted}";
        }

        /// <summary>
        /// Created as the field is initialized, so the constructor can style it and add it to the
        /// row.
        /// </summary>
        private TextBlock _tb = new TextBlock();
        static readonly string title = "涨停队列：";
    }
}
