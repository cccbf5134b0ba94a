namespace Weldalio.Widgets.NewElfKeyBoard.StockPool
{
    /// <summary>
    /// The service codes the keyboard spirit's cloud pool traces its slow or timed-out queries under (CloudElfKeyboardPool
    /// sends them), after the trace codes the other modules send (10000699).
    /// </summary>
    public enum ErrorEnums
    {
        elf_cloud_skey_out_time = 10000700,
    }
}
