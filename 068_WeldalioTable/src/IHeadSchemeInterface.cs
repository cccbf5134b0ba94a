using System.Collections.Generic;
using Weldalio.Table.BaseModel;

namespace Weldalio.Table
{
    /// <summary>
    /// The header schemes (column lists) of the tables: per block, per grid and the favourites'.
    /// </summary>
    public interface IHeadSchemeInterface
    {
        List<IDDtos> GetBlockItems(int id);

        List<IDDtos> GetDefaultBlockItems(int id);

        void SetBlockItems(int id, List<IDDtos> def, TableGridIdentity identity = null);

        void SetDefaultBlockItems(int id, List<IDDtos> def);

        void RemoveBlockItems(int id);

        List<IDDtos> GetItemsDefs(string type);

        List<IDDtos> GetItemsDefs(TableGridIdentity type);

        List<IDDtos> GetItemsSystemDefs(TableGridIdentity type);

        List<IDDtos> GetSystemItemsDefs(TableGridIdentity type);

        /// <summary>
        /// The favourites' schemes, id to name.
        /// </summary>
        Dictionary<string, string> GetFavoriteSchemes();

        /// <summary>
        /// The header group id of the favourites tables.
        /// </summary>
        string GetFavoriteType();

        /// <summary>
        /// Field ids that the tables do not show.
        /// </summary>
        List<uint> UnSurportIds { get; }

        /// <summary>
        /// Saves a board's column order (and widths) into its header scheme, as the table's header
        /// drag and column-width events ask; both scheme services (108's HeadSchemeWrapper, 089's
        /// BlockSameGridHeadManager) hold it.
        /// </summary>
        void UpdateSchemeOrder(TableGridIdentity currentGridBoardType, List<IDDtos> listIDDtos);
    }
}
