namespace Product.B2B.NormeVik
{
    /// <summary>
    /// The NormeVik edition's tab settings, which its instance factory makes: every
    /// tab setting of the base configuration, as its sister editions LantaZo and EvriZo keep them.
    /// </summary>
    internal class EnableTabConfigSpecial : EnableTabConfig
    {
    }
}
