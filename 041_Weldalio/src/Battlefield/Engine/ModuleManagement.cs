/*
 * Keeps a process-wide catalog of module metadata and creates widgets by type name from it. The
 * static constructor loads the catalog once, from every DLL in the modules directory. LayoutCell
 * is built directly; any other type name is looked up across the widget metadata of all loaded
 * modules, and the first match creates the widget. Loading errors are swallowed, so an unreadable
 * or malformed DLL is simply missing from the catalog.
 */
namespace Battlefield.Engine
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Battlefield.Core;

    public static class ModuleManagement
    {
        static ModuleManagement()
        {
            // Runs once, before the first use of the class, so DLLs added to the directory later
            // are not seen.
            ModuleManagement.LocalModules = ModuleManagement.LoadLocalModules(Environment.ModulesDirectory);
        }

        public static IEnumerable<ModuleMetaData> LocalModules { get; private set; }

        public static NewWidget CreateWidget(string widget_type)
        {
            if (widget_type == typeof(LayoutCell).FullName)
            {
                return new LayoutCell();
            }
            // First throws InvalidOperationException when no loaded module declares the type, for
            // example when its DLL failed to load.
            return ModuleManagement.LocalModules.SelectMany(
                mmd => 
                    mmd.WidgetMetaDatas).First(
                        wmd => 
                            wmd.WidgetType == widget_type).CreateWidget();
        }

        private static IEnumerable<ModuleMetaData> LoadLocalModules(string module_directory)
        {
            try
            {
                List<ModuleMetaData> mmd_s = new List<ModuleMetaData>();
                foreach (string path in Directory.GetFiles(module_directory, "*.dll"))
                {
                    try
                    {
                        ModuleMetaData mmd = ModuleMetaData.LoadFrom(path);
                        mmd_s.Add(mmd);
                    }
                    catch
                    {
                        // 忽略所有错误
                    }
                }
                return mmd_s;
            }
            catch (Exception)
            {
                // If the directory itself cannot be listed, the catalog is empty instead of the
                // exception escaping the static constructor, which would leave the whole class
                // unusable.
                return new List<ModuleMetaData>();
            }
        }
    }
}
