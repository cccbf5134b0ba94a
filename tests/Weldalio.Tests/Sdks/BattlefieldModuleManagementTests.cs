using System.IO;
using System.Linq;
using Battlefield.Engine;
using Xunit;

namespace Weldalio.Tests.Sdks
{
    public class BattlefieldModuleManagementTests
    {
        [Fact]
        public void LoadsEveryModuleDllOfTheModulesFolderAndLeavesOutOneThatCannotLoad()
        {
            // The engine reads its Modules folder once, on first use: this test is its only user.
            string folder = Battlefield.Engine.Environment.ModulesDirectory;
            Directory.CreateDirectory(folder);
            // This test assembly carries a ModuleMetaData.xml resource, as a module DLL does.
            File.Copy(typeof(BattlefieldModuleManagementTests).Assembly.Location, Path.Combine(folder, "StandardWidgets.dll"), true);
            File.WriteAllText(Path.Combine(folder, "Broken.dll"), "not an assembly");

            var module = Assert.Single(ModuleManagement.LocalModules);
            Assert.Equal("StandardWidgets", module.ModuleName);
            Assert.Equal(new[] { "Battlefield.Standard.Widgets.ChartGroup" }, module.WidgetMetaDatas.Select(w => w.WidgetType));
        }
    }
}
