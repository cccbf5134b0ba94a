using Weldalio.Core;
using Weldalio.DataModel.Business;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Reads a security's trading status from its stop brand.
    /// </summary>
    public class ProductStatusHelper
    {
        private readonly Security _security;
        private readonly string _stopBrand;

        public ProductStatusHelper(Security security, string stopBrand)
        {
            _security = security;
            _stopBrand = stopBrand;
        }

        /// <summary>
        /// A temporary suspension: a Shenzhen stop brand starting with 'H', the code the header
        /// widgets show as 临时停牌.
        /// </summary>
        public bool IsTemporayStop()
        {
            return _security != null && !string.IsNullOrEmpty(_stopBrand)
                && _security.Market.ParentMarket == Markets.ShenzhenIndex && _stopBrand[0] == 'H';
        }
    }
}
