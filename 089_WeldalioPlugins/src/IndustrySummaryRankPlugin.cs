/*
 * Shows a ranking of securities that belong to one industry or concept plate, with a drop-down in
 * the title bar for choosing the plate. RequestIndustry fetches the plate list for the mode given
 * to the constructor and records the plate names. On first load, LoadComboxItem picks the first
 * plate and wires up the drop-down, and each timer tick fetches the list again. A button click
 * rebuilds the menu only when its headers no longer match the latest names; the menu builds 16
 * items at once and adds the rest shortly after it opens. Choosing a plate sets
 * selectedIndustrySecuriyt, whose setter calls Refresh, and RequestSortData then loads that
 * plate's related securities.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Plugins
{
    internal class IndustrySummaryRankPlugin : BaseSummaryRank<SummaryRankMTOptions, SummaryRankMTGeneralSettings, SummaryRankMTSecureSettings>
    {
        /// <summary>
        /// Holds the plate names from the last successful RequestIndustry, in list order. The
        /// button handler compares the menu headers against this list to decide whether to rebuild
        /// the menu.
        /// </summary>
        List<string> _responseMenuName = new List<string>();
        /// <summary>
        /// Null until the first RequestIndustry completes. It is replaced as a whole on load and on
        /// every timer tick, and menu building reads it by index.
        /// </summary>
        List<IndustryOrConceptMode> _industryList;

        /// <summary>
        /// Four columns: code and name left-aligned, rise and LTSZ right-aligned. Each has star
        /// weight 27, so all four get an equal share of the width.
        /// </summary>
        List<RankDataColumn> _columns = new List<RankDataColumn>()
        {
            new RankDataColumn(SecurityCode, typeof(SecurityRankItemDataValue)){ Name="代码", Field=QuoteFields.full_code, Width=new DataGridLength(27, DataGridLengthUnitType.Star), HeaderHoizontalAlignment=HorizontalAlignment.Left, TextAlignment=TextAlignment.Left },
            new RankDataColumn("SecurityName", typeof(SecurityRankItemDataValue)){ Name="名称", Field=QuoteFields.security_name, Width=new DataGridLength(27, DataGridLengthUnitType.Star), HeaderHoizontalAlignment=HorizontalAlignment.Left, TextAlignment=TextAlignment.Left },
            new RankDataColumn("SecurityRise", typeof(SecurityRankItemDataValue)){ Name="涨幅", Field=QuoteFields.rise_percentage, Width=new DataGridLength(27, DataGridLengthUnitType.Star), HeaderHoizontalAlignment=HorizontalAlignment.Right, TextAlignment=TextAlignment.Right },
            new RankDataColumn("SecurityLTSZ", typeof(SecurityRankItemDataValue)){ Name="流通市值", Field=QuoteFields.LTSZ, Width=new DataGridLength(27, DataGridLengthUnitType.Star), HeaderHoizontalAlignment=HorizontalAlignment.Right, TextAlignment=TextAlignment.Right },
        };

        private IndustryAndConcept _mode;
        /// <summary>
        /// Sets the default sort to rise_percentage descending and defers the plate request to the
        /// Loaded event.
        /// </summary>
        public IndustrySummaryRankPlugin(PluginDirectorBase director, string pluginGuid, IndustryAndConcept mode) : base(director, pluginGuid)
        {
            _mode = mode;
            _sortField = QuoteFields.rise_percentage;
            _sortOrder = SortOrder.Descending;
            Loaded += IndustrySummaryRankPlugin_Loaded;
        }

        /// <summary>
        /// After the base work, each tick fetches the plate list again. A plate is picked
        /// automatically only when none is selected yet or the current one is bad, so a plate the
        /// user chose survives later ticks. The menu is not rebuilt here; the next button click
        /// rebuilds it if the names changed.
        /// </summary>
        public override async void TimerElapedCallBack()
        {
            base.TimerElapedCallBack();

            _industryList = await RequestIndustry(_mode);

            if (_industryList.Count > 0 && Security.IsNullOrBad(selectedIndustrySecuriyt))
            {
                var plate = _industryList.FirstOrDefault();
                _titleComboxBtn.Content = Languages.GetCurrentLanguageText(plate.Name, true);
                selectedIndustrySecuriyt = plate.Security;
            }
        }

        private async void IndustrySummaryRankPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first means the plate request and the title-bar button are set up only
            // once, even if the control is loaded again later.
            Loaded -= IndustrySummaryRankPlugin_Loaded;
            _industryList = await RequestIndustry(_mode);
            LoadComboxItem();
        }

        private WeldalioSvgSecondaryBorderButton _titleComboxBtn = new WeldalioSvgSecondaryBorderButton()
        {
            GeometryKey = "Icon.Down",
            BorderThickness = new Thickness(1),
            Padding = new Thickness(5, 0, 0, 0)
        };

        private ContextMenu _industryMenu = new ContextMenu()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingStackPanel)))
        };

        /// <summary>
        /// Rebuilds the menu only when its headers differ from the latest plate names in order or
        /// count. Marking the event handled keeps the later, bubbling mouse-down from reaching the
        /// button.
        /// </summary>
        private void TitleComboxBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var items = _industryMenu.Items.OfType<MenuItem>().Select(item => item.Header.ToString()).ToList();
            if (!items.SequenceEqual(_responseMenuName))
            {
                InitMinuteMenu();
            }
            _industryMenu.IsOpen = true;
            e.Handled = true;
        }

        protected override async Task<bool> RequestSortData(int rowCount, int beginIndex)
        {
            // Asks for the selected plate's related securities, starting at beginIndex and taking
            // rowCount rows. The order passed here is fixed at rise percentage descending rather
            // than read from _sortField and _sortOrder.
            var result = await Sdk.NewProtocol.DataCenter.RequestRelatedSecuritiesV2(selectedIndustrySecuriyt, beginIndex, rowCount, QuoteFields.rise_percentage, SortOrder.Descending);
            var data = new RealtimeReplyData(result).data;
            // Only the keys of the reply become the displayed rows, and true is returned without
            // inspecting the reply.
            this.SetSecurities(data.Keys.ToList());
            return true;
        }

        /// <summary>
        /// With an empty list no plate is chosen and the button keeps its default content. The
        /// click handler, the menu placement and the title-bar button are still set up.
        /// </summary>
        private void LoadComboxItem()
        {
            if (_industryList.Count > 0)
            {
                var plate = _industryList.FirstOrDefault();
                _titleComboxBtn.Content = Languages.GetCurrentLanguageText(plate.Name, true);
                selectedIndustrySecuriyt = plate.Security;
            }
            _titleComboxBtn.PreviewMouseLeftButtonDown += TitleComboxBtn_PreviewMouseLeftButtonDown;
            _industryMenu.PlacementTarget = _titleComboxBtn;
            _industryMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            MTPluginTitleBar.AddTitleBarTailElement(_titleComboxBtn);
        }

        /// <summary>
        /// Makes two requests: the collection for mode, then the names of those securities in one
        /// batch. Every returned security yields one entry, in key order. An entry with no reply
        /// data, no name field or a null name keeps an empty name. For example, three securities
        /// where only the second lacks a name give three entries, with the middle one nameless.
        /// </summary>
        private async Task<List<IndustryOrConceptMode>> RequestIndustry(IndustryAndConcept mode)
        {
            List<IndustryOrConceptMode> result = new List<IndustryOrConceptMode>();
            try
            {
                var param = new SortArgs(0, 0, SortOrder.Descending, QuoteFields.rise_percentage);
                var response = await Sdk.NewProtocol.DataCenter.RequestSortedCollectionV2((int)mode, param);
                var replyData = new RealtimeReplyData(response).data;
                // An empty reply returns an empty list and leaves _responseMenuName unchanged.
                if (replyData.Count <= 0)
                    return result;
                var securityList = replyData.Keys.ToList();

                var realTimeResponse = await Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(
                                        securityList,
                                        new List<QuoteField>()
                                        {
                                            QuoteFields.security_name
                                        });
                var realTimeData = new RealtimeReplyDataWithCache(realTimeResponse).Data;

                foreach (var sec in securityList)
                {
                    var item = new IndustryOrConceptMode();
                    item.Security = sec;
                    if (!realTimeData.TryGetValue(sec, out var dic))
                    {
                        result.Add(item);
                        continue;
                    }
                    if (!dic.TryGetValue(QuoteFields.security_name, out var nameObj))
                    {
                        result.Add(item);
                        continue;
                    }
                    item.Name = nameObj?.ToString() ?? string.Empty;
                    result.Add(item);
                }
                // This is recorded only on the success path, so an exception leaves the previous
                // names in place.
                _responseMenuName = result.Select(i => i.Name).ToList();
                return result;
            }
            catch (Exception ex)
            {
                // The error is logged and whatever entries were built so far are returned, so
                // callers never see the exception.
                Logger.Error(ex.ToString(), true);
                return result;
            }
        }

        /// <summary>
        /// Builds only the first 16 items synchronously; LoadAdditionalMenuItems appends the rest
        /// once the menu opens. The item for the current plate is checked and kept in
        /// _selectedMenuItem so that MenuItem_Click can uncheck it later.
        /// </summary>
        private void InitMinuteMenu()
        {
            _industryMenu.Items.Clear();
            _industryMenu.MaxHeight = 400;
            int limitValue = 16;
            for (int i = 0; i < Math.Min(limitValue, _industryList.Count); i++)
            {
                MenuItem item = new MenuItem() { Header = Languages.GetCurrentLanguageText(_industryList[i].Name, true), Tag = _industryList[i].Security };
                VirtualizingPanel.SetIsVirtualizing(item, true);
                VirtualizingPanel.SetVirtualizationMode(item, VirtualizationMode.Recycling);
                VirtualizingPanel.SetCacheLength(item, new VirtualizationCacheLength(8));
                _industryMenu.Items.Add(item);
                if (selectedIndustrySecuriyt != null && selectedIndustrySecuriyt == _industryList[i].Security)
                {
                    item.IsChecked = true;
                    _selectedMenuItem = item;
                    item.Focus();
                }
                item.Click += MenuItem_Click;
            }
            // The Opened handler is detached before it is attached, so only one stays attached
            // however often the menu is rebuilt.
            _industryMenu.Opened -= IndustryMenu_Opened;
            _industryMenu.Opened += IndustryMenu_Opened;
        }

        private void IndustryMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The returned task is not awaited, so the menu opens without waiting for the
            // remaining items.
            LoadAdditionalMenuItems();
        }

        private async Task LoadAdditionalMenuItems()
        {
            // Returns at once when every plate already has an item, so reopening a full menu does
            // no work.
            if (_industryMenu.Items.Count >= _industryList.Count)
            {
                return;
            }
            // During this 150 ms pause the open menu shows only the items that InitMinuteMenu
            // built.
            await Task.Delay(150);
            // Continues from the current item count: with 40 plates and 16 items, it adds plates
            // 16 through 39. These items do not get the virtualization settings that
            // InitMinuteMenu applies.
            for (int i = _industryMenu.Items.Count; i < _industryList.Count; i++)
            {
                MenuItem item = new MenuItem() { Header = Languages.GetCurrentLanguageText(_industryList[i].Name, true), Tag = _industryList[i].Security };
                _industryMenu.Items.Add(item);
                if (selectedIndustrySecuriyt != null && selectedIndustrySecuriyt == _industryList[i].Security)
                {
                    item.IsChecked = true;
                    _selectedMenuItem = item;
                    item.Focus();
                }
                item.Click += MenuItem_Click;
            }
        }

        private MenuItem _selectedMenuItem;
        /// <summary>
        /// Moves the check mark to the clicked item, shows its header on the button and selects its
        /// plate. The Tag holds the plate security that was stored when the item was built.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem item))
            {
                return;
            }
            if (_selectedMenuItem != null)
            {
                _selectedMenuItem.IsChecked = false;
            }
            item.IsChecked = true;
            _selectedMenuItem = item;
            _titleComboxBtn.Content = item.Header;
            selectedIndustrySecuriyt = item.Tag as Weldalio.Core.Security;
        }

        protected override List<RankDataColumn> _dataColumns => _columns;
        private Security _selectedIndustrySecurity;
        /// <summary>
        /// Setting a different security calls Refresh. Assigning the current value again does
        /// nothing, so clicking the already selected plate does not reload the ranking.
        /// </summary>
        private Security selectedIndustrySecuriyt
        {
            get { return _selectedIndustrySecurity; }
            set
            {
                if (_selectedIndustrySecurity == value)
                {
                    return;
                }
                _selectedIndustrySecurity = value;
                Refresh();
            }
        }
    }

    /// <summary>
    /// One plate entry. It defaults to BadSecurity and an empty name, so an entry that got no name
    /// from the reply still has non-null values.
    /// </summary>
    internal class IndustryOrConceptMode
    {
        public Security Security { get; set; } = Security.BadSecurity;

        public String Name { get; set; } = String.Empty;

    }
}
