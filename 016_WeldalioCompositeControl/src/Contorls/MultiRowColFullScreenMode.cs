namespace Weldalio.CompositeControl.Contorls;

/// <summary>
/// What the multi-stock grid's full-screen switch does: expand the focused panel over the grid
/// (the default), or ask the host to open that security's quotation page.
/// </summary>
public enum MultiRowColFullScreenMode
{
    Expand,
    GoToQuotation,
}
