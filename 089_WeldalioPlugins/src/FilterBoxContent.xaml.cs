/*
 * Shows a right-aligned summary of the special-stock filter for AllASharesMTPlugin, with a menu
 * item that opens a dialog to change it. The constructor loads five filter flags and the new-stock
 * days from personal_center. The summary and menu item are shown when the plug-in's bar selects
 * sh_sz_a and collapsed for any other block, and the first such switch applies the loaded filter.
 * A confirmed dialog applies the filter, saves it and raises OnUpdateFilterHandler, while
 * RefreshFilter applies a filter without saving it. Applying turns the flags into a block list
 * plus, for the new-stock flag, securities fetched for the given days.
 */
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using BarEventArgs = Weldalio.CompositeControl.BarEventArgs;

namespace Weldalio.Plugins
{
    public class FilterBoxContent : WeakEventUserControl, IWeekEventLanguage
    {
        private readonly TextBlock rightTextBlock;
        private readonly FilterSpecialStocksControl filterControl;
        private readonly AllASharesMTPlugin _allASharesMTPlugin;
        /// <summary>
        /// The filter in force: set by InitData, RefreshFilter and a confirmed dialog, and read by
        /// the first sh_sz_a switch and by GetCurrentFilterBlock.
        /// </summary>
        private FilterBlock _filterBlock;
        /// <summary>
        /// Stays true until the first switch to sh_sz_a has applied the filter without an
        /// exception.
        /// </summary>
        private bool _isFirst;

        /// <summary>
        /// Raised with the flags and days after a dialog confirm has been applied and saved; it is
        /// not raised by RefreshFilter or when the update fails.
        /// </summary>
        public event Action<FilterBlock, int> OnUpdateFilterHandler;

        public MenuItem BlockFilterMenuItem { get; }

        public FilterBoxContent(AllASharesMTPlugin allASharesMTPlugin)
        {
            rightTextBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            _isFirst = true;
            BlockFilterMenuItem = new MenuItem();
            _allASharesMTPlugin = allASharesMTPlugin;
            filterControl = new FilterSpecialStocksControl();

            rightTextBlock.SetFontSizeKey(FontKeys.Smaller);
            rightTextBlock.SetForegroundKey(BrushKeys.Cyan6);
            BlockFilterMenuItem.SetResourceReference(HeaderedItemsControl.HeaderProperty, "FilterStock.FilterSelect");

            // The summary text block is the control's whole visible content; the menu item is not
            // part of it and is exposed through BlockFilterMenuItem.
            Child = rightTextBlock;
            BlockFilterMenuItem.Click += BlockFilterMenuItem_Click;
            _allASharesMTPlugin.ABar.RadioChanged += ThirdBarBarRadioChanged;
            filterControl.OkClick += FilterControl_OnClick;
            // InitData runs last because it writes into filterControl and rightTextBlock, both
            // created above.
            InitData();
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="managerType"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // Translates the text currently shown rather than rebuilding it from the flags.
            rightTextBlock.Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(rightTextBlock.Text, false, false);
            return true;
        }

        /// <summary>
        /// Unlike a dialog confirm, this updates the summary, the dialog and the plug-in but
        /// neither writes to personal_center nor raises OnUpdateFilterHandler; exceptions from the
        /// update reach the caller.
        /// </summary>
        public async Task RefreshFilter(FilterBlock filterBlock, int listedDays)
        {
            _filterBlock = filterBlock;
            UpdateUI(filterBlock);
            filterControl.UpdateUI(new FilterSpecialStockMode(filterBlock, listedDays));
            await SecurityGridFilterCondationUpdate(filterBlock, listedDays);
        }

        private async void ThirdBarBarRadioChanged(object sender, BarEventArgs e)
        {
            if (e.block.Equals(Blocks.sh_sz_a))
            {
                rightTextBlock.Visibility = Visibility.Visible;
                BlockFilterMenuItem.Visibility = Visibility.Visible;
                // 第一次切换时，进行数据刷新
                if (_isFirst)
                {
                    // Uses the current flags (from InitData or a later filter) and the days held
                    // by the dialog, because no dialog confirm may have happened yet.
                    try
                    {
                        await SecurityGridFilterCondationUpdate(_filterBlock, filterControl.FilterSpecialStockMode.listedDays);
                    }
                    catch (Exception)
                    {
                        // On failure _isFirst stays true, so the next switch to sh_sz_a tries
                        // again.
                        return;
                    }
                    _isFirst = false;
                }
            }
            else
            {
                rightTextBlock.Visibility = Visibility.Collapsed;
                BlockFilterMenuItem.Visibility = Visibility.Collapsed;
            }
        }

