namespace Weldalio.Table
{
    /// <summary>
    /// A table that takes its business (columns, sort, menus) from outside.
    /// </summary>
    public interface IWeldalioTableInjection
    {
        void SetBussiness(TableBusinessBase bussiness);
    }
}
