/*
 * Defines string constants for left sidebar tabs, each value being the member name prefixed with
 * "LeftSideBar.".
 */
namespace Weldalio.Sdk
{
    public static class LeftSideBarTabNames
    {
        /// <summary>
        /// Being const, these values are compiled into calling assemblies, so changing one means
        /// rebuilding those callers.
        /// </summary>
        public const string Project = "LeftSideBar.Project";
        public const string AIWatch = "LeftSideBar.AIWatch";
        public const string AutoTask = "LeftSideBar.AutoTask";
        public const string Claw = "LeftSideBar.Claw";
        public const string Setting = "LeftSideBar.Setting";
        public const string Library = "LeftSideBar.Library";
        public const string Feedback = "LeftSideBar.Feedback";
        public const string Community = "LeftSideBar.Community";
        public const string SkillHub = "LeftSideBar.SkillHub";
        public const string Expert = "LeftSideBar.Expert";
    }
}
