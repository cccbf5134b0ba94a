namespace Weldalio.Context
{
    /// <summary>
    /// Implements IBratenor with no members of its own.
    /// </summary>
    class Bratenor : IBratenor
    {
    }
}
