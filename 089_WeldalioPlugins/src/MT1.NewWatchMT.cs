/*
 * Hosts a HeapGridLayout that shows key statistics for one security and forwards most interface
 * members to it. A security arrives through PluginSecurityArgs, and the Security setter queues its
 * delivery, market key and edit-menu state to the dispatcher. When the layout raises
 * UpdateDisplayField, the plugin sends NewWatchFieldsArgs to every plugin with the same ID, and
 * each receiver applies the fields to its own layout. The default height is derived from the
 * user's selected item count, and a title-bar icon toggles a three-line folded view.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Weldalio.LayoutManager.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.UI.Controls;
using Weldalio.Util;
using System.Windows;
using Weldalio.Plugin.Settings;
using System;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UGC.Service;




#endregion

namespace Weldalio.Plugins
{
    public class NewWatchMTPlugin : MTPluginBase<NewWatchMTOptions, NewWatchMTGeneralSettings, NewWatchMTSecureSettings>
                                       , ISecuritySettable
                                       , ISetFields
                                       , ISetHeaderVisibility
                                       ,Weldalio.Sdk.ITradeInterface, IFixedWidget
    {
        /// <summary>
        /// The plugin's only content; header visibility, trade cache flag and time all pass
        /// straight through to it.
        /// </summary>
        readonly HeapGridLayout heapGridLayout;
        #region Overrides
        public GridLength DefaultHeight
        {
            get
            {
                // Two items per row, rounded up: 7 selected items give (7+1)/2 = 4 rows, so
                // 4*19+23 = 99. A null or bad security gives 0 rows and just 23.
                int rowHeight = 0;
                var security = Helpers._Security;
                if (!Core.Security.IsNullOrBad(security))
                {
                    var marketKey = MarketKeyHelper.GetMarketKey(security);
                    rowHeight = (KeyStaticsConfigManager.KeyStaticsManagerInstance.GetUserSelectedConfig(marketKey).Count() + 1) / 2;
                }
                return new GridLength(rowHeight * 19 + 23, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Takes the director's default width, which NewWatchMTDirector sets to 252.
        /// </summary>
        public GridLength DefaultWidth => new GridLength(Director.DefaultSize.Width, GridUnitType.Pixel);
        private Security _security = Security.BadSecurity;
        public Security Security
        {
            get => _security;
            set
            {
                // Assigning a security equal by == to the current one causes no layout work.
                if (_security == value)
                {
                    return;
                }
                _security = value;
                // The layout update is queued with BeginInvoke, so it runs later on the dispatcher
                // thread rather than inside the setter.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    heapGridLayout.Security = _security;
                    // After SetFields("TrendPlayback") this flag is false, so security changes
                    // stop replacing that market key.
                    if (IsNeedChangeMarketKey)
                    {
                        ((ISetMarkeKey)heapGridLayout).SetMarkeKey(MarketKeyHelper.GetMarketKey(value));
                    }
                    // Re-evaluated on every security change because the edit menu depends on the
                    // security's market.
                    heapGridLayout.SetItemConfigEnable(IsEditMenuEnable());
                    this.DefaultGetNameAsync();
                }));
            }
        }

        private bool IsEditMenuEnable()
        {
            // Editing is allowed only for a valid security that is Shanghai/Shenzhen A-share, in
            // Markets.USTM, or matched by IsAnyKZZSecurity.
            return !Core.Security.IsNullOrBad(Security) && (Security.Market.IsOneOfShanghaiShenzhenStockA() || Security.Market.IsOneOf(Markets.USTM) || SecurityToBlock.instance.IsAnyKZZSecurity(Security));
        }

        public override bool isLogicSealMember { get; set; }

        public Visibility HeaderVisibility
        {
            get => ((ISetHeaderVisibility)heapGridLayout).HeaderVisibility;

            set
            {
                ((ISetHeaderVisibility)heapGridLayout).HeaderVisibility = value;
            }
        }
        public bool IsDataFromSuperTradeCache
        {
            get
            {
                return ((ITradeInterface)heapGridLayout).IsDataFromSuperTradeCache;
            }
            set
            {
                ((ITradeInterface)heapGridLayout).IsDataFromSuperTradeCache = value;
            }
        }
        public DateTime CurTime
        {
            get
            {
                return ((ITradeInterface)heapGridLayout).CurTime;
            }
            set
            {
                ((ITradeInterface)heapGridLayout).CurTime = value;
            }
        }
        #endregion
        bool IsNeedChangeMarketKey = true;
        public NewWatchMTPlugin(PluginDirectorBase director, string pluginGuid = "")
            : base(director, pluginGuid)
        {
            // The layout is built and configured before being set as MTPluginContent. At this
            // point Security is BadSecurity, so the edit menu starts disabled.
            heapGridLayout = new HeapGridLayout(this);
            heapGridLayout.SetItemConfigEnable(IsEditMenuEnable());
            heapGridLayout.UpdateDisplayField += HeapGridLayout_UpdateDisplayField;
            MTPluginContent = heapGridLayout;
            MTPluginTitleBar.SetTitleKey("GridFieldView.KeyData");
            this.Loaded += NewWatchMTPlugin_Loaded;
        }

        private void NewWatchMTPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the fold button setup run only on the first Loaded event.
            this.Loaded -= NewWatchMTPlugin_Loaded;
            SetFoldBtnVisibility();
        }
        bool isFold;
        WeldalioIcon downIcon;
        void SetFoldBtnVisibility()
        {
            // Hidden first; it is shown again only when this is not a docking layout and the
            // docking layout is not floating.
            if (downIcon != null)
                downIcon.Visibility = Visibility.Collapsed;
            if (IsDockingLayout == false)
            {
                if (DockingLayout?.IsFloating != true)
                {


                    // The icon and its handler are created once and reused on later calls.
                    if (downIcon == null)
                    {
                        downIcon = new WeldalioIcon() { IconGeometryKey = "DrawingGroup.UpFoldDoubleArrow", IconFillKey = "Brush.Gray8", IconStretch = Stretch.None }
                                    ;
                        MTPluginTitleBar.AddTitleBarTailElement(downIcon);
                        downIcon.MouseUp += (sender, e) =>
                        {
                            // The icon is picked before isFold flips: unfolded shows the down
                            // arrow and limits the layout to 3 lines. Folded restores the up arrow
                            // and passes -1.
                            downIcon.IconGeometryKey = isFold ? "DrawingGroup.UpFoldDoubleArrow" : "DrawingGroup.DownFoldDoubleArrow";
                            heapGridLayout.SetDisplayLines(isFold ? -1 : 3);
                            isFold = !isFold;
                        };
                    }
                    downIcon.Visibility = Visibility.Visible;
                }
            }
        }
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
        public void SetFields(string Key)
        {
            // Only the key "TrendPlayback" has any effect.
            if (Key.Equals("TrendPlayback"))
            {
                ((ISetMarkeKey)heapGridLayout).SetMarkeKey(Key);
                IsNeedChangeMarketKey = false;
            }
            
        }
        public override void InitMTPluginContextMenu(ContextMenu contextMenu)
        {
            heapGridLayout.CreateSettingMenu(contextMenu);
        }
        public override void CastMessage(PluginMessageArgs args)
        {
            // Only field updates are relayed, to every business sharing this director's PluginID.
            if (args is NewWatchFieldsArgs newArgs)
            {
                PluginsManagerCenter.CastToSameTypeBusinesses(Director.PluginID, args);
            }
        }

        public override void ReceviceMessage(PluginMessageArgs args)
        {
            // A security message is handled and returns, so it is never also treated as a field
            // update.
            var psArgs = args as PluginSecurityArgs;
            if (psArgs != null)
            {
                Security = psArgs.CastSecurity;
                return;
            }
            var updateArgs = args as NewWatchFieldsArgs;
            if (updateArgs != null)
            {
                // Applies the market's field list that another instance of this plugin sent out.
                heapGridLayout.UpdateFileds(updateArgs.MarketKey, updateArgs.Fields);
            }
        }

        private void HeapGridLayout_UpdateDisplayField(string marketKey, ICollection<KeyStaticsItem> fields)
        {
            // Passes this plugin as the sender and null as the second constructor argument.
            var updateArgs = new NewWatchFieldsArgs(this, null) { MarketKey = marketKey, Fields = fields };
            CastMessage(updateArgs);
        }

    }
}
