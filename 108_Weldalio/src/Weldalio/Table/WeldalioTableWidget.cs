/*
 * Hosts a QuotationTableControl as its child. It applies the system's scroll, loop and
 * trend-window settings when built, on every load and whenever ModuleHost.SettingsApplied fires
 * while the widget is loaded. Focus changes from the control's quote service are sent on through
 * WeldalioTableHelper for linked modules, and the control's SecuritiesChanged event keeps a copy
 * of the securities on show. Market, data-feed, business and column calls go straight to the
 * control.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Table.BaseModel;
using System.Runtime.InteropServices;
using System.CodeDom;
using Weldalio.DataModel.Business;
using System.Dynamic;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Sdk.Datas;
using Weldalio.Util;
using Weldalio.Widgets;

namespace Weldalio.Table
{
    public class WeldalioTableWidget : Widget, ITableWidgetInterface, ICustomBusinessCast
    {
        public QuotationTableControl TableControl;
        private string _componentId;
        private List<Security> _currentSecurities = new List<Security>();
        public string ComponentName { get; set; } = "自绘表格";

        public WeldalioTableWidget(ViewableModule parent_module) : base(parent_module)
        {
            TableControl = WeldalioTableControlFactory.CreateQuotationTableControl();
            TableControl.IsCanClickHeader = true;
            TableControl.BorderThickness = new Thickness(0);
            // The border is zeroed on the view model only when the factory's DataContext is a
            // QuotationTableViewModel.
            if (TableControl.DataContext is QuotationTableViewModel tableViewModel)
            {
                tableViewModel.StyleProperties.BorderThickness = 0;
            }
            // OnLoaded detaches itself, so the focus subscription is made once, on the
            // QuoteService present at first load.
            Loaded += OnLoaded;
            TableControl.ScrollWholePage = SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.WholePage;
            TableControl.ScrollLoop = SystemConfig.Instance.BaseSet.LoopPage;
            TableControl.IsShowTrendWindow = SystemConfig.Instance.BaseSet.IsShowTrendWindow;
            Child = TableControl;
            // OnAttached removes and re-adds this handler, so the widget holds at most one
            // subscription however often Loaded fires.
            ModuleHost.SettingsApplied += OnApplied;
            Loaded += OnAttached;
            Unloaded += OnDetached;

            TableControl.SecuritiesChanged += OnSecuritiesChanged;
        }

        private void OnAttached(object o, EventArgs e)
        {
            ModuleHost.SettingsApplied -= OnApplied;
            ModuleHost.SettingsApplied += OnApplied;
            // Re-applied on each load so that settings changed while the widget was unloaded take
            // effect.
            OnApplied();
        }

        private void OnDetached(object o, EventArgs e)
        {
            ModuleHost.SettingsApplied -= OnApplied;
        }

        private void OnLoaded(object o, EventArgs e)
        {
            Loaded -= OnLoaded;
            TableControl.QuoteService.FocusSecurityChanged += OnFocusSecurityChanged;
        }

        public void OnFocusSecurityChanged(object sender,Security security)
        {
            CastSecurityChanged(security);
        }
        public void CastSecurityChanged(Security security)
        {
            WeldalioTableHelper.CastSecurityChanged(security, ParentModuleGroupObject, CastGroup, IsCustomBusiness, CustomBusinessSecurityChanged);
        }
        public event Action<object, Security> CustomBusinessSecurityChanged;

        public override bool isLogicSealMember { get; set; }
        public bool IsCustomBusiness { get; set; }

        public IReadOnlyList<Security> CurrentSecurities
        {
            get
            {
                // OnSecuritiesChanged replaces the list instead of changing it, so a view taken
                // earlier keeps showing the securities from that time.
                return _currentSecurities.AsReadOnly();
            }
        }

        public string ComponentId
        {
            get
            {
                // Created on first read and kept for the life of the instance.
                if (_componentId == null) {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }
        public bool IsCanVisble {
            get {
                return IsVisible;
            }
        }

        public override void MarketChanged(string market)
        {
            TableControl.MarketChanged(market);
        }

        public override void StartDataFeed()
        {
            TableControl.StartDataFeed();
        }

        public override void StopDataFeed()
        {
            TableControl.StopDataFeed();
        }

        public void SetBussiness(TableBusinessBase business)
        {
            TableControl.ConfigureQuoteService(business);
        }

        private void OnApplied()
        {
            TableControl.ScrollWholePage = SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.WholePage;
            TableControl.ScrollLoop = SystemConfig.Instance.BaseSet.LoopPage;
            TableControl.IsShowTrendWindow = SystemConfig.Instance.BaseSet.IsShowTrendWindow;
        }

        public UserControl GetTableControl()
        {
            return TableControl;
        }

        public T GetInterface<T>() where T : class
        {
            // The quote service is tried first, so when both it and the control implement T, the
            // service is returned.
            T result = TableControl.QuoteService as T;
            if (result != null) {
                return result;
            }
            return TableControl as T;
        }
        public void ReloadedType(TableGridIdentity type, IDDtos[] column_array, string action)
        {
            TableControl.ReloadedType(type, column_array, action);
        }

        public TableGridIdentity GetBordType()
        {
            return TableControl.GetBordType();
        }

        /// <summary>
        /// Sets the same three settings and border on the given view model and then makes it the
        /// control's DataContext. OnApplied later updates the control's own properties, not this
        /// view model.
        /// </summary>
        public void ConfigurationModel(QuotationTableViewModel viewModel)
        {
            viewModel.InteractionProperties.ScrollWholePage = SystemConfig.Instance.BaseSet.ListScrollType == ListScrollType.WholePage;
            viewModel.InteractionProperties.ScrollLoop = SystemConfig.Instance.BaseSet.LoopPage;
            viewModel.InteractionProperties.IsShowTrendWindow = SystemConfig.Instance.BaseSet.IsShowTrendWindow;
            viewModel.StyleProperties.BorderThickness = 0;
            TableControl.DataContext = viewModel;
        }

        private void OnSecuritiesChanged(ICollection<Security> securities, int totalCount)
        {
            // A null collection becomes an empty list; otherwise a copy is kept, so later changes
            // to the caller's collection do not show here.
            _currentSecurities = securities?.ToList() ?? new List<Security>();
        }
    }
}
