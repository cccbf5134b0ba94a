using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.UI.Presentation;

/// <summary>Bell visual resolved from a <see cref="BellState"/>.
/// <c>None</c> hides the bell entirely, <c>Flashing</c> shows the enabled glyph with a flash
/// animation, <c>Enabled</c> shows the steady glyph, <c>Disabled</c> shows the off glyph.</summary>
public readonly struct BellVisual
{
    public BellVisual(bool visible, bool flashing, BellGlyph glyph)
    {
        Visible = visible;
        Flashing = flashing;
        Glyph = glyph;
    }

    public bool Visible { get; }

    public bool Flashing { get; }

    public BellGlyph Glyph { get; }

    public static BellVisual From(BellState state)
    {
        // A null state resolves the same as None, so the bell is hidden.
        return From(state == null ? BellPhase.None : state.Phase);
    }

    public static BellVisual From(BellPhase phase)
    {
        switch (phase)
        {
            case BellPhase.Flashing:
                return new BellVisual(visible: true, flashing: true, BellGlyph.Enabled);
            case BellPhase.Enabled:
                return new BellVisual(visible: true, flashing: false, BellGlyph.Enabled);
            case BellPhase.Disabled:
                return new BellVisual(visible: true, flashing: false, BellGlyph.Disabled);
            // Any phase not listed above also lands here and hides the bell with no glyph.
            default: // None
                return new BellVisual(visible: false, flashing: false, BellGlyph.None);
        }
    }
}
