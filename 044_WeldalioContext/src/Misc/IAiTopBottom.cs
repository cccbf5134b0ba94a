/*
 * Opens a details window; a call that omits the flag passes true.
 */
namespace Weldalio.Context.Misc
{
    public interface IAiTopBottom: IWeldalioInterface
    {
        /// <summary>
        /// 跳转详情页面
        /// </summary>
        /// <param name="isFirstBuy">快速建仓。长期趁低。</param>
        void ShowDetailsWindow(bool isFirstBuy = true);
    }
}
