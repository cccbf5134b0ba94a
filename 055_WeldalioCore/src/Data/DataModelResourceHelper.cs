using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Weldalio.Core.Data
{
    public static class DataModelResourceHelper
    {
        /// <summary>
        /// Parses the named resource text as one XML element.
        /// </summary>
        public static XElement LoadDataModelResourceToXElement(string sub_path)
        {
            return XElement.Parse(LoadDataModelResourceToString(sub_path));
        }

        public static string LoadDataModelResourceToString(string sub_path)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Resource names are the assembly's simple name plus ".Data." plus the sub path, e.g.
            // "Weldalio.Core" and "a.xml" give "Weldalio.Core.Data.a.xml".
            var path = assembly.FullName.Split(',')[0] + ".Data." + sub_path;
            using (var sr = new StreamReader(assembly.GetManifestResourceStream(path)))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
