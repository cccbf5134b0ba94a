using System;
using System.Linq;
using Battlefield.Engine;
using Xunit;

namespace Weldalio.Tests.Sdks
{
    public class BattlefieldModuleMetaDataTests
    {
        [Fact]
        public void ModuleDllDescribesItsWidgetsMethodsAndParameters()
        {
            // This test assembly carries a ModuleMetaData.xml resource, as a module DLL does.
            var module = ModuleMetaData.LoadFrom(typeof(BattlefieldModuleMetaDataTests).Assembly.Location);

            Assert.False(module.IsBad);
            Assert.Equal(Guid.Parse("6f1c2a9e-3b7d-4c55-9a0e-2d4f8b61c7aa"), module.UniqueID);
            Assert.Equal("StandardWidgets", module.ModuleName);
            Assert.Equal(new Version(1, 2, 3, 4), module.Version);
            Assert.Equal("标准组件", module.DisplayName.Zh_Cn);
            var widget = Assert.Single(module.WidgetMetaDatas);
            Assert.Equal("Battlefield.Standard.Widgets.ChartGroup", widget.WidgetType);
            Assert.Equal(new[] { "SetSecurity", "Refresh" }, widget.MethodMetaDatas.Select(m => m.MethodName));
            var parameter = Assert.Single(widget.MethodMetaDatas[0].ParameterMetaDatas);
            Assert.Equal(("code", "600000", "Code"), (parameter.ParameterName, parameter.DefaultValue, parameter.DisplayName.En_Us));
            // A method without parameters keeps no list.
            Assert.Null(widget.MethodMetaDatas[1].ParameterMetaDatas);
        }
    }
}
