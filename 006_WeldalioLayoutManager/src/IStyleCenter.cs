namespace Weldalio.LayoutManager
{
    /// <summary>
    /// The look of every docking view: font and brush resource keys and the rounded corners.
    /// Called without keys, the Update methods apply the keys already given again (after a theme
    /// or font change).
    /// </summary>
    public interface IStyleCenter
    {
        void UpdateFontsFromKey(DockingFontKeys fontKeys = null);

        void UpdateStylesFromKey(DockingBrushKeys brushKeys = null);

        void UpdateDockingDisplay(DockingDisplayMap displayMap);
    }
}
