using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    /// <summary>
    /// The limit-up gene plug-in's fields: a field made from a column's bound id carries the id's
    /// name and no colour key of its own.
    /// </summary>
    public class LimitupGenePluginFieldTests
    {
        [Fact]
        public void AFieldMadeFromAnIdHasItsNameAndNoColourKey()
        {
            var field = GeneField.FromID(9);

            Assert.Equal("nextday_rise_rate", field.DisplayName);
            Assert.Null(field.Color);
        }
    }
}
