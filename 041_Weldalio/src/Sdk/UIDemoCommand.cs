/*
 * Runs a UI demo plugin on the WPF dispatcher thread. On first use it scans Tools/UIDemo under the
 * application base directory for DLLs. It loads each DLL through PluginSignatureLoader and takes
 * the first exported concrete class implementing IWeldalioContextPluginLoader. The instance is
 * cached, so later calls skip the scan and just call Run with the shared context. Failures are
 * shown in ExceptionBox dialogs instead of being thrown.
 */
using Weldalio.Context;
using Weldalio.Plugin;
using Weldalio.Sdk;
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace Weldalio.Sdk
{
    public class UIDemoCommand : IDebugCommand
    {
        /// <summary>
        /// Set only after a successful CreateInstance; while it is null, each call rescans the
        /// folder.
        /// </summary>
        private IWeldalioContextPluginLoader Loader;
        private Type PluginLoadType;
        public void Excute(bool silent)
        {
            // BeginInvoke queues the work, so Excute returns before any loading or running, and
            // exceptions never reach its caller.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Loader == null)
                {
                    var folder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tools", "UIDemo");
                    if (Directory.Exists(folder))
                    {
                        var files = Directory.GetFiles(folder, "*.dll");
                        // Sorting makes the choice predictable when several DLLs contain a
                        // matching type; for example, a.dll is checked before b.dll.
                        Array.Sort(files, StringComparer.InvariantCulture);
                        try
                        {
                            foreach (var file in files)
                            {
                                var pluginAssembly = PluginSignatureLoader.LoadFromVerified(file);
                                // A null result just skips that file, but a
                                // PluginSignatureRejectException ends the whole scan.
                                if (pluginAssembly == null) continue;
                                var allTypes = pluginAssembly.GetExportedTypes();
                                // GetExportedTypes limits the search to public types, and
                                // Activator.CreateInstance later also needs a public parameterless
                                // constructor.
                                PluginLoadType = allTypes.FirstOrDefault(type => typeof(IWeldalioContextPluginLoader).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract);
                                if (null != PluginLoadType)
                                {
                                    break;
                                }
                            }
                            if (null != PluginLoadType)
                            {
                                // If the cast gives null, Loader stays null and the else branch
                                // below reports that no plugin was found.
                                Loader = Activator.CreateInstance(PluginLoadType) as IWeldalioContextPluginLoader;
                            }
                        }
                        catch (PluginSignatureRejectException pse)
                        {
                            ExceptionBox.ShowDialog("UIDemoPlugin 签名校验未通过，拒绝加载", pse);
                        }
                        catch (Exception ex)
                        {
                            ExceptionBox.ShowDialog("加载UIDemo异常", ex);
                        }
                    }
                }
                if (Loader != null)
                {
                    try
                    {
                        Loader.Run(WeldalioContextHelper.WeldalioContext);
                    }
                    catch (Exception ex)
                    {
                        ExceptionBox.ShowDialog("UIDemo Run 异常", ex);
                    }
                }
                else
                {
                    // This branch is also reached when the folder is missing or when loading
                    // failed after its own dialog.
                    ExceptionBox.ShowDialog("UIDemoPlugin", new Exception("没有发现可用的UIDemoPlugin， 请在将Plugin放在Tools/UIDemo/目录下"));
                }
            }));
        }

        /// <summary>
        /// This is an explicit interface implementation, so the property can be read only through
        /// an IDebugCommand reference.
        /// </summary>
        WeldalioDebugCode IDebugCommand.code
        {
            get;
        }
    }
}
