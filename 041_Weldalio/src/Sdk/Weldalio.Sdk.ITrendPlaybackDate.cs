/*
 * Holds the settable play date for trend playback.
 */
using Weldalio.Core;
using Weldalio.Context;
using GalvoLin.Abstractions;
using System;

namespace Weldalio.Sdk
{
    public interface ITrendPlaybackDate
    {
        DateTime PlayDate { set; get; }
    }
}
