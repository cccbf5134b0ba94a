/*
 * Carries the business key and culture for a news configuration query; both start null.
 */
using System.Globalization;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Api.Quotes.OrdersLevel
{
    class NewsConfigQuery : IQueryNewsConfigParameters
    {
        public string Business { get; set; }
        public CultureInfo CultureInfo { get; set; }
    }
}
