using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Weldalio.UI.Controls;

namespace Weldalio.UI.StandardWindows
{
    /// <summary>
    /// A tip that shows in the bottom right corner of the work area without taking the focus:
    /// an icon, a title and one or two lines of text (for Command tips the first part is a link
    /// the caller can attach to). With IsAutoClose it closes itself after DurationTime seconds.
    /// </summary>
    public class MessageTipWindow : WeldalioWindow
    {
        private readonly WeldalioIcon icon = new WeldalioIcon { Width = 16, Height = 16, Margin = new Thickness(0, 0, 8, 0) };
        private readonly TextBlock titleBlock = new TextBlock { FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock contentBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) };
        private readonly Run linkRun = new Run();
        private readonly Button leftButton = new Button { MinWidth = 64, Visibility = Visibility.Collapsed };
        private readonly Button rightButton = new Button { MinWidth = 64, Margin = new Thickness(8, 0, 0, 0), Visibility = Visibility.Collapsed };
        private string contentPart1 = string.Empty;
        private string contentPart2 = string.Empty;
        private HyperlinkLocation hyperlinkLocation = HyperlinkLocation.Front;

        public MessageTipWindow(MessageTipWindowType type, MessageTipWindowViewModel viewModel)
        {
            Type = type;
            Width = 300;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false;
            Topmost = true;
            ShowInTaskbar = false;
            HideCaptionBar();

            bool withButton = type == MessageTipWindowType.DefaultValid || type == MessageTipWindowType.NoValid
                || type == MessageTipWindowType.InforPush || type == MessageTipWindowType.InforPush4 || type == MessageTipWindowType.WarnTrigger;
            LeftButtonText = withButton ? "确定" : string.Empty;
            leftButton.Click += (sender, e) => Close();
            rightButton.Click += (sender, e) => Close();

            var head = new DockPanel();
            DockPanel.SetDock(icon, Dock.Left);
            head.Children.Add(icon);
            head.Children.Add(titleBlock);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 10, 0, 0) };
            buttons.Children.Add(leftButton);
            buttons.Children.Add(rightButton);
            var body = new StackPanel { Margin = new Thickness(14) };
            body.Children.Add(head);
            body.Children.Add(contentBlock);
            body.Children.Add(buttons);
            Content = body;

            linkRun.SetResourceReference(TextElement.ForegroundProperty, BrushKeys.C4);
            if (viewModel != null)
            {
                Title = viewModel.Title;
                ContentPart1 = viewModel.ContentPart1;
                IsAutoClose = viewModel.IsAutoClose;
            }
            Loaded += OnLoaded;
        }

        public MessageTipWindowType Type { get; }

        public new string Title
        {
            get => titleBlock.Text;
            set
            {
                titleBlock.Text = value ?? string.Empty;
                base.Title = titleBlock.Text;
            }
        }

        public string IconGeometryKey
        {
            get => icon.IconGeometryKey;
            set => icon.IconGeometryKey = value;
        }

        public string ContentPart1
        {
            get => contentPart1;
            set
            {
                contentPart1 = value ?? string.Empty;
                ComposeContent();
            }
        }

        public string ContentPart2
        {
            get => contentPart2;
            set
            {
                contentPart2 = value ?? string.Empty;
                ComposeContent();
            }
        }

        public HyperlinkLocation HyperlinkLocation
        {
            get => hyperlinkLocation;
            set
            {
                hyperlinkLocation = value;
                ComposeContent();
            }
        }

        /// <summary>
        /// Seconds until an auto-closing tip closes.
        /// </summary>
        public int DurationTime { get; set; } = 3;

        public bool IsAutoClose { get; set; }

        /// <summary>The window the tip shows over, centred near its bottom; null puts it in the work-area corner.</summary>
        public Window PlacementWindow { get; set; }

        public string LeftButtonText
        {
            get => leftButton.Content as string;
            set
            {
                leftButton.Content = value;
                leftButton.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string RightButtonText
        {
            get => rightButton.Content as string;
            set
            {
                rightButton.Content = value;
                rightButton.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// The text run of a Command tip's link, so the caller can react to clicks on it.
        /// </summary>
        public Run GetLinkRunText() => linkRun;

        /// <summary>
        /// Command tips show ContentPart1 as the link, before, between or after the other text
        /// as HyperlinkLocation says; the other kinds show the two parts as plain text.
        /// </summary>
        private void ComposeContent()
        {
            contentBlock.Inlines.Clear();
            if (Type != MessageTipWindowType.Command)
            {
                contentBlock.Inlines.Add(new Run(contentPart1 + contentPart2));
                return;
            }
            linkRun.Text = contentPart1;
            var link = new Hyperlink(linkRun);
            switch (hyperlinkLocation)
            {
                case HyperlinkLocation.Front:
                    contentBlock.Inlines.Add(link);
                    contentBlock.Inlines.Add(new Run(contentPart2));
                    break;
                case HyperlinkLocation.Middle:
                    var half = contentPart2.Length / 2;
                    contentBlock.Inlines.Add(new Run(contentPart2.Substring(0, half)));
                    contentBlock.Inlines.Add(link);
                    contentBlock.Inlines.Add(new Run(contentPart2.Substring(half)));
                    break;
                default:
                    contentBlock.Inlines.Add(new Run(contentPart2));
                    contentBlock.Inlines.Add(link);
                    break;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var area = SystemParameters.WorkArea;
            Left = area.Right - ActualWidth - 8;
            Top = area.Bottom - ActualHeight - 8;
            if (PlacementWindow != null && PlacementWindow.IsLoaded)
            {
                Left = PlacementWindow.Left + (PlacementWindow.ActualWidth - ActualWidth) / 2;
                Top = PlacementWindow.Top + PlacementWindow.ActualHeight - ActualHeight - 40;
            }
            if (IsAutoClose && DurationTime > 0)
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(DurationTime) };
                timer.Tick += (s, args) =>
                {
                    timer.Stop();
                    Close();
                };
                timer.Start();
            }
        }
    }
}
