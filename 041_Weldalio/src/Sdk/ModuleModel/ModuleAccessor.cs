/*
 * Wraps MEF: ModuleAccessor aggregates catalogs of exported parts from a type's assembly or a
 * directory, and ModuleContainer composes parts from such an aggregate.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;

namespace Weldalio.Sdk.ModuleModel
{
    public class ModuleAccessor : AggregateCatalog
    {
        public void add_from_type(Type type)
        {
            this.Catalogs.Add(new AssemblyCatalog(type.Assembly));
        }

        public void add_from_directory(string path)
        {
            // DirectoryCatalog scans the DLL files in that folder.
            this.Catalogs.Add(new DirectoryCatalog(path));
        }
    }

    public class ModuleContainer : CompositionContainer
    {
        public ModuleContainer(ModuleAccessor catalog)
            : base(catalog)
        {
        }
    }
}
