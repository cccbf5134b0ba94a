/*
 * Reads a module's description from its DLL. LoadFrom loads the assembly, parses the embedded
 * "ModuleMetaData.xml" resource and fills the ID, names and version from its ModuleMetaData
 * element. It builds one WidgetMetaData per child of WidgetMetaDatas, and each one keeps the
 * loaded assembly for later instance creation. Instances come only from LoadFrom, because the
 * constructor is private.
 */
using Weldalio.Core;
namespace Battlefield.Engine
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;

    using Battlefield.Core;
    using Weldalio.Core.Protocols;

    public sealed class ModuleMetaData
    {
        private ModuleMetaData()
        {

        }

        public static ModuleMetaData LoadFrom(string module_dll_path)
        {
            // Any later failure, such as a missing element or an unparsable GUID or version,
            // throws out of LoadFrom after the assembly has already been loaded into the process.
            Assembly module_assembly = System.Reflection.Assembly.LoadFile(module_dll_path);
            const string mmd_xe_text_name = "ModuleMetaData.xml";
            string mmd_xe_text = Helpers.LoadResourceToString(module_assembly, mmd_xe_text_name);
            // Element searches the root's children, so the resource must wrap the ModuleMetaData
            // element in an outer root element.
            XElement mmd_xe = XElement.Parse(mmd_xe_text).Element(@"ModuleMetaData");

            ModuleMetaData mmd = new ModuleMetaData
            {
                UniqueID = Guid.Parse(mmd_xe.Element(@"UniqueID").Value),
                ModuleName = mmd_xe.Element(@"ModuleName").Value,
                DisplayName = MuiString.FromXElement(mmd_xe.Element(@"DisplayName")),
                Version = Version.Parse(mmd_xe.Element(@"Version").Value),
                WidgetMetaDatas = mmd_xe.Element(@"WidgetMetaDatas").Elements().Select(
                        wmd_xe => 
                            new WidgetMetaData(module_assembly, wmd_xe)).ToArray()
            };
            return mmd;
        }

        /// <summary>
        /// True only when ModuleName is null; LoadFrom sets it from XElement.Value, which is never
        /// null, or it throws.
        /// </summary>
        public bool IsBad { get { return this.ModuleName == null; } }

        public Guid UniqueID { get; private set; }
        public string ModuleName { get; private set; }
        public MuiString DisplayName { get; private set; }
        public Version Version { get; private set; }
        public WidgetMetaData[] WidgetMetaDatas { get; private set; }
    }
}
