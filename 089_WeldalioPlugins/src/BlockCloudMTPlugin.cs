/*
 * Shows a block cloud view inside a plugin window and lets the user choose which block cloud type
 * it displays. The constructor creates the view model and seeds its type from the saved general
 * settings. It then builds the title bar, with a tips icon and a three-item type combo box, and
 * the content grid. A combo box change goes through SelectedBlockCloud, which updates the view
 * model, writes the settings and saves them. Clicks raised by the view model become
 * PluginSecurityArgs that CastMessage broadcasts to all businesses.
 */
using System;
using Weldalio.Core;
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Runtime.Serialization;
using Weldalio.Core.Interfaces;

namespace Weldalio.Plugins
{
    [KnownType(typeof(BlockCloudMTPlugin))]
    public sealed class BlockCloudMTPlugin : MTPluginBase<BlockCloudMTOptions, BlockCloudMTGeneralSettings, BlockCloudMTSecureSettings>, IDisposable
    {
        private AigcBlockCloudViewModel _aigcBlockCloudViewModel;

        /// <summary>
        /// 板块云图的View
        /// </summary>
        private AigcBlockCloudView _aigcBlockCloudView;

        /// <summary>
        /// 板块下拉框
        /// </summary>
        private WeldalioBorderComboBox _comboBox;

        /// <summary>
        /// 板块 tips 提醒
        /// </summary>
        private WeldalioIcon _weldalioIcon;
        /// <summary>
        /// The view model's type is set before InitTitleElement and InitContentUI run, so the combo
        /// box and the view both start from the saved SelectedBlockCloud.
        /// </summary>
        public BlockCloudMTPlugin(IPluginDirectorCommon pluginDirector,string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            _aigcBlockCloudViewModel = new AigcBlockCloudViewModel();
            _aigcBlockCloudViewModel.ClickHandler += AigcBlockCloudViewModel_ClickHandler;
            _aigcBlockCloudViewModel.BlockCloudItemType = MTOptions.GeneralSettings.SelectedBlockCloud;

            InitTitleElement();
            InitContentUI();
        }

        private void InitTitleElement()
        {
            _comboBox = new WeldalioBorderComboBox
            {
                MaxWidth = 300,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Focusable = true,
                IsTabStop = true,
                IsEditable = false
            };
            // With CanContentScroll false, the drop-down list scrolls by pixels instead of by
            // whole items.
            _comboBox.SetCurrentValue(ScrollViewer.CanContentScrollProperty, false);
            // Each item's Tag holds its BlockCloudItemType, which ComboBox_SelectionChanged casts
            // back. Each item's text comes from an environment entry.
            var comboBoxItemStock = new ComboBoxItem
            {
                Content = Director.Environment["JalsavanIndex"],
                Tag = BlockCloudItemType.JalsavanIndex,
            };
            var comboBoxItemSecondHotBlock = new ComboBoxItem
            {
                Content = Director.Environment["IndustryIndex"],
                Tag = BlockCloudItemType.IndustryIndex,
            };
            var comboBoxItemThirdHotBlock = new ComboBoxItem
            {
                Content = Director.Environment["ConceptIndex"],
                Tag = BlockCloudItemType.ConceptIndex,
            };
            // The saved type is marked selected before the items are added and before
            // SelectionChanged is subscribed, so this first selection neither runs the handler nor
            // saves settings.
            switch (MTOptions.GeneralSettings.SelectedBlockCloud)
            {
                case BlockCloudItemType.JalsavanIndex:
                    comboBoxItemStock.IsSelected = true;
                    break;
                case BlockCloudItemType.IndustryIndex:
                    comboBoxItemSecondHotBlock.IsSelected = true;
                    break;
                case BlockCloudItemType.ConceptIndex:
                    comboBoxItemThirdHotBlock.IsSelected = true;
                    break;
                // A saved value matching none of the three types falls back to the first item.
                default:
                    comboBoxItemStock.IsSelected = true;
                    break;
            }
            _comboBox.Items.Add(comboBoxItemStock);
            _comboBox.Items.Add(comboBoxItemSecondHotBlock);
            _comboBox.Items.Add(comboBoxItemThirdHotBlock);
            _comboBox.SelectionChanged += ComboBox_SelectionChanged;
            _weldalioIcon = new WeldalioIcon("DrawingGroup.EmptyAsk");
            var tipsTextBlock = new TextBlock
            {
                Text = Director.Environment["Tips"],
                MaxWidth = 520,
                TextWrapping = TextWrapping.Wrap
            };
            // The tips icon shows the environment's "Tips" text as a tooltip that wraps at a width
            // of 520.
            _weldalioIcon.ToolTip = tipsTextBlock;

            // Tail elements dock right in turn, so the combo box, added second, sits to the left
            // of the icon.
            MTPluginTitleBar.AddTitleBarTailElement(_weldalioIcon);
            MTPluginTitleBar.AddTitleBarTailElement(_comboBox);
        }

