/*
 * Names option keys as constants, written without leading dashes, which is the form
 * CommandLineArgs uses as its keys after trimming. The private constructor means the class only
 * holds constants and cannot be instantiated.
 */
namespace CynoLix
{
    public sealed class CommandLineKeys
    {
        public const string ForceLumiRepair = "ForceLumiRepair";
        public const string SkipLumiUpgradeDescription = "SkipLumiUpgradeDescription";
        public const string ClientVersion = "ClientVersion";
        public const string RunMode = "RunMode";
        public const string UserId = "UserId";
        public const string UserBinDir = "UserBinDir";
        public const string UpdateValue = "UpdateValue";
        public const string HistoryVersion = "HistoryVersion";
        public const string QsidFilePath = "QsidFilePath";
        public const string InstallPackageFilePath = "InstallPackageFilePath";
        public const string SilentUpdate = "SilentUpdate";
        public const string SilentInstall = "SilentInstall";
        public const string AddonOnly = "AddonOnly";
        /// <summary>
        /// Private and empty, so no instance can be created. Callers use the const members, which
        /// are inlined into their code.
        /// </summary>
        private CommandLineKeys()
        {

        }
    }
}
