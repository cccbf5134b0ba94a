namespace Product.B2B
{
    /// <summary>
    /// Whether an edition's left navigation bar is shown (LeftIndexBarWidget.LeftNavigationState);
    /// every edition leaves it off, the only state the code names.
    /// </summary>
    public enum LeftNavigationState
    {
        Off,
    }
}
