/*
 * Plain data holder for one left side bar entry; Function carries the key used to open it.
 */
using Weldalio.Context;

namespace Weldalio.Context
{
    internal class LeftBarFunction : ILeftBarFunction
    {
        public string Function { get; set; }
        public string Description { get; set; }
        public string Tips { get; set; }
    }
}
