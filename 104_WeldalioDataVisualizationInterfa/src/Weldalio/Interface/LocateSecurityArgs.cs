using Weldalio.Sdk;

namespace Weldalio.Interface
{
    /// <summary>
    /// A security to locate in a grid, as the keyboard elf cast it; the grid hands it to its
    /// locate function.
    /// </summary>
    public class LocateSecurityArgs : DataGridBaseEventArgs
    {
        public LocateSecurityArgs(KeyboardElfResultCastArgs castArgs)
        {
            CastArgs = castArgs;
        }

        public KeyboardElfResultCastArgs CastArgs { get; }
    }
}
