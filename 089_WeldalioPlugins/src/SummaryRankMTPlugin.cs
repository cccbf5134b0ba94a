using Weldalio.Api.Quotes;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Weldalio.Widgets;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core.Interfaces;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Context.Interface.MCP;
using Newtonsoft.Json.Linq;

using Weldalio.Plugin.Settings;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IQuoteFieldsSettable = Weldalio.Context.IQuoteFieldsSettable;
using PageNames = Weldalio.Context.Misc.PageNames;
namespace Weldalio.Plugins
{
    public class SummaryRankMTPlugin : MTPluginBase<SummaryRankMTOptions, SummaryRankMTGeneralSettings,
         SummaryRankMTSecureSettings>, IMcpGetDataInterface, IClawContext, IMcpCapabilityProvider
    {
        #region 字段及属性
        public override bool isLogicSealMember { get; set; } = true;

        public string ComponentName { get; set; } = "SummaryRank";

        /// <summary>
        /// The widget is created with the field initializer, so it exists before the constructor
        /// casts it to its setter interfaces.
        /// </summary>
        private Widget rankWidget = ModuleHost.CreateWidget(WidgetKeys.SummaryRank);

        /// <summary>
        /// Maps the saved RankTypeName key to the quote field and sort direction. Rise and Decline
        /// share one field and differ only by IsDescending, as do the two speed entries;
        /// enumeration order here is the order of the combo box items.
        /// </summary>
        private static Dictionary<string, SummaryRankType> DicNameToField = new Dictionary<string, SummaryRankType>()
        {
            [nameof(SummaryRankType.Rise)] = new SummaryRankType("Plugin.SummaryRank.RisePercentage", QuoteFields.rise_percentage, true),
            [nameof(SummaryRankType.Decline)] = new SummaryRankType("Plugin.SummaryRank.FallPercentage", QuoteFields.rise_percentage, false),
            [nameof(SummaryRankType.RateOfRise)] = new SummaryRankType("Plugin.SummaryRank.RiseSpeed", QuoteFields.BLOCK_ACCER, true),
            [nameof(SummaryRankType.RateOfDecline)] = new SummaryRankType("Plugin.SummaryRank.FallSpeed", QuoteFields.BLOCK_ACCER, false),
            [nameof(SummaryRankType.Volume)] = new SummaryRankType("Plugin.SummaryRank.Amount", QuoteFields.transaction_amount, true),
            [nameof(SummaryRankType.VolumeRatio)] = new SummaryRankType("Plugin.SummaryRank.Volume", QuoteFields.volume_ratio, true)
        };

        private string _componentId;
        #endregion

        #region 构造函数
        public SummaryRankMTPlugin(PluginDirectorBase director) : base(director)
        {
            MTPluginTitleBar.TitleLabel.SetContentKey("Plugin.SummaryRank");
            (rankWidget as IBlockSettable).Block = Blocks.sh_sz_a;
            (rankWidget as IQuoteFieldsSettable).QuoteFields = new[] { QuoteFields.BLOCK_ACCER };
            (rankWidget as ISummaryRankAndWatchAssistConfigurable).is_show_set_combobox = true;
            (rankWidget as ISummaryRankAndWatchAssistConfigurable).set_border_thickness = true;
            ((ISecurityRankPluginSet)rankWidget).HideTopBar();

            ((ISecurityRankPluginSet)rankWidget).CustomBusinessSecurityChanged += SummaryRankMTPlugin_CustomBusinessSecurityChanged;
            // The combo box is built on Loaded rather than here so that MTOptions, read from saved
            // settings, is available.
            this.Loaded += SummaryRankMTPlugin_Loaded;
            MTPluginContent = rankWidget;
        }


        private void SummaryRankMTPlugin_CustomBusinessSecurityChanged(object arg1, Security arg2)
        {
            // The shared security is only overwritten off the quotation page and only with a
            // usable security; the broadcast below still happens either way.
            if (ModuleHost.CurrentPageName != PageNames.QuotationPage && !Security.IsNullOrBad(arg2))
            {
                Helpers._Security = arg2;
            }
            PluginSecurityArgs args = new PluginSecurityArgs(this, PluginSecurityArgs.ConditionCallBack)
            {
                CastSecurity = arg2,
            };
            this.CastMessage(args);
        }


        private void SummaryRankMTPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed first so that reloading the panel when it is re-docked does not add a
            // second combo box and button to the title bar.
            this.Loaded -= SummaryRankMTPlugin_Loaded;
            LoadComboBoxItems();
        }

