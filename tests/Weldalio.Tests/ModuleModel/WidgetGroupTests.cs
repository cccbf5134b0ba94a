using Weldalio.Sdk.ModuleModel;
using Xunit;

namespace Weldalio.Tests.ModuleModel
{
    public class WidgetGroupTests
    {
        [Fact]
        public void GroupsMadeApartWithTheSameIdLinkTheirWidgets()
        {
            // Pages make their own numbered groups; a cast reaches the widgets whose group equals
            // the caster's.
            Assert.True(new WidgetGroup(91) == new WidgetGroup(91));
            Assert.False(new WidgetGroup(91) == new WidgetGroup(92));
            Assert.True(WidgetGroups.InLayout != WidgetGroups.NoGroup);
            Assert.False(WidgetGroups.NoGroup == null);
        }
    }
}
