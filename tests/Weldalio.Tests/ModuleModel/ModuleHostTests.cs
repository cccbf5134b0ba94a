using System;
using System.ComponentModel.Composition;
using System.Linq;
using Weldalio.Sdk.ModuleModel;
using Xunit;

namespace Weldalio.Tests.ModuleModel
{
    /// <summary>
    /// ViewableModule's virtual members return WPF types, so under Mono no module type loads; these
    /// tests cover the host's catalogue and product lookup, which do not need one.
    /// </summary>
    public class ModuleHostTests
    {
        public interface IProbePart { }

        [Export(typeof(IProbePart))]
        public class ProbePart : IProbePart { }

        [Fact]
        public void TheModuleCatalogueSeesAssembliesAddedAfterTheContainerWasBuilt()
        {
            var catalog = new ModuleAccessor();
            var container = new ModuleContainer(catalog);
            Assert.Empty(container.GetExportedValues<IProbePart>());

            catalog.add_from_type(typeof(ProbePart));

            Assert.IsType<ProbePart>(container.GetExportedValues<IProbePart>().Single());
        }

        [Fact]
        public void TypeDiscoveryReturnsOnlyConcreteImplementations()
        {
            var types = ModuleHost.GetTypesByInterfaceFromFile<IProbePart>(typeof(ModuleHostTests).Assembly).ToList();

            Assert.Equal(new[] { typeof(ProbePart) }, types);
            Assert.Empty(ModuleHost.GetTypesByInterfaceFromFile<IProbePart>(null));
        }

        [Fact]
        public void ProductsAreCreatedOnlyFromProductTypes()
        {
            Assert.Throws<InvalidOperationException>(() => ModuleHost.CreateProduct("Product.Voyager.NoSuchProduct"));
            Assert.Throws<InvalidOperationException>(() => ModuleHost.CreateProduct(typeof(ProbePart).FullName));
        }
    }
}
