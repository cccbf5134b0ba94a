namespace Weldalio.Sdk
{
    /// <summary>
    /// The parameter of ConsoleCommands.active_sub_page_tabitem: which tab of which page to show
    /// (primary key, then the secondary key under it), where the request came from, and the cast
    /// the tab is to take once shown.
    /// </summary>
    public class sub_page_path_args
    {
        public sub_page_path_args(string primary_key, string secondary_key, string page_name)
        {
            this.primary_key = primary_key;
            this.secondary_key = secondary_key;
            this.page_name = page_name;
        }

        public string primary_key;

        public string secondary_key;

        public string page_name;

        /// <summary>The page the path is for (076's favourites page reads it under this name).</summary>
        public string target_type => page_name;

        public where_from_type from_type;

        /// <summary>The security or block cast the tab takes once shown.</summary>
        public KeyboardElfResultCastArgs extra_agrs;

        /// <summary>The cast of a row picked in the belongs list.</summary>
        public KeyboardElfResultCastArgs belongs_agrs;
    }
}