        private void BlockFilterMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The dialog hosts the single filterControl instance, so its choices stay filled in
            // between openings; Topmost and CenterOwner keep it over the plug-in's window.
            var weldalioWindow = new WeldalioWindow(false, false)
            {
                Content = filterControl,
                Owner = WeldalioWindow.GetParentWindow(_allASharesMTPlugin),
                Width = 350,
                MinHeight = 180,
                BorderThickness = new Thickness(1),
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.Height
            };
            weldalioWindow.EnableEscapeQuit();
            weldalioWindow.ResizeMode = ResizeMode.NoResize;
            weldalioWindow.HideMaxAndMinBtn();
            weldalioWindow.SetTitleContentByKey("FilterStock.Title");
            weldalioWindow.ShowInTaskbar = false;
            weldalioWindow.ShowDialog();
            // Detaching the content after the modal dialog closes frees filterControl from this
            // window, because a WPF element can have only one parent and the next click puts it
            // into a new window.
            weldalioWindow.Content = null;
        }

        private async void FilterControl_OnClick(FilterSpecialStockMode arg)
        {
            // The summary and _filterBlock change before the update runs, so after a failure they
            // show the new filter while the saved settings and listeners keep the old one.
            _filterBlock = arg.filterBlock;
            UpdateUI(arg.filterBlock);
            try
            {
                await SecurityGridFilterCondationUpdate(arg.filterBlock, arg.listedDays);
            }
            catch (Exception)
            {
                return;
            }
            UpdateSetting(arg.filterBlock, arg.listedDays);
            // 回调出去，刷新A股平台的数据，刷新其他平台上的数据信息
            OnUpdateFilterHandler?.Invoke(arg.filterBlock, arg.listedDays);
        }

        private void InitData()
        {
            _filterBlock = FilterBlock.None;
            // Each flag is stored as text. bool.TryParse accepts True or False in any letter case,
            // and a value that does not parse leaves the flag off. For example, start_block True
            // and st_block False give FilterBlock.StartBlock alone.
            var startBlock = personal_center.instance.GetValue("block_filter_set/special_blocks/start_block");
            var scienceTechnologyBlock = personal_center.instance.GetValue("block_filter_set/special_blocks/science_technology_block");
            var middleSmallBlock = personal_center.instance.GetValue("block_filter_set/special_blocks/middle_small_block");
            var stBlock = personal_center.instance.GetValue("block_filter_set/special_blocks/st_block");
            var newBlock = personal_center.instance.GetValue("block_filter_set/special_blocks/new_block");
            var newBlocDay = personal_center.instance.GetValue("block_filter_set/special_blocks/new_block_days");

            bool result;
            if (!bool.TryParse(startBlock, out result))
                result = false;
            if (result)
                _filterBlock |= FilterBlock.StartBlock;

            if (!bool.TryParse(scienceTechnologyBlock, out result))
                result = false;
            if (result)
                _filterBlock |= FilterBlock.ScienceAndTechnologyBlock;

            if (!bool.TryParse(middleSmallBlock, out result))
                result = false;
            if (result)
                _filterBlock |= FilterBlock.MiddleAndSmallBlock;

            if (!bool.TryParse(stBlock, out result))
                result = false;
            if (result)
                _filterBlock |= FilterBlock.StBlock;

            if (!bool.TryParse(newBlock, out result))
                result = false;
            if (result)
                _filterBlock |= FilterBlock.NewBlock;

            // New-stock days fall back to 1 when the stored text is not an integer; a parsed zero
            // or negative value is passed on unchanged.
            filterControl.UpdateUI(new FilterSpecialStockMode(_filterBlock, int.TryParse(newBlocDay, out var listedDays) ? listedDays : 1));
            UpdateUI(_filterBlock);
        }

