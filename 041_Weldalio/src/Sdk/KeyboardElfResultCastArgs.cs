using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The parameter of a security cast (ConsoleCommands.keyboard_elf_result_cast and the page
    /// commands): the security to show and, when it was picked from a list, that list, its block,
    /// sort and position, so the target page can step through the same list.
    /// </summary>
    public class KeyboardElfResultCastArgs
    {
        public Weldalio.Core.Security new_security;

        /// <summary>
        /// The security the source showed beside the cast one (a linked index or underlying).
        /// </summary>
        public Weldalio.Core.Security link_security;

        public List<Weldalio.Core.Security> securities;

        public Weldalio.Core.Block block;

        public where_from_type from_type;

        public Weldalio.Core.Field sort_id = QuoteFields.zero;

        public SortOrder order = SortOrder.Descending;

        /// <summary>
        /// The position of new_security in the source's whole list.
        /// </summary>
        public int index;

        public int total_count;

        /// <summary>
        /// What a source hands its target beside the security, by name ("location_time", "Key", ...).
        /// </summary>
        public Dictionary<string, object> extra_params;

        /// <summary>
        /// The widget that cast the security.
        /// </summary>
        public object source;

        /// <summary>
        /// Whether the quotation page was shown when it took the cast.
        /// </summary>
        public bool isVisible;

        // The same fields under the names the newer callers give them.
        public Weldalio.Core.Security NewSecurity { get => new_security; set => new_security = value; }

        public List<Weldalio.Core.Security> ListSecurity { get => securities; set => securities = value; }

        public Weldalio.Core.Block BlockID { get => block; set => block = value; }

        public where_from_type FromType { get => from_type; set => from_type = value; }

        public int TotalCount { get => total_count; set => total_count = value; }

        public Dictionary<string, object> ExtraParams { get => extra_params; set => extra_params = value; }

        public int Index { get => index; set => index = value; }

        public SortOrder CurrentOrder { get => order; set => order = value; }

        public Weldalio.Core.Field SortId { get => sort_id; set => sort_id = value; }

        public Weldalio.Core.Security LinkSecurity { get => link_security; set => link_security = value; }

        public object Source { get => source; set => source = value; }

        /// <summary>
        /// The grid's own order (its default sort and its list before sorting), which the paint grid's jump to
        /// the quotation page hands on with the list.
        /// </summary>
        public Weldalio.Core.Field defaultSortField;

        public SortOrder defaultSortOrder = SortOrder.Descending;

        public List<Weldalio.Core.Security> defaultLocalSecurities;
    }
}
