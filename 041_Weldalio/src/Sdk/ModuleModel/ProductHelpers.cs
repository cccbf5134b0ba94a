using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Threading;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Start-up services of a product's application: its last-chance exception handlers and the
    /// process-wide settings (<see cref="GlobalSetting"/>) read from GlobalSetting.json beside the program.
    /// </summary>
    public static class ProductHelpers
    {
        /// <summary>
        /// The file under users\ whose presence switches the client to software rendering.
        /// </summary>
        public const string SoftLinkName = "softlink";

        public const string GlobalSettingFileName = "GlobalSetting.json";

        internal static GlobalSetting Setting { get; private set; } = new GlobalSetting();

        /// <summary>
        /// Reads GlobalSetting.json beside the program (no file, or one that does not parse, keeps
        /// the defaults) and starts the local pipe endpoint under the name it gives.
        /// </summary>
        public static void ApplyGlobalSetting()
        {
            Setting = ReadGlobalSetting(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GlobalSettingFileName));
            PipeServiceHost.Instance.Start(Setting.PipeName);
        }

        /// <summary>
        /// Applies the settings that UI tests rely on: the automation peers of the controls.
        /// </summary>
        public static void ApplyTestSetting()
        {
            Weldalio.UI.Tools.AutomationPeerHelper.IsEnableAutomationPeer = Setting.IsEnableAutomationPeer;
        }

        internal static GlobalSetting ReadGlobalSetting(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    return JsonSerializer.Deserialize<GlobalSetting>(File.ReadAllText(path)) ?? new GlobalSetting();
                }
            }
            catch (Exception e)
            {
                Logger.Error("ReadGlobalSetting " + path + ": " + e.Message);
            }
            return new GlobalSetting();
        }

        public static void FinalHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error("Unhandled exception on the UI thread: " + e.Exception);
        }

        public static void TaskExceptionHandler(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Logger.Error("Unobserved task exception: " + e.Exception);
            e.SetObserved();
        }

        public static void FinalHandlerFromUnUIThread(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Error("Unhandled exception: " + e.ExceptionObject);
        }
    }
}
