/*
 * Reads text resources embedded in the executing assembly and parses them as XML. Constants uses
 * this to load its request-type tables, reading the whole resource into a string before parsing
 * it.
 */
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Weldalio.Core.Internals
{
    public static class ResourceHelper
    {
        public static XElement LoadResourceToXElement(string sub_path)
        {
            return XElement.Parse(LoadResourceToString(sub_path));
        }
        public static string LoadResourceToString(string sub_path)
        {
            // If no resource has the built name, GetManifestResourceStream returns null and the
            // StreamReader constructor throws ArgumentNullException.
            Assembly? assembly = Assembly.GetExecutingAssembly();
            // The resource name is the assembly's simple name plus the sub path, e.g.
            // "Weldalio.Core.Data.RequestTypeV2Data.xml".
            string resource_name = assembly.FullName.Split(',')[0] + "." + sub_path;
            using Stream stream = assembly.GetManifestResourceStream(resource_name);
            using StreamReader reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
    }
}
