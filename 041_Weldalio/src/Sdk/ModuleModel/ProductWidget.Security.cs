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
    }
}