        private void UpdateUI(FilterBlock filterBlock)
        {
            if (filterBlock.Equals(FilterBlock.None))
            {
                rightTextBlock.Text = string.Empty;
                return;
            }
            // Each chosen flag adds a label followed by a full-width comma, and the last character
            // is then removed: for StartBlock with StBlock, 过滤：创业，ST， becomes 过滤：创业，ST.
            var text = "过滤：" + (filterBlock.HasFlag(FilterBlock.StartBlock) ? "创业，" : String.Empty) +
                (filterBlock.HasFlag(FilterBlock.ScienceAndTechnologyBlock) ? "科创，" : String.Empty) +
                (filterBlock.HasFlag(FilterBlock.MiddleAndSmallBlock) ? "中小版，" : String.Empty) +
                (filterBlock.HasFlag(FilterBlock.StBlock) ? "ST，" : String.Empty) +
                (filterBlock.HasFlag(FilterBlock.NewBlock) ? "新股，" : String.Empty);
            text = text.Remove(text.Length - 1, 1);
            rightTextBlock.Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(text, true, false);
        }

        private static void UpdateSetting(FilterBlock filterBlock, int days)
        {
            // bool.ToString writes True or False, which InitData reads back through bool.TryParse.
            var startBlock = filterBlock.HasFlag(FilterBlock.StartBlock) ? true.ToString() : false.ToString();
            personal_center.instance.SetValue("block_filter_set/special_blocks/start_block", startBlock, true);
            var scienceTechnologyBlock = filterBlock.HasFlag(FilterBlock.ScienceAndTechnologyBlock) ? true.ToString() : false.ToString();
            personal_center.instance.SetValue("block_filter_set/special_blocks/science_technology_block", scienceTechnologyBlock, true);
            var middleSmallBlock = filterBlock.HasFlag(FilterBlock.MiddleAndSmallBlock) ? true.ToString() : false.ToString();
            personal_center.instance.SetValue("block_filter_set/special_blocks/middle_small_block", middleSmallBlock, true);
            var stBlock = filterBlock.HasFlag(FilterBlock.StBlock) ? true.ToString() : false.ToString();
            personal_center.instance.SetValue("block_filter_set/special_blocks/st_block", stBlock, true);
            var newBlock = filterBlock.HasFlag(FilterBlock.NewBlock) ? true.ToString() : false.ToString();
            personal_center.instance.SetValue("block_filter_set/special_blocks/new_block", newBlock, true);
            // Days of zero or less are saved as 1; the value used for the update just before is
            // not changed.
            days = days <= 0 ? 1 : days;
            personal_center.instance.SetValue("block_filter_set/special_blocks/new_block_days", days.ToString(), true);
        }

        /// <summary>
        /// 执行刷新操作
        /// </summary>
        /// <param name="filterBlock"></param>
        private async Task SecurityGridFilterCondationUpdate(FilterBlock filterBlock, int days)
        {
            if (_allASharesMTPlugin == null)
                return;
            // The four board flags map to blocks, while NewBlock has no block and instead supplies
            // securities from GetNewStocks for the given days. With no flags set, the plug-in
            // receives an empty block list and null securities.
            var blocks = new List<Weldalio.Core.Block>();
            if (filterBlock.HasFlag(FilterBlock.StartBlock))
            {
                blocks.Add(Blocks.cyb);
            }
            if (filterBlock.HasFlag(FilterBlock.ScienceAndTechnologyBlock))
            {
                blocks.Add(Blocks.KCB);
            }
            if (filterBlock.HasFlag(FilterBlock.MiddleAndSmallBlock))
            {
                blocks.Add(Blocks.zxb);
            }
            if (filterBlock.HasFlag(FilterBlock.StBlock))
            {
                blocks.Add(Blocks.st_block);
            }

            IEnumerable<Weldalio.Core.Security> newssecurities = null;
            if (filterBlock.HasFlag(FilterBlock.NewBlock))
                newssecurities = await WenCaiHttpQuery.GetInstance().GetNewStocks(days);
            // The null-conditional call skips the update when the plug-in has no
            // FilterSpecialStocks target.
            _allASharesMTPlugin.FilterSpecialStocks?.FilterSpecialStocks(newssecurities, blocks);
        }

        public FilterBlock GetCurrentFilterBlock()
        {
            return _filterBlock;
        }

        public int GetCurrentListedDays()
        {
            // Falls back to 1 when the dialog or its mode is missing, matching InitData's default.
            return filterControl?.FilterSpecialStockMode?.listedDays ?? 1;
        }
    }
}
