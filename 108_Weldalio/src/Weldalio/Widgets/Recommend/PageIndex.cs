namespace Weldalio.Widgets.Recommend
{
    /// <summary>
    /// The analytics ids that the self-stock recommendation widget sends its page actions with
    /// (WeldalioBratenor.SendActionInPage).
    /// </summary>
    public enum PageIndex
    {
        Act_SelfStockRecommend_ShutMsg = 458787,
        Act_SelfStockRecommend_Open = 458788,
        Act_SelfStockRecommend_AddSelfStock = 458789,
        Act_SelfStockRecommend_EvaluateUse = 458790,
        Act_SelfStockRecommend_EvaluateEnter = 458791,
        Act_SelfStockRecommend_CloseRecommond = 458792,
    }
}
