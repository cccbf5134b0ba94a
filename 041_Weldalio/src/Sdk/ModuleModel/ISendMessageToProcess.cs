namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Marks a widget (108's security grid) whose messages may be handed on to another process.
    /// No caller reads a member through it, so it declares none.
    /// </summary>
    public interface ISendMessageToProcess
    {
    }
}
