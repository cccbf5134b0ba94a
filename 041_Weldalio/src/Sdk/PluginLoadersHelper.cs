/*
 * Finds plugin DLLs in a folder, loads each one only through PluginSignatureLoader's verification,
 * and creates concrete exported classes that implement a requested type. Load works through the
 * DLLs on a background task and runs each IPluginLoader against the quotes data accessor, then
 * schedules the post-startup sweep. CreateToolInstance searches the same way synchronously and
 * returns the first match. A rejected or failing DLL is reported to the APM center and logged, and
 * the scan moves on to the next file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Interface.Plugin;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ClientMonitor;
using ModuleType = Weldalio.Sdk.ClientMonitor.ModuleType;

namespace Weldalio.Sdk
{
public static class PluginLoadersHelper
{
    /// <summary>
    /// A missing folder or a folder with no DLLs returns at once, before the sweep is scheduled.
    /// Otherwise Load returns without waiting for the plugins to load.
    /// </summary>
    public static void Load(string directoryPath)
    {
        if (!Directory.Exists(directoryPath))
        {
            Logger.Info("Directory not found: " + directoryPath);
            return;
        }

        var dllFiles = Directory.GetFiles(directoryPath, "*.dll");
        if (!dllFiles.Any())
            return;

        Task.Run(() =>
        {
            // Sorting with the invariant culture gives the same load order, and so the same order
            // of Run calls, on every machine for the same file names.
            Array.Sort(dllFiles, StringComparer.InvariantCulture);
            foreach (var dllFile in dllFiles)
            {
                try
                {
                    var assembly = PluginSignatureLoader.LoadFromVerified(dllFile);
                    var types = assembly.GetExportedTypes();
                    foreach (var type in types)
                    {
                        if (typeof(IPluginLoader).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract)
                        {
                            // Each type is created through its public parameterless constructor;
                            // one that throws skips the remaining types of that DLL.
                            var loader = Activator.CreateInstance(type) as IPluginLoader;
                            loader?.Run(Weldalio.Api.Quotes.Protocols.Api.DataCenterService.Current.DataAccessor);
                        }
                    }
                }
                catch (PluginSignatureRejectException e)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo { WidgetName = "PluginLoadersHelper", Business = "Load" }, e);
                    Logger.Error("Plugin signature rejected: " + dllFile);
                }
                catch (Exception e)
                {
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                        new WidgetStatisticInfo { WidgetName = "PluginLoadersHelper", Business = "Load" }, e);
                    Logger.Error("PluginLoadersHelper.Load error:" + dllFile + " " + e.Message);
                }
            }
        });
        PostStartupSweep.ScheduleOnce();
    }

/// <summary>
/// Returns the first concrete exported class assignable to T, scanning DLLs in invariant-culture
/// order. Returns null when the folder is missing or nothing matches; rejected or failing files are
/// only skipped.
/// </summary>
public static T CreateToolInstance<T>(string path) where T : class
{
    if (Directory.Exists(path))
    {
        string[] files = Directory.GetFiles(path, "*.dll");
        Array.Sort(files, StringComparer.InvariantCulture);
        foreach (string file in files)
        {
            try
            {
                Assembly assembly = PluginSignatureLoader.LoadFromVerified(file);
                Type[] types = assembly.GetExportedTypes();
                foreach (Type type in types)
                {
                    if (typeof(T).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract)
                    {
                        object plugin = Activator.CreateInstance(type);
                        return plugin as T;
                    }
                }
            }
            catch (PluginSignatureRejectException e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "PluginLoadersHelper", Business = "CreateToolInstance" }, e);
                Logger.Error("Plugin signature rejected: " + file);
            }
            catch (Exception e)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(
                    new WidgetStatisticInfo { WidgetName = "PluginLoadersHelper", Business = "CreateToolInstance" }, e);
                Logger.Error("Load error:" + file + " " + e.Message);
            }
        }
    }
    return default(T);
}
}
}
