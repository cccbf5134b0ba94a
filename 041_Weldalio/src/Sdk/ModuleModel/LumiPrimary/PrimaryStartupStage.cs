namespace Weldalio.Sdk.ModuleModel.LumiPrimary
{
    /// <summary>
    /// The startup stage a joint build traces; the stages are numbered by the host process.
    /// </summary>
    public enum PrimaryStartupStage
    {
    }
}
