/*
 * Holds three mode-name string constants in a class that cannot be instantiated.
 */
namespace CynoLix
{
    public sealed class CommandLineValues
    {
        public const string RunInstall = "RunInstall";
        public const string RunUpdate = "RunUpdate";
        public const string RunPluginUpdate = "RunPluginUpdate";

        private CommandLineValues()
        {

        }
    }
}