        private void LoadComboBoxItems()
        {
            var TypeField = MTOptions.GeneralSettings.RankTypeName;

            var _typeListbox = new WeldalioBorderComboBox { Height = 21 };
            _typeListbox.SelectionChanged += ComboType_SelectionChanged;

            foreach (var keyvalue in DicNameToField)
            {
                var item = new ComboBoxItem
                {
                    Tag = keyvalue
                };
                item.SetContentKey(keyvalue.Value.ShowNameKey);
                _typeListbox.Items.Add(item);
                // When the saved key matches no entry, nothing is selected and the widget keeps
                // its constructor defaults.
                if (keyvalue.Key == TypeField)
                {
                    // Selecting here raises ComboType_SelectionChanged, which applies the field
                    // and saves settings again.
                    _typeListbox.SelectedItem = item;
                    (rankWidget as ISummaryRankAndWatchAssistConfigurable).is_descending = keyvalue.Value.IsDescending;
                }
            }

            //加仓速度 周期选择按钮
            var button = ((ISecurityRankPluginSet)rankWidget).GetTitleComboxBtn();
            button.Height = 21;
            var SpeedType = MTOptions.GeneralSettings.SpeedType;
            ((ISecurityRankPluginSet)rankWidget).ComboSelectItemChanged += (str) =>
            {
                // The period name is stored in its simplified form, so the value saved is the same
                // whatever the display language.
                MTOptions.GeneralSettings.SpeedType = Languages.GetSimplifiedStr(str);
                SaveSettings();
            };

            // The period button is shown only for the speed rankings; with an unknown saved key it
            // keeps its default visibility.
            if (DicNameToField.TryGetValue(TypeField, out SummaryRankType type))
            {
                if (type.FieldID == QuoteFields.BLOCK_ACCER.FieldID)
                {
                    ((ISecurityRankPluginSet)rankWidget).ChangeSelectItemByName(SpeedType);
                }
                button.Visibility = type.FieldID == QuoteFields.BLOCK_ACCER.FieldID ? Visibility.Visible : Visibility.Collapsed;
            }
            MTPluginTitleBar.AddTailElements(_typeListbox);
            MTPluginTitleBar.AddTailElements(button);
        }

        private void ComboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tag holds the dictionary entry set in LoadComboBoxItems, so the cast relies on every
            // item being built there.
            var keyvalue = (KeyValuePair<string, SummaryRankType>)(((sender as ComboBox).SelectedItem as ComboBoxItem).Tag);
            (rankWidget as ISummaryRankAndWatchAssistConfigurable).is_descending = keyvalue.Value.IsDescending;

            ISecurityRankPluginSet plugin = rankWidget as ISecurityRankPluginSet;
            var field = new QuoteField(keyvalue.Value.FieldID);
            if (keyvalue.Value.FieldID == QuoteFields.BLOCK_ACCER.FieldID)
            {
                //加仓速度 按照 配置信息 强制发送额外数据
                var button = plugin.GetTitleComboxBtn();
                // With at least four period fields configured, the third one (index 2) is
                // requested instead of the plain BLOCK_ACCER field.
                if (plugin.PeridoFieldConfig.Count >= 4)
                    field = plugin.PeridoFieldConfig[2];
            }
            //切换field的时候，获取最新的热门数据
            ((ISecurityRankPluginSet)rankWidget).IsNeedRequestByOrderChanged = true;
            (rankWidget as IQuoteFieldsSettable).QuoteFields = new[] { field };

            // The dictionary key, not the display text, is persisted, so the saved choice survives
            // language changes.
            MTOptions.GeneralSettings.RankTypeName = keyvalue.Key;
            SaveSettings();
        }
        #endregion

        #region MTPluginBase
        public override void MarketChanged(string market)
        {

        }
        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        public override bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            return true;
        }

        public override void CastMessage(PluginMessageArgs args)
        {
            // Only security messages leave this panel; any other message type is dropped.
            if (args is PluginSecurityArgs)
            {
                //发送自己的标的
                PluginsManagerCenter.CastToAllBusinesses(args);
            }
        }
        /// <summary>
        /// 此处只处理自己的业务信息
        /// </summary>
        /// <param name="args"></param>
        public override void ReceviceMessage(PluginMessageArgs args)
        {

        }
        #endregion

        #region 设置相关
        public override PluginSettings TryLoadSettings()
        {
            var serializedSettings = base.TryLoadSettings();
            // When the base loader returns nothing, the system default settings file is used and
            // MTOptions is rebuilt from it.
            if (serializedSettings == null)
            {
                serializedSettings = IPluginBusinessExtension.DefaultTryLoadSettings(this, IPluginBusinessExtension.SystemDefaultGetSerializeSettingsFilePath(this));
                MTOptions = new SummaryRankMTOptions(serializedSettings);
            }
            return serializedSettings;
        }
        #endregion
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            return new JArray();
        }

        #region MCP.IGetMcpDataInterface implement
        public string ComponentId
        {
            get
            {
                // Created lazily once, so the id stays the same for the life of this instance.
                if (_componentId == null)
                    _componentId = System.Guid.NewGuid().ToString();
                return _componentId;
            }
        }
        public bool IsCanVisble => IsVisible;
        public string[] GetMcpTools() => new string[] { "tableAction", "getComponentData" };


        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            return new Dictionary<string, object>
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "综合排名"
            };
        }
        #endregion
    }


}
