namespace Weldalio.Widgets.NewElfKeyBoard
{
    /// <summary>
    /// Where a keyboard-elf pool takes its securities from (StockPoolAbstraction.PoolType); the
    /// members are the ones the pools' creators name.
    /// </summary>
    public enum StockFromWhereType
    {
        F10_By_Finance,
        FunctionalPlate
    }
}
