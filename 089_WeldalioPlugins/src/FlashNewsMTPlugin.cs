/*
 * Defines the flash-news plugin's settings types and the plugin that hosts the flash-news widget.
 * The constructor creates the widget and sets it as the plugin's content. On the first Loaded
 * event, the widget's filter combo box moves into the title bar, and the plugin waits for the
 * widget to report that the combo box is filled. It then reselects the saved filter, and from then
 * on each selection change writes the new filter Id back to the general settings and saves them.
 */
using Weldalio.Plugin.Interface;
using System;
using Weldalio.Plugin.Settings;
using Weldalio.UI.Controls;
using System.Windows.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using System.Xml.Serialization;
using Weldalio.DataModel.Business;
using Weldalio.Widgets;
using System.Windows;
using Weldalio.Core;

namespace Weldalio.Plugins
{
    /// <summary>
    /// ComboBoxSelectTagID holds the Id of the last chosen news filter; while it is null, the combo
    /// box keeps whatever selection the widget gave it.
    /// </summary>
    public class FlashNewsMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public string ComboBoxSelectTagID { get; set; } = null;
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }

    /// <summary>
    /// Has no members; it only fills the secure-settings slot of the options and plugin base
    /// classes.
    /// </summary>
    public class FlashNewsMTSecureSettings
    {

    }

    /// <summary>
    /// Pairs the general and secure settings, built either from serialized settings or from two
    /// settings objects.
    /// </summary>
    public class FlashNewsMTOptions : PluginSettingsObject<FlashNewsMTGeneralSettings, FlashNewsMTSecureSettings>
    {
        public FlashNewsMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {

        }
        public FlashNewsMTOptions(FlashNewsMTGeneralSettings generalSettings, FlashNewsMTSecureSettings secureSettings)  : base(generalSettings, secureSettings)
        {

        }
    }

    public class FlashNewsMTPlugin : MTPluginBase<FlashNewsMTOptions, FlashNewsMTGeneralSettings, FlashNewsMTSecureSettings>
    {
        public override bool isLogicSealMember { get; set; } = true;
        public FlashNewsMTPlugin(PluginDirectorBase director) : base(director)
        {
            MTPluginTitleBar.TitleLabel.SetContentKey(@"Plugin.FlashNews");
            // The handlers below cast this content to IFlashNewsInterface, so the widget created
            // for this key is expected to implement it.
            var content = ModuleHost.CreateWidget(WidgetKeys.FlashNews) as Widget;
            this.MTPluginContent = content;
            this.Loaded += FlashNewsMTPlugin_Loaded;
        }
        private void FlashNewsMTPlugin_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unsubscribes first, so the combo box is added to the title bar and the init handler
            // attached only once, even if the control loads again.
            this.Loaded -= this.FlashNewsMTPlugin_Loaded;
            var selectComboBox = ((this.MTPluginContent as IFlashNewsInterface).FilterSelectButton);
            this.MTPluginTitleBar.AddTailElements(selectComboBox);

            (this.MTPluginContent as IFlashNewsInterface).OnComboxInitFinished += this.FlashNewsMTPlugin_OnComboxInitFinished;
        }

        private void FlashNewsMTPlugin_OnComboxInitFinished()
        {
            var comboBox = (this.MTPluginContent as IFlashNewsInterface).FilterSelectButton;
            // Restores the saved filter by selecting the first item whose FlashNewsFilter tag has
            // the same Id; if none matches, the selection is left as it is.
            var tagId = this.MTOptions.GeneralSettings.ComboBoxSelectTagID;
            if (tagId != null)
            {
                foreach (object item in comboBox.Items)
                {
                    if (((item as ComboBoxItem).Tag as FlashNewsFilter)?.Id == tagId)
                    {
                        comboBox.SelectedItem = item;
                        break;
                    }
                }
            }

            // Subscribed only after the saved choice is restored, so restoring it does not trigger
            // a save; afterwards each change stores the new Id and saves at once.
            comboBox.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                this.MTOptions.GeneralSettings.ComboBoxSelectTagID = ((comboBox.SelectedItem as ComboBoxItem).Tag as FlashNewsFilter).Id;
                this.SaveSettings();
            };

            (this.MTPluginContent as IFlashNewsInterface).OnComboxInitFinished -= this.FlashNewsMTPlugin_OnComboxInitFinished;
        }

        /// <summary>
        /// The market, data-feed and message hooks are left empty, so the plugin does no work of
        /// its own for them.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }

        /// <summary>
        /// Reports the language change as handled without updating anything here.
        /// </summary>
        public override bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            return true;
        }

        public override void CastMessage(PluginMessageArgs args)
        {
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
        }

    }
}
