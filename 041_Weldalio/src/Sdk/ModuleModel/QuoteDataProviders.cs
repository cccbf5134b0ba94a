/*
 * Declares a callback signature for horizontal scroll moves, carrying one boolean direction flag.
 */
using Weldalio.Core;
using Weldalio.Core.Data;

namespace Weldalio.Sdk.ModuleModel
{
    public delegate void HorScrollMoved(bool moveToLeft);
}
