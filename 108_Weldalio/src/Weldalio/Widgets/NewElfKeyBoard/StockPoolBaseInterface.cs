namespace Weldalio.Widgets.NewElfKeyBoard
{
    /// <summary>
    /// A keyboard-elf pool as PoolManagerBase.RegistryPoolToManager takes it: the manager orders
    /// the pools by Priority, lowest first.
    /// </summary>
    public interface StockPoolBaseInterface
    {
        int Priority { get; set; }
    }
}
