namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A board that the multi-stock chart view shows beside each of its stocks: it is told it sits in
    /// that view and asked to lay out its control panels for it.
    /// </summary>
    public interface IMultiStockController
    {
        bool IsMultiStock { get; set; }

        void ControlPanelVisible();
    }
}
