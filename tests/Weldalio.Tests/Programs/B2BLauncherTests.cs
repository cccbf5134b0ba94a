using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Product.B2B;
using Weldalio.B2B;
using Xunit;

namespace Weldalio.Tests.Programs
{
    /// <summary>
    /// The 052 launcher's start: the product id of its string resource names an edition class in Product.B2B.dll,
    /// whose public static RunInstance (no arguments) it invokes. Read from the assembly's metadata, since the edition
    /// classes are WPF applications, which do not load here.
    /// </summary>
    public class B2BLauncherTests
    {
        [Fact]
        public void EveryProductIdNamesAnEditionWithItsRunInstance()
        {
            var app_list = (Dictionary<string, string>)typeof(ResourceUtil).Assembly.GetType("Weldalio.B2B.Program")
                .GetProperty("AppList", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            using var pe = new PEReader(File.OpenRead(typeof(EnableTabConfig).Assembly.Location));
            var reader = pe.GetMetadataReader();
            var entries = new HashSet<string>();
            foreach (var handle in reader.TypeDefinitions)
            {
                var type = reader.GetTypeDefinition(handle);
                foreach (var method in type.GetMethods().Select(reader.GetMethodDefinition))
                {
                    const MethodAttributes public_static = MethodAttributes.Public | MethodAttributes.Static;
                    if (reader.GetString(method.Name) == "RunInstance" && (method.Attributes & public_static) == public_static
                        && method.GetParameters().Count == 0)
                        entries.Add(reader.GetString(type.Namespace) + "." + reader.GetString(type.Name));
                }
            }

            Assert.NotEmpty(app_list);
            Assert.Empty(app_list.Values.Where(name => !entries.Contains(name)));
        }
    }
}
