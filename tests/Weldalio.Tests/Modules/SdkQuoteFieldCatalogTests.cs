using System.Collections.Generic;
using Weldalio.Core;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// The old SDK's field catalog (041 Sdk/QuoteField.cs), now part of the core QuoteField that the
    /// modules' replies are keyed by: each named field keeps its own id, so a reply row found by id
    /// is found by the catalog name, and two catalog names never stand for one field.
    /// </summary>
    public class SdkQuoteFieldCatalogTests
    {
        [Fact]
        public void CatalogNamesKeepTheirIdsInReplyRows()
        {
            var row = new Dictionary<Field, string> { [QuoteField.FromID(10)] = "12.34", [QuoteField.FromID(55)] = "name" };

            Assert.Equal(10u, QuoteField.latest.FieldID);
            Assert.Equal("12.34", row[QuoteField.latest]);
            Assert.Equal("name", row[QuoteField.security_name]);
            Assert.False(row.ContainsKey(QuoteField.full_code));
            Assert.NotEqual(QuoteField.latest, QuoteField.security_name);
        }
    }
}
