/*
 * Builds a wrapping row (or column) of clickable navigation blocks, each an icon above a caption,
 * and keeps one of them checked. Navigations holds INav items and, on its first Loaded, asks each
 * to build its block with MakeNavBlock, which links the item to the group, then sets each block's
 * margin. GeneralNav recolors its icon when checked and raises Checked. When it goes from
 * unchecked to checked, it first unchecks every item in the group. Items marked checked before
 * loading are toggled off and on again afterwards, so that this selection logic runs once the
 * blocks exist.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using System.Threading;
using Weldalio.UI;

using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Describes one navigation entry: its key, caption and the icon key for WeldalioIcon.
    /// </summary>
    public class Navigation
    {
        public NavigationKey ID { get; set; }

        public string Title { get; set; }

        public string SvgKey { get; set; } = string.Empty;
    }

    /// <summary>
    /// Hosts one element as its Content and exposes the same element through InnerContent.
    /// </summary>
    public class BorderContent : UserControl
    {
        public FrameworkElement InnerContent { get; set; }

        public BorderContent(FrameworkElement fe)
        {
            InnerContent = fe;
            base.Content = fe;
        }
    }

    public class GeneralNav : INav
    {
        private bool isChecked = false;

        /// <summary>
        /// One panel per item; MakeNavBlock clears and refills it on every call.
        /// </summary>
        private StackPanel sp = new StackPanel() { Orientation = Orientation.Vertical};

        /// <summary>
        /// Null until MakeNavBlock runs, and the IsChecked setter needs it to uncheck the other
        /// items.
        /// </summary>
        private Navigations NavGroup;

        private Navigation Navigate { get; set; }

        private WeldalioIcon Svg;

        #region constructor

        public GeneralNav(Navigation navigate)
        {
            Navigate = navigate;
        }

        #endregion

        public bool IsChecked
        {
            get => isChecked;
            // From unchecked to checked, with a group: the loop also unchecks this item, so the
            // click handler's nested IsChecked = true re-enters the handler and is stopped by
            // clickLocker. The outer handler call then colors the icon and raises Checked once,
            // and the final assignment leaves this item checked. Without a group, only the field
            // is set. Any other transition just recolors the icon.
            set
            {
                if (!isChecked && value)
                {
                    isChecked = value;
                    if (NavGroup == null)
                        return;
                    foreach (INav item in NavGroup.Items)
                    {
                        item.IsChecked = false;
                    }

                    this.Sp_MouseLeftButtonDown(null, null);
                }
                else
                {
                    this.SetChecked(value);
                }

                this.isChecked = value;
            }
        }

        public event NavigateHandler Checked;

        public Orientation Orientation { get => sp.Orientation; set => sp.Orientation = value; }

        public BorderContent MakeNavBlock(Navigations parent)
        {
            this.NavGroup = parent;

            var bc = new BorderContent(sp);

            sp.Children.Clear();

            Svg = new WeldalioIcon(this.Navigate.SvgKey) { SizePattern = IconSizePattern.Medium };

            sp.Children.Add(Svg);

            sp.Children.Add(new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center, Text = Navigate.Title, Margin = new Thickness(0,5,0,0) });

            bc.MouseLeftButtonDown -= this.Sp_MouseLeftButtonDown;

            bc.MouseLeftButtonDown += this.Sp_MouseLeftButtonDown;

            return bc;
        }

        private void SetChecked(bool isChecked)
        {
            string key = string.Empty;
            // Unchecked icons use brush C2 and checked icons use C4.
            key = !isChecked ? BrushKeys.C2 : BrushKeys.C4;

            Svg.IconFillKey = key;

            // A resource reference, rather than a fixed brush, makes the fill follow later changes
            // to that resource.
            Svg.SetResourceReference(WeldalioIcon.IconFillProperty, key);
        }

        /// <summary>
        /// 0 means free and 1 means busy. Interlocked.Exchange returns the previous value, so only
        /// the first entrant proceeds.
        /// </summary>
        int clickLocker = 0;

        private void Sp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Interlocked.Exchange(ref clickLocker, 1) != 0)
                return;

            // Clicking the item that is already checked releases the lock and does nothing else,
            // so Checked is not raised again.
            if (IsChecked)
            {
                Interlocked.Exchange(ref clickLocker, 0);
                return;
            }

            // The setter unchecks every group item, this one included, which grays this icon. The
            // next call restores the checked color.
            IsChecked = true;
            SetChecked(IsChecked);
            Checked?.Invoke();

            Interlocked.Exchange(ref clickLocker, 0);
        }
    }

    public class Navigations : UserControl
    {
        WrapPanel grid = new WrapPanel();
        /// <summary>
        /// The gap placed to the right of each block except the last.
        /// </summary>
        public double Interval { get; set; }
        
        /// <summary>
        /// Top and bottom apply to every block. Left applies only to the first block, and right
        /// only to the last.
        /// </summary>
        public Thickness Global { get; set; } = new Thickness(0);

        public string FontsizeKey { get; set; } = FontKeys.Normal;

        public List<INav> Items { get; set; } = new List<INav>();

        public Navigations()
        {
            base.Content = this.grid;
            base.Loaded += Navigations_Loaded;
        }

        #region event

        private void Navigations_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires each time the control enters the tree, so the handler removes itself to
            // build the blocks only once.
            this.Loaded -= Navigations_Loaded;
            this.SetFontSizeKey(this.FontsizeKey);
            int nav_cout = 0;

            foreach (var block in Items)
            {
                // Example: Global (4,2,4,2), Interval 8 and three items give margins (4,2,8,2),
                // (0,2,8,2) and (0,2,4,2).
                Thickness thickness = new Thickness(this.Global.Left, this.Global.Top, this.Global.Right, this.Global.Bottom);

                if (nav_cout != 0)
                    thickness.Left = 0;
                
                if (nav_cout != Items.Count - 1) 
                    thickness.Right = this.Interval;

                var nav = block.MakeNavBlock(this);

                nav.Margin = thickness;

                grid.Children.Add(nav);

                nav_cout++;
            }

            // Any item checked before loading had no group yet and skipped the uncheck-others
            // path. Setting it to false and then true runs that path now. If several items were
            // pre-checked, the first one unchecks the rest, so it ends up the only one checked.
            foreach (var item in Items)
            {
                if (item.IsChecked)
                {
                    item.IsChecked = false;
                    item.IsChecked = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Only recolors and clears checked items; no Checked event is raised.
        /// </summary>
        public void UnCheckAll()
        {
            foreach (INav item in Items)
            {
                if (item.IsChecked)
                    item.IsChecked = false;
            }
        }
    }
}
