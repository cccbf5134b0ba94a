namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// How the program was started: on its own, or as the child of a host process that drives it.
    /// </summary>
    public enum PrimaryStartupRole
    {
        StandaloneWeldalio,
        LumiChild,
        PrisalinChild,
    }
}
