namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// The sub-page factories' CreateLevel2BondsTestSubPage entry: the Level-2 bonds sub-page under the
    /// name that entry gives it.
    /// </summary>
    public class Level2BondsTestSubPage : Level2BondsSubPage
    {
        public Level2BondsTestSubPage(string key) : base(key)
        {
        }
    }
}
