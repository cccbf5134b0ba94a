/*
 * Immutable pair of bell phase and security, plus the event args that carry it. ToLegacyImageType
 * maps a phase onto the older ImageType enum; None and any unmapped phase become ImageType.None.
 */
using System;
using Weldalio.Core;
using Weldalio.Sdk.Warn;

namespace Weldalio.Sdk.StockWarn.Core.Model;

/// <summary>铃铛的状态:所处阶段与对应的股票。</summary>
public sealed class BellState
{
    /// <summary>
    /// Shared default: no phase, with a bad security.
    /// </summary>
    public static readonly BellState None = new(BellPhase.None, Security.BadSecurity);

    public BellState(BellPhase phase, Security security)
    {
        Phase = phase;
        Security = security;
    }

    public BellPhase Phase { get; }
    public Security Security { get; }

    public bool HasFlashing => Phase == BellPhase.Flashing;

    /// <summary>
    /// Enabled maps to Able and Disabled to DisAble. Any other phase falls to None.
    /// </summary>
    public ImageType ToLegacyImageType() => Phase switch
    {
        BellPhase.Flashing => ImageType.Flashing,
        BellPhase.Enabled => ImageType.Able,
        BellPhase.Disabled => ImageType.DisAble,
        _ => ImageType.None,
    };
}

public sealed class BellStateChangedEventArgs : EventArgs
{
    public BellStateChangedEventArgs(BellState state) => State = state;
    public BellState State { get; }
}
