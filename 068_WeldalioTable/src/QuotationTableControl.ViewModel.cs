using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    /// <summary>
    /// The control's side of <see cref="QuotationTableViewModel"/>: a model set as DataContext is
    /// applied to the control and its business, and the control's rows, focus and custom-business
    /// casts are handed back to it.
    /// </summary>
    public partial class QuotationTableControl : IQuotationTableConfiguration, IQuotationTableStyle, IQuotationTableHost
    {
        private QuotationTableViewModel _viewModel;

        public TableBusinessBase QuoteService => Bussiness;

        public void ConfigureQuoteService(TableBusinessBase quoteService)
        {
            SetBussiness(quoteService);
        }

        /// <summary>
        /// Leaves these securities and the securities of these blocks out of the list (the whole
        /// market's list: the business applies them to the Shanghai and Shenzhen A shares) and
        /// requests it again from the top.
        /// </summary>
        public void FilterSpecialStocks(IEnumerable<Security> excludeSecurities, IEnumerable<Block> excludeBlocks)
        {
            Bussiness.SetSortFilter(excludeSecurities, excludeBlocks);
            ResetTable();
            StartRequestAsync();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _viewModel?.Attach(null);
            SecuritiesChanged -= RelaySecuritiesChanged;
            CustomBusinessSecurityChanged -= RelayCustomBusinessSecurityChanged;
            _viewModel = e.NewValue as QuotationTableViewModel;
            if (_viewModel == null)
            {
                return;
            }
            SecuritiesChanged += RelaySecuritiesChanged;
            CustomBusinessSecurityChanged += RelayCustomBusinessSecurityChanged;
            _viewModel.Attach(this);
        }

        private void RelaySecuritiesChanged(ICollection<Security> securities, int totalCount) => _viewModel?.OnSecuritiesChanged(securities, totalCount);

        private void RelayCustomBusinessSecurityChanged(object sender, Security security) => _viewModel?.OnCustomBusinessSecurityChanged(sender, security);

        void IQuotationTableHost.ApplyAll(QuotationTableViewModel viewModel)
        {
            ((IQuotationTableHost)this).ApplyInteraction(viewModel);
            ApplyStyle(viewModel.StyleProperties);
        }

        void IQuotationTableHost.ApplyInteraction(QuotationTableViewModel viewModel)
        {
            // The scroll settings are read from the model as the table scrolls (ScrollWholePage, ScrollLoop).
            var interaction = viewModel.InteractionProperties;
            IsDefaultGetFocus = interaction.IsDefaultGetFocus;
            IsCanClickHeader = interaction.IsCanClickHeader || viewModel.StyleProperties.SortHeaderStyle != SortHeaderStyle.Default;
            // The favourites' block turns row and column dragging on by itself; the model only adds them.
            if (interaction.EnableDragRow) EnableDragRow = true;
            if (interaction.EnableDragColumn) EnableDragColumn = true;
            IsCustomBusiness = viewModel.IsCustomBusiness;
        }

        private void ApplyStyle(StyleConfigModel style)
        {
            // Normal is the rule the control starts with and leaves to the business (whose custom rows
            // turn Rolling on); another rule is the caller's choice.
            if (Bussiness != null && style.RowRules != RowRulesType.Normal)
            {
                RowRules = style.RowRules;
            }
            if (style.FontSize > 0)
            {
                FontSize = style.FontSize;
            }
            if (style.FrozenColumnCount > 0)
            {
                SetFrozenColumnCount(style.FrozenColumnCount);
            }
            IsHScrollBarShow = style.IsHScrollBarShow;
            TableDisplayStyle = (WeldalioTableDisplayStyle)style.TableDisplayStyle;
            if (Content is Border border)
            {
                border.BorderThickness = new Thickness(style.BorderThickness);
            }
            if (!string.IsNullOrEmpty(style.BackgroundBrushKey))
            {
                TableView.SetResourceReference(BackgroundProperty, style.BackgroundBrushKey);
            }
        }

        void IQuotationTableHost.ApplyConfiguration(QuotationTableViewModel viewModel, string propertyName)
        {
            var configuration = viewModel.ConfigurationProperties;
            bool all = propertyName == null;
            if (all || propertyName == nameof(TableConfigurationProperties.QuoteService) || Bussiness == null)
            {
                var business = configuration.QuoteService;
                if (business == null && Bussiness == null && configuration.HeaderSchemeIdentity != null)
                {
                    // No business given: a plain stock business from the model's scheme, sort and menus.
                    business = new StocksQuoteService(configuration.HeaderSchemeIdentity, configuration.SortField, configuration.SortOrder,
                        string.Empty, configuration.EnableHeaderMenu, configuration.HeadSchemeService);
                }
                if (business != null && business != Bussiness)
                {
                    SetBussiness(business);
                    all = true;
                }
            }
            if (Bussiness == null)
            {
                return;
            }
            if ((all || propertyName == nameof(TableConfigurationProperties.HeadSchemeService)) && configuration.HeadSchemeService != null)
            {
                Bussiness.HeadSchemeService = configuration.HeadSchemeService;
            }
            if ((all || propertyName == nameof(TableConfigurationProperties.HeaderSchemeIdentity))
                && configuration.HeaderSchemeIdentity != null && configuration.HeaderSchemeIdentity != Bussiness.GridIdentity)
            {
                Bussiness.SetGridIdentity(configuration.HeaderSchemeIdentity);
                SetBussiness(Bussiness);
            }
            // A business keeps its own sort (a made one was given the model's); a later change of the
            // model's sort is applied.
            if (propertyName == nameof(TableConfigurationProperties.SortField))
            {
                Bussiness.SortField = configuration.SortField;
            }
            if (propertyName == nameof(TableConfigurationProperties.SortOrder))
            {
                Bussiness.SortOrder = configuration.SortOrder;
            }
            if (all || propertyName == nameof(TableConfigurationProperties.EnableHeaderMenu))
            {
                Bussiness.HeaderSupportsSetting = configuration.EnableHeaderMenu;
                TableView.EnableHeaderEdit = configuration.EnableHeaderMenu;
            }
            if ((all || propertyName == nameof(TableConfigurationProperties.EnableHeaderSwitch)) && configuration.EnableHeaderSwitch)
            {
                Bussiness.EnableHeaderSwitch();
            }
            if ((all || propertyName == nameof(TableConfigurationProperties.ListUnSupportPushField)) && configuration.ListUnSupportPushField != null)
            {
                ListUnSupprotPushField = configuration.ListUnSupportPushField;
            }
            if (all && viewModel.DataProperties.HistoricalDataProvider != null)
            {
                Bussiness.HistoricalDataProvider = viewModel.DataProperties.HistoricalDataProvider;
            }
            if ((all || propertyName == nameof(TableConfigurationProperties.LocalSecurities)) && configuration.LocalSecurities != null)
            {
                Bussiness.LocalSecurities = configuration.LocalSecurities;
                if (!all && IsVisible)
                {
                    StartRequestAsync();
                }
            }
            if ((all || propertyName == nameof(TableConfigurationProperties.LinkSecurity)) && configuration.LinkSecurity != null)
            {
                Security = configuration.LinkSecurity;
            }
            // Last: a new block resets the table and requests its list with everything above in place.
            if ((all || propertyName == nameof(TableConfigurationProperties.Block)) && configuration.Block != null && !Equals(block, configuration.Block))
            {
                block = configuration.Block;
            }
        }
    }
}
