using System.Collections.Generic;
using System.Windows;
using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// The security of the product's quotation page.
    /// </summary>
    public abstract partial class ProductWidget
    {
        /// <summary>
        /// The security the quotation page shows, when that page has been made.
        /// </summary>
        public abstract bool TryGetQuotationPageSecurity(out Security quotationPageSecurity);

        /// <summary>
        /// The current security as each page left it (<see cref="GotoPage(string)"/> keeps it on leaving a page),
        /// which the Voyager main widget makes current again when the user goes back to that page.
        /// </summary>
        public Dictionary<FrameworkElement, Security> PageSecurityMap { get; } = new Dictionary<FrameworkElement, Security>();
    }
}
