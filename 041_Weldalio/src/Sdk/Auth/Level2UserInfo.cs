namespace Weldalio.Sdk.Auth
{
    /// <summary>
    /// The library's holder of the Level-2 sign-in kind (089's component library reads it through
    /// <c>using Weldalio.Sdk.Auth</c>). It is set by the sign-in; until one sets it, it holds
    /// <see cref="L2LoginTypes.LoginNoLevel2"/>. 032's product-side Level2UserInfo keeps its own.
    /// </summary>
    public class Level2UserInfo
    {
        public static Level2UserInfo Instanse { get; } = new Level2UserInfo();

        public L2LoginTypes L2LoginTypes { get; set; }
    }

    /// <summary>
    /// The Level-2 sign-in kinds the library reads; zero is no Level-2 sign-in, as in 032's enum of
    /// the same name.
    /// </summary>
    public enum L2LoginTypes
    {
        LoginNoLevel2 = 0,
        // The sign-in of the big pool, for which the component library offers the market cloud map
        // (032's L2LoginTypes take 0-4).
        大池 = 5
    }
}
