using Weldalio.Core;
using Weldalio.Plugins;
using Xunit;

namespace Weldalio.Tests.Plugins
{
    public class LgtWebDirectorTests
    {
        [Fact]
        public void Page_address_follows_the_security_and_falls_back_to_the_default_index()
        {
            var director = new LgtWebMTDirector();

            Assert.Equal("https://community.example/m/guba/600000?injectAdaptive=true",
                director.GetUrlDelegate(new Security("USHA600000")));
            Assert.Equal("https://community.example/m/guba/1A0001?injectAdaptive=true",
                director.GetUrlDelegate(Security.BadSecurity));
        }
    }
}
