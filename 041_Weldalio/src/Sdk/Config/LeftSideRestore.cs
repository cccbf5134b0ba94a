/*
 * Holds one settable boolean flag, Restore, with no other logic.
 */
namespace Weldalio.Sdk.Config
{
    public class LeftSideRestore
    {
        public bool Restore { get; set; }
    }
}
