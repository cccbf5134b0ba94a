namespace Weldalio.Sdk
{
    /// <summary>
    /// A value that can tell whether it is usable: IsBad is true for a default or invalid instance.
    /// </summary>
    public interface IVerifyable
    {
        bool IsBad { get; }
    }
}
