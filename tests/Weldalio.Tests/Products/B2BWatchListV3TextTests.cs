using System.Linq;
using Product.B2B;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Products
{
    /// <summary>
    /// The V3 online watch list's text of securities ("code,market|..."), as its download replies give it: the plain
    /// form, the field form with the add time and price, a broken entry passed over.
    /// </summary>
    public class B2BWatchListV3TextTests
    {
        [Fact]
        public void PlainAndFieldEntriesAreReadAndABrokenOneSkipped()
        {
            var securities = ProtocolV3Helper.ParseToSecurities("600000,1|000001,2,20240105,10.5|broken");

            Assert.Equal(new[] { "600000", "000001" }, securities.Select(s => s.Code.ToString()));
            var fields = securities[1].UserSecurityFields;
            Assert.Equal("20240105", fields.OfType<UserSecurityAddTime>().Single().FieldValue);
            Assert.Equal("10.5", fields.OfType<UserSecurityAddPrice>().Single().FieldValue);
            Assert.Empty(ProtocolV3Helper.ParseToSecurities(" "));
        }
    }
}
