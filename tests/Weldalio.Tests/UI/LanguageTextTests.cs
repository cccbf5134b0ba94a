using System.Reflection;
using Weldalio.UI;
using Xunit;

namespace Weldalio.Tests.UI
{
    public class LanguageTextTests
    {
        [Fact]
        public void Text_asked_without_conversion_comes_back_as_given()
        {
            // Theme.Languages hands out this instance; Theme itself needs PresentationFramework.
            var languages = (LanguageControler)typeof(LanguageControler)
                .GetProperty("Current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Under zh_cn, IsMustSimplifed false would convert Traditional to Simplified (a Windows
            // call); isNeedConvert false, as FinanceBoard and the plug-in titles pass it, keeps the text.
            Assert.Equal("港股交易狀態", languages.GetCurrentLanguageText("港股交易狀態", false, false));
        }
    }
}
