namespace Weldalio.Table
{
    /// <summary>
    /// What a table is for, where its sort differs (TableBusinessBase.TableFunction); 0, the
    /// property's default, is an ordinary quote table.
    /// </summary>
    public static class TableFunction
    {
        /// <summary>An ETF table: its securities are not fetched as a whole market.</summary>
        public const int ETF = 1;

        /// <summary>The Hong Kong favourites table.</summary>
        public const int MyFavourite_HK = 2;
    }
}
