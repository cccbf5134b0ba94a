using System;
using Weldalio.Context;

namespace Weldalio.Table
{
    /// <summary>
    /// The services the quotation tables reach through one process-wide instance: the host's context
    /// and the converters and managers it registers once, through InitConvert, when the table
    /// infrastructure is set up (subscribers of InfrastructureInitializing do that).
    /// </summary>
    public partial class TableServiceProvider
    {
        public static TableServiceProvider Instance { get; } = new TableServiceProvider();

        public IWeldalioContext WeldalioContext { get; set; }

        public ITextConvert TextConvert { get; private set; }

        public IColorKeyConvert ColorKeyConvert { get; private set; }

        public IHeadSchemeInterface HeadSchemeService { get; private set; }

        public ISelfStockInterface SelfStockService { get; private set; }

        public IStockWarnInterface StockWarnService { get; private set; }

        public ICommonMenuInterface CommonMenuService { get; private set; }

        /// <summary>
        /// The quote server requests of the tables.
        /// </summary>
        public IRequestInterface RequestService { get; set; }

        public IMouseEventInterface MouseEventService { get; set; }

        /// <summary>
        /// Whether favourites can be pinned to the top of their table.
        /// </summary>
        public bool SelfStockPinEnabled { get; set; }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Raised for the host to register the table services.
        /// </summary>
        public event Action InfrastructureInitializing;

        /// <summary>
        /// Has the host register its services if no one has yet.
        /// </summary>
        public void EnsureInitialized()
        {
            if (!IsInitialized)
            {
                InfrastructureInitializing?.Invoke();
            }
        }

        public void InitConvert(IColorKeyConvert colorKeyConvert, ITextConvert textConvert, IHeadSchemeInterface headSchemeService,
            ISelfStockInterface selfStockService, IStockWarnInterface stockWarnService = null, ICommonMenuInterface commonMenuService = null)
        {
            ColorKeyConvert = colorKeyConvert;
            TextConvert = textConvert;
            HeadSchemeService = headSchemeService;
            SelfStockService = selfStockService;
            StockWarnService = stockWarnService;
            CommonMenuService = commonMenuService;
            // The table layer's own classes (businesses, menus, the control) read these services
            // from TableInternalInstance: the same services, handed on.
            var inner = TableInternalInstance.Instance;
            inner.InitConvert(colorKeyConvert, textConvert, headSchemeService, selfStockService, stockWarnService, commonMenuService, inner.TableBussinessFunction);
            IsInitialized = true;
        }
    }
}
