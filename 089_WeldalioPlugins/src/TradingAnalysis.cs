using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The rows of the bid/ask board's limit-up, limit-down and suspension analysis (089's NewBidAskBoardMTPlugin,
    /// which keys them by these enums and stacks their panels).
    /// </summary>
    public enum LimitAnalysisType
    {
        LimitState = 0,
        LimitAnalysis = 1,
        LimitBlockAmount = 2,
        LimitTradingVolume = 3,
        LimitTradingRatio = 4,
        LimitTradingAmount = 5,
        LimitDelegateInfo = 6,
        LimitDelegateQueue = 7,
        LimitDelegateQueueTip = 8,
    }

    public enum LimitSuspenAnalysisType
    {
        SuspenAnalysis = 0,
        SuspenRestoreTime = 1,
    }

    /// <summary>The state a row's mark stands for: none, at the limit up or down, suspended.</summary>
    public enum LimitStateType
    {
        None = 0,
        LimitUpDown = 1,
        LimitSuspension = 2,
    }

    /// <summary>
    /// One analysis row: a mark, a title and its value ("·", "当前封单金额：", the amount). The mark takes the rise
    /// colour for the limit state and the gray for the suspension; the value shows "--" until it is set.
    /// </summary>
    public class TradingAnalysis
    {
        protected readonly Label MarkLabel;
        protected readonly Label TitleLabel;
        protected readonly Label ContentLabel;
        private readonly DockPanel panel;
        private LimitStateType icon_flag;

        public TradingAnalysis(string mark, string title)
        {
            MarkLabel = new Label { Content = mark, Padding = new Thickness(2, 1, 2, 1), VerticalContentAlignment = VerticalAlignment.Center };
            TitleLabel = new Label { Content = title, Padding = new Thickness(0, 1, 0, 1), VerticalContentAlignment = VerticalAlignment.Center };
            ContentLabel = new Label { Content = "--", Padding = new Thickness(0, 1, 2, 1), VerticalContentAlignment = VerticalAlignment.Center };
            foreach (var label in new[] { MarkLabel, TitleLabel, ContentLabel })
            {
                label.SetResourceReference(Control.ForegroundProperty, BrushKeys.C2);
            }
            panel = new DockPanel { LastChildFill = true };
            DockPanel.SetDock(MarkLabel, Dock.Left);
            DockPanel.SetDock(TitleLabel, Dock.Left);
            panel.Children.Add(MarkLabel);
            panel.Children.Add(TitleLabel);
            panel.Children.Add(ContentLabel);
        }

        /// <summary>The element the board stacks.</summary>
        public virtual FrameworkElement Panel => panel;

        public virtual object Content
        {
            get => ContentLabel.Content;
            set => ContentLabel.Content = value;
        }

        /// <summary>The font size key of the row's text.</summary>
        public virtual string FontSize
        {
            set
            {
                foreach (var label in new[] { MarkLabel, TitleLabel, ContentLabel })
                {
                    label.SetResourceReference(Control.FontSizeProperty, value);
                }
            }
        }

        public LimitStateType IconFlag
        {
            get => icon_flag;
            set
            {
                icon_flag = value;
                var key = value == LimitStateType.LimitUpDown ? BrushKeys.DataRise
                    : value == LimitStateType.LimitSuspension ? BrushKeys.Gray4 : BrushKeys.C2;
                MarkLabel.SetResourceReference(Control.ForegroundProperty, key);
            }
        }
    }

    /// <summary>
    /// A row whose value is a text of its own (the limit analysis: the reason of the limit up or down), which
    /// wraps and shows in full as its tip.
    /// </summary>
    public class TradingLimitAnalysis : TradingAnalysis
    {
        private readonly TextBlock text = new TextBlock { Text = "--", TextWrapping = TextWrapping.Wrap };

        public TradingLimitAnalysis(string mark, string title) : base(mark, title)
        {
            ContentLabel.Content = text;
        }

        public override object Content
        {
            get => text.Text;
            set
            {
                text.Text = value?.ToString();
                ContentLabel.ToolTip = string.IsNullOrEmpty(text.Text) || text.Text == "--" ? null : text.Text;
            }
        }
    }

    /// <summary>A suspension row (the reason, the expected resume time): the same wrapped text.</summary>
    public class TradingSuspenAnalysis : TradingLimitAnalysis
    {
        public TradingSuspenAnalysis(string mark, string title) : base(mark, title)
        {
        }
    }

    /// <summary>
    /// A row that is a whole control of the board (its sealing orders, its queue, the unit tip): the board stacks
    /// the control itself.
    /// </summary>
    public class ControlAnalysis : TradingAnalysis
    {
        private readonly FrameworkElement control;

        public ControlAnalysis(FrameworkElement control) : base(string.Empty, string.Empty)
        {
            this.control = control;
        }

        public override FrameworkElement Panel => control;

        public override string FontSize
        {
            set
            {
                if (control is Control c)
                    c.SetResourceReference(Control.FontSizeProperty, value);
                else if (control is TextBlock t)
                    t.SetResourceReference(TextBlock.FontSizeProperty, value);
            }
        }
    }
}
