using Product.B2B;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Programs
{
    /// <summary>
    /// An edition's product settings as its start hands them on (B2BProduct's constructor: the factory's
    /// config, Initialize, its SpecialConfigMap given to Helpers), read where the library reads them.
    /// </summary>
    public class B2BEditionConfigTests
    {
        [Fact]
        public void EditionSwitchesResourceMapAndHiddenColumnsReachTheLibrary()
        {
            var saved = Helpers.SpecialConfigMap;
            try
            {
                // What NormeVik's InstanceFactory.CreateSpecialConfigInstance makes (the factory holds WPF pages, which do not load here).
                IConfig config = new Product.B2B.NormeVik.SpecialConfig();
                config.Initialize();
                Helpers.SpecialConfigMap = config.SpecialConfigMap;

                Assert.True(Helpers.GetSpecialConfig(Functions.NormeVikZixun));
                Assert.Equal("TitleTag.Wealth", Helpers.GetSpecialResourceKey("TitleTag.Financing"));
                Assert.Equal("TitleTag.Other", Helpers.GetSpecialResourceKey("TitleTag.Other"));
                Assert.True(Helpers.IsNeedHideGridHeader((int)QuoteFields.RiseLimitState.FieldID));
                Assert.False(Helpers.IsNeedHideGridHeader((int)QuoteFields.jlr.FieldID));
            }
            finally
            {
                Helpers.SpecialConfigMap = saved;
            }
        }
    }
}
