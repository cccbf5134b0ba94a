/*
 * Declares two parameterless delegate types that return nothing.
 */
using Weldalio.Core;

namespace Product.Voyager
{
    public delegate void ShowHandler();
    public delegate void SaveDataHandler();
}
