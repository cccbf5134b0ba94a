namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A security header that shows its security's name (the index pages find the index's block by it).
    /// </summary>
    public interface ISecurityName
    {
        string SecurityName { get; }
    }
}
