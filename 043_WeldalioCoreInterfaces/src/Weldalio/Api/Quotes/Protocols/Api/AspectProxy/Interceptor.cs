/*
 * Loads and runs a module's provider plugin when Before is called. The DLL in the Providers folder
 * beside the application is first checked by PluginVerifierFacade. Each exported concrete
 * IPluginLoader is then created and run with the given data accessor. Static state shared by all
 * instances means each path is tried only once per process.
 */
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Plugin;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Weldalio.Api.Quotes.Protocols.Api.AspectProxy
{
    /// <summary>
    /// 无需横切实现return语法
    /// </summary>
    public abstract class ServiceAtribute : Attribute
    {
        public abstract void Before(IDataAccessor accessor);
    }

    public class BusinessServiceAttribute : ServiceAtribute
    {
        /// <summary>
        /// Shared by every instance, so Before calls for all modules run one at a time, including
        /// the plugin Run calls made inside the lock.
        /// </summary>
        private static object _lock = new object();

        private static List<string> LoadedModles = new List<string>();

        private string _moduleName;

        /// <inheritdoc />

        public BusinessServiceAttribute(string moduleName)
        {
            _moduleName = moduleName;
        }      

        /// <inheritdoc />
        public override void Before(IDataAccessor dataAccessor)
        {
            lock(_lock)
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Providers", $"Weldalio.Provider.{_moduleName}.dll");
                if (!string.IsNullOrEmpty(path) && !LoadedModles.Contains(path))
                {
                    // The path is recorded before File.Exists, so a DLL missing on the first call
                    // is not looked for again later.
                    LoadedModles.Add(path);
                    if (File.Exists(path))
                    {
                        LoadAndRunPlunin(path, dataAccessor);
                    }
                }
            }
        }        

        private void LoadAndRunPlunin(string path, IDataAccessor dataAccessor)
        {
            var verifier = PluginVerifierFacade.Current;
            string? message = null;
            // With no verifier or a failed check, nothing loads and nothing is logged.
            if (verifier is null || !verifier.TryLoadSafe(path, null, out var asm, out message))
            {
                return;
            }

            // One try covers the whole loop, so an exception from one loader skips the remaining
            // types in that assembly.
            try
            {
                var ts = asm.GetExportedTypes();
                foreach (var t in ts)
                {
                    if (typeof(IPluginLoader).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
                    {
                        if (Activator.CreateInstance(t) is IPluginLoader loader)
                        {
                            loader.Run(dataAccessor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // 插件加载/执行失败写入 Trace.WriteLine
                System.Diagnostics.Trace.WriteLine($"[BusinessServiceAttribute] 插件加载/执行异常, module={_moduleName} | {ex.Message}");
            }
        }
    }
}
