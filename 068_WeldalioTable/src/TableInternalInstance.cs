/*
 * Holds, as one lazily created shared instance, the services tables use when they have none of
 * their own: request, header scheme, converters, menus, stock warnings and own-stock lists.
 * InitConvert sets most services in one call, while RequestService is set only through its
 * property. TableBusinessBase reads HeadSchemeService as a fallback and RequestService for
 * fetching and menus. OnCastSecurity raises CastSecurityChanged with a security and its selection
 * for any subscriber.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Table
{
    public class TableInternalInstance
    {
        private static TableInternalInstance _instance;
        /// <summary>
        /// The instance is created on the first read and the same one is returned afterwards.
        /// </summary>
        public static TableInternalInstance Instance
        {
            get
            {
                if (_instance == null)
                {
                    if (_instance == null)
                    {
                        _instance = new TableInternalInstance();
                    }
                }
                return _instance;
            }
        }
        public IHeadSchemeInterface HeadSchemeService { get; set; }
        public IStockWarnInterface StockWarnService { get; set; }
        public IColorKeyConvert ColorKeyConvert { get; set; }
        public ITextConvert TextConvert { get; set; }
        public ICommonMenuInterface CommonMenuService { get; set; }
        public ISelfStockInterface SelfStockService { get; set; }
        /// <summary>
        /// InitConvert does not set this; it must be assigned directly before tables fetch
        /// securities.
        /// </summary>
        public IRequestService RequestService { get; set; }
        public void InitConvert(IColorKeyConvert colorKeyConvert, ITextConvert textConvert,
            IHeadSchemeInterface headSchemeService, ISelfStockInterface selfStockService,
            IStockWarnInterface stockWarnService = null, ICommonMenuInterface commonMenuInterface = null,
            ITableBussinessFunction tableBussinessFunction = null)
        {
            // Each call overwrites every service it covers, so an omitted optional argument sets
            // that service to null.
            this.ColorKeyConvert = colorKeyConvert;
            this.TextConvert = textConvert;
            this.HeadSchemeService = headSchemeService;
            this.StockWarnService = stockWarnService;
            this.CommonMenuService = commonMenuInterface;
            this.SelfStockService = selfStockService;
            this.TableBussinessFunction = tableBussinessFunction;
        }

        public ITableBussinessFunction TableBussinessFunction { get; set; }

        public delegate void CastSecurityChangedDelegate(Security security, bool IsCustomBusiness, IReadOnlyCollection<Security> SelectedSecurities);
        public event CastSecurityChangedDelegate CastSecurityChanged;

        public void OnCastSecurity(Security security, bool IsCustomBusiness, IReadOnlyCollection<Security> SelectedSecurities)
        {
            // With no subscriber nothing happens.
            CastSecurityChanged?.Invoke(security, IsCustomBusiness, SelectedSecurities);
        }

    }
}