        private void InitContentUI()
        {
            // The view binds to the same view model the constructor created, and it is wrapped in
            // a new Grid that becomes MTPluginContent.
            _aigcBlockCloudView = new AigcBlockCloudView();
            _aigcBlockCloudView.EmptyText.Text = Director.Environment["EmptyText"];
            _aigcBlockCloudView.DataContext = _aigcBlockCloudViewModel;
            var grid = new Grid();
            grid.Children.Add(_aigcBlockCloudView);
            MTPluginContent = grid;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing happens when no ComboBoxItem is selected. Otherwise SelectedBlockCloud
            // decides whether the type actually changed.
            if (_comboBox.SelectedItem is ComboBoxItem comboBoxItem)
            {
                SelectedBlockCloud = (BlockCloudItemType)comboBoxItem.Tag;
            }
        }

        private void AigcBlockCloudViewModel_ClickHandler(Security security)
        {
            // Wraps the clicked security in PluginSecurityArgs with ConditionCallBack and routes
            // it through CastMessage.
            var args = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
            {
                CastSecurity = security
            };
            CastMessage(args);
        }
        public override void CastMessage(PluginMessageArgs args)
        {
            // Only PluginSecurityArgs go on, to every business through PluginsManagerCenter; any
            // other message type is dropped.
            if (args is PluginSecurityArgs)
            {
                PluginsManagerCenter.CastToAllBusinesses(args);
            }
        }

        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// 接受所有插件的请求消息
        /// </summary>
        /// <param name="args"></param>
        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }
        /// <summary>
        /// Starting and stopping the data feed map to visibility true and false on the view model.
        /// </summary>
        public override void StartDataFeed()
        {
            _aigcBlockCloudViewModel.OnVisibilityChanged(true);
        }
        public override void StopDataFeed()
        {
            _aigcBlockCloudViewModel.OnVisibilityChanged(false);
        }
        public override bool isLogicSealMember { get; set; }

        public BlockCloudItemType SelectedBlockCloud
        {
            // The getter reads the saved settings, while the setter compares against the view
            // model's type. The two agree because the constructor seeds one from the other and the
            // setter writes both.
            get => MTOptions.GeneralSettings.SelectedBlockCloud;
            set
            {
                // The early return skips a redundant save, for example when the user reselects the
                // current type.
                if (_aigcBlockCloudViewModel.BlockCloudItemType == value)
                {
                    return;
                }
                _aigcBlockCloudViewModel.BlockCloudItemType = value;
                MTOptions.GeneralSettings.SelectedBlockCloud = value;
                SaveSettings();
            }
        }

        /// <summary>
        /// Disposes the view model. The null-conditional call means a missing view model raises no
        /// exception.
        /// </summary>
        public void Dispose()
        {
            _aigcBlockCloudViewModel?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
