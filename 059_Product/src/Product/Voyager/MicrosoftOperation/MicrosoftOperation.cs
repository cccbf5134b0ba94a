using System.Threading.Tasks;

namespace Product.Voyager.MicrosoftOperation
{
    /// <summary>
    /// Stand-in for the Microsoft Store's licence check of the store package: the store's services are
    /// not reached here, so the package is never found licensed and Validate answers
    /// false (unpaid); the start then skips what it guards.
    /// </summary>
    public static class MicrosoftOperation
    {
        public static Task<bool> Validate() => Task.FromResult(false);
    }
}
