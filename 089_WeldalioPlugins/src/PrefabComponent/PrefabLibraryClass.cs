using Weldalio.Context;

namespace PrefabComponent
{
    /// <summary>
    /// The prefab component library's entry: a product hands it its context at start, before the
    /// library's components are made, and they read the product's services through it.
    /// </summary>
    public static class PrefabLibraryClass
    {
        /// <summary>The context the product handed in; null before <see cref="Initialize"/>.</summary>
        public static IWeldalioContext Context { get; private set; }

        public static void Initialize(IWeldalioContext context)
        {
            Context = context;
        }
    }
}
