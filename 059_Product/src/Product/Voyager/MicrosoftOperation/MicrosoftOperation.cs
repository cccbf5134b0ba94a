using System.Threading.Tasks;

namespace Product.Voyager.MicrosoftOperation
{
    /// <summary>
    /// STAND-IN for the Microsoft Store's licence check of the store package: the store's services are
    /// not reachable from this code base, so the package is never found licensed and Validate answers
    /// false (unpaid); the start then skips what it guards.
    /// </summary>
    public static class MicrosoftOperation
    {
        public static Task<bool> Validate() => Task.FromResult(false);
    }
}
