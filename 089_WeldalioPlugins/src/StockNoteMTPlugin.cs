/*
 * Hosts the stock note view as a plugin and keeps its notes in step with other instances and with
 * AI tool calls. The constructor runs Init, which builds the view model from the general settings
 * and binds the title bar. Init also wires note changes to a broadcast that same-type plugins
 * receive in ReceviceMessage and route to OnConfigChanged. Sticky-note tool call events reach the
 * same method. It reloads or refreshes depending on IsGlobalMode and on whether the change
 * concerns the shown security.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Api.Quotes;
using Weldalio.Core.DataModel;
using Weldalio.Widgets;
using Weldalio.Context.Interface;
using Weldalio.EventAggragetor.Abstraction;


using Microsoft.Xaml.Behaviors;
using Weldalio.Table;
using Newtonsoft.Json.Linq;
using Weldalio.Context.Interface.MCP;

namespace Weldalio.Plugins
{
    public class StockNoteMTPlugin : MTPluginBase<StockNoteMTOptions, StockNoteMTGeneralSettings, StockNoteMTSecureSettings>,ISecuritySettable, IMcpGetDataInterface
    {
        private StockNoteViewModel _viewModel;

        protected StockNoteContentView _contentView = new StockNoteContentView();

        protected override void InitTitleBar()
        {
            MTPluginTitleBar = new PrefabComponent.UI.PluginTitleCommonBar();
            MTPluginContextMenu = new System.Windows.Controls.ContextMenu();
            MTPluginContextMenu.Opened += MTPluginContextMenu_Opened;
            MTPluginTitleBar.PluginMenu = MTPluginContextMenu;

            ((INotifyPropertyChanged)MTOptions.GeneralSettings).PropertyChanged += (sender, e) =>
            {
                // Only the mode switch changes the title; other settings changes are ignored here.
                if (e.PropertyName == nameof(StockNoteMTGeneralSettings.IsGlobalMode))
                {
                    UpdateTitle();
                }
            };
        }

        public void Init()
        {
            _viewModel = new StockNoteViewModel(this.MTOptions.GeneralSettings);
            this.MTPluginContent = _contentView;
            DataContext = _viewModel;
            (MTPluginTitleBar as PrefabComponent.UI.PluginTitleCommonBar)?.SetBinding("PluginBarModel");
            // Each sticky-note change in this view is rebroadcast with the changed security and
            // property name, so sibling instances can reload through OnConfigChanged.
            _viewModel.OnStickNoteChanged = (s, e) =>
            {
                var msg = new PluginSecurityEventArgs(this,PluginSecurityArgs.ConditionCallBack)
                {
                    CastSecurity = s as Security,
                    PropertyName = e.PropertyName,
                };
                CastMessage(msg);
            };
            UpdateTitle();

            // Delivered on the UI thread because ToolCallEventChanged reloads the view model that
            // serves as the view's DataContext.
            AggregatorInstance.EventAggregator.Subscribe<AIToolCallEvent>(ToolCallEventChanged, ThreadOption.UIThread);
        }

        private async Task OnConfigChanged(Security? security,string name)
        {
            // In per-stock mode only a change to the shown security triggers a reload, whatever
            // property changed.
            if (!MTOptions.GeneralSettings.IsGlobalMode)
            {
                if (_viewModel.Security == security)
                {
                    await _viewModel.LoadNotes(_viewModel.Security);
                }
                return;
            }

            // In global mode a change to the StickyNotes collection reloads whichever security
            // sent it. Any other property change refreshes only when it concerns the shown
            // security.
            if (name == nameof(Weldalio.Context.SecurityStickyNote.StickyNotes))
            {
                await _viewModel.LoadNotes(_viewModel.Security);
            }
            else if (_viewModel.Security == security)
            {
                // Both arguments are the same security here, because the branch requires them to
                // be equal.
                _viewModel.OnSecurityChange(_viewModel.Security, security);   
            }
        }

        /// <summary>
        /// The sticky-note tool publishes only for its writes (add, update, title, delete), so
        /// other tools' calls are ignored. async void: an exception from the reload is not awaited by any caller.
        /// </summary>
        private async void ToolCallEventChanged(AIToolCallEvent argEvent)
        {
            if (argEvent.EventType != ToolCallType.StickyNote.ToString())
            { return;}

            // A sender that is not a Security becomes null. In per-stock mode that reloads only
            // when the view model's security is also null, while a StickyNotes change in global
            // mode still reloads.
            var sender = argEvent.Sender as Security;
            await OnConfigChanged(sender,argEvent.EventArgs.PropertyName);
        }

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// Starts at BadSecurity rather than null, and StartDataFeed loads notes for whatever value
        /// this holds at that moment.
        /// </summary>
        private Security _security = Security.BadSecurity;
        public Security Security
        {
            get
            {
                return _security;
            }
            set
            {
                if (_security == value)
                {
                    return;
                }
                _security = value;
                // The content view receives the security directly, not through the data context.
                _contentView.Security = value;
                IDockingWidgetExtension.DefaultGetNameAsync(this);
            }
        }

        private void UpdateTitle()
        {
            if (!MTOptions.GeneralSettings.IsGlobalMode)
            {
                // Per-stock and global modes share the localized base name and differ only in the
                // bracketed suffix appended to it.
                var title = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("股市便签",false,false)+" (个股)";
                this._viewModel.PluginBarModel.BaseBarModel.PluginName = title;
                return;
            }

            string title2= Weldalio.UI.Theme.Languages.GetCurrentLanguageText("股市便签", false, false) + " (全局)";
            this._viewModel.PluginBarModel.BaseBarModel.PluginName = title2;
        }

        public string ComponentName { get; set; } = "StockNoteMT";

        public StockNoteMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "") : base(pluginDirector, pluginGuid)
        {
            Init();
        }

        public override void CastMessage(PluginMessageArgs args)
        {
            // Broadcasts go to every business registered under this plugin's id and to no other
            // plugin type.
            PluginsManagerCenter.CastToSameTypeBusinesses(Director.PluginID, args);
        }

        public override async void ReceviceMessage(PluginMessageArgs args)
        {
            // Note-change broadcasts trigger the reload check, while plain security broadcasts
            // only retarget this instance through the Security setter.
            if (args is PluginSecurityEventArgs securityEventArgs)
            {
                await OnConfigChanged(securityEventArgs.CastSecurity,securityEventArgs.PropertyName);
            }
            else if(args is PluginSecurityArgs argEvent)
            {
                Security = argEvent.CastSecurity;
            }
        }

        public override void MarketChanged(string market)
        {
        }

        public override async void StartDataFeed()
        {
            // Loads notes for whatever Security holds at that time, which is BadSecurity until a
            // security has been set.
            await _viewModel.LoadNotes(this.Security);
        }

        public override void StopDataFeed()
        {
            
        }

        public Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            // Returns an empty array whatever the arguments, so MCP queries get no data from this
            // plugin.
            return Task.FromResult(new JArray());
        }

        private string _componentId;

        public string ComponentId
        {
            get
            {
                // The id is generated on first read and then kept, so it stays stable for the
                // instance's lifetime.
                if (this._componentId == null)
                {
                    this._componentId = Guid.NewGuid().ToString();
                }
                return this._componentId;
            }
        }

        public bool IsCanVisble
        {
            get
            {
                return this.IsVisible;
            }
        }
    }
}
