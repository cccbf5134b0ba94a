namespace Weldalio.Widgets.NewElfKeyBoard.StockPool
{
    /// <summary>
    /// The service codes the keyboard spirit's cloud pool traces its slow or timed-out queries under (written from
    /// CloudElfKeyboardPool, its caller; no file gives the code, so it takes the next free one after the trace codes
    /// the other modules send, 10000699).
    /// </summary>
    public enum ErrorEnums
    {
        elf_cloud_skey_out_time = 10000700,
    }
}
