namespace Weldalio.Table
{
    /// <summary>
    /// Every face of the quote table together, as its name says.
    /// </summary>
    public interface IAllTableInterface : ITablePropertyInterface, ITableStyleInterface, IWeldalioTableInterface
    {
    }
}
