namespace Weldalio.Interface
{
    /// <summary>
    /// Makes the security grid of a kind (registered under WidgetKeys.SecurityPaintGridAgent).
    /// </summary>
    public interface IPaintGridAgent
    {
        ISecurityGrid CreateSecurityPaintGrid(PaintGridType paintGridType);
    }
}
