using System;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The effects of a page switch, as bits: SwitchAnimation tests each with HasFlag, hides the
    /// outgoing page by the first of FadeOut, Rotation3DOut, FlowOutCenter that is set, reveals the
    /// incoming one by FlowInOneWay or FlowInCenter, and adds FadeIn to either.
    /// One bit each, in that order, Transform (the full-screen page's) last.
    /// </summary>
    [Flags]
    public enum AnimationType
    {
        FadeIn = 1,
        FadeOut = 2,
        FlowInOneWay = 4,
        FlowInCenter = 8,
        FlowOutCenter = 16,
        Rotation3DOut = 32,
        Transform = 64,
    }
}
