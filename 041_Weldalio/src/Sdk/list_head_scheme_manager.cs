using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Weldalio.Table.BaseModel;
using Weldalio.UGC.Service;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The column schemes of the quote lists, per board type (GridBoardTypes by name): the system's
    /// columns, read from config\head_scheme.json beside the program, and the user's schemes with
    /// the one in use (SchemeDataDto), read from users\config\head_scheme.json. The favourites list
    /// (selfstock_type) shows the user's scheme in use, else the system's columns. Its user schemes
    /// (GetUserComm) are the self-stock schemes, each a header group of its own id. A block's columns
    /// stand under "block_" + its id: the block's own scheme, its default columns ("default") and the
    /// scheme the block uses (UsedID).
    /// </summary>
    public sealed class list_head_scheme_manager : IHeaderSchemeManager
    {
        /// <summary>Column ids the page's header editor cannot show (none).</summary>
        public static List<uint> UnSurportIds { get; } = new List<uint>();

        private readonly string userPath;

        public static list_head_scheme_manager instance { get; } = new list_head_scheme_manager(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users", "config", "head_scheme.json"),
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "head_scheme.json"));

        private readonly Lazy<Dictionary<string, SchemeDataDto>> userSchemes;
        private readonly Lazy<Dictionary<string, List<IDDtos>>> systemDefs;

        public list_head_scheme_manager(string userPath, string systemPath)
        {
            this.userPath = userPath;
            userSchemes = new Lazy<Dictionary<string, SchemeDataDto>>(() => Read<Dictionary<string, SchemeDataDto>>(userPath));
            systemDefs = new Lazy<Dictionary<string, List<IDDtos>>>(() => Read<Dictionary<string, List<IDDtos>>>(systemPath));
        }

        /// <summary>The system's columns of a board type; null when the system file has none.</summary>
        public List<IDDtos> GetItemsSystemDefs(GridBoardTypes type)
        {
            return systemDefs.Value.TryGetValue(type.ToString(), out var defs) ? defs : null;
        }

        /// <summary>
        /// The column id behind an id a page sent back: a system column's own id, else the id of the
        /// system column whose base id (RealID) it is, else the id as sent.
        /// </summary>
        public int GetId(int id)
        {
            var all = systemDefs.Value.Values.Where(defs => defs != null).SelectMany(defs => defs).ToList();
            if (all.Any(it => it.ID == id))
            {
                return id;
            }
            return all.FirstOrDefault(it => it.RealID == id)?.ID ?? id;
        }

        /// <summary>The columns the favourites list shows.</summary>
        public List<IDDtos> GetFavouriteUsedDefs()
        {
            var type = GridBoardTypes.selfstock_type;
            if (userSchemes.Value.TryGetValue(type.ToString(), out var data) && data?.Schemes != null)
            {
                var used = data.Schemes.FirstOrDefault(it => it.ID == data.UsedID);
                if (used?.IDDtos != null)
                {
                    return used.IDDtos;
                }
            }
            return GetItemsSystemDefs(type) ?? new List<IDDtos>();
        }

        /// <summary>The system's columns of a board type, copied; empty when the system file has none.</summary>
        public List<IDDtos> GetSystemItemsDefs(GridBoardTypes type)
        {
            return (GetItemsSystemDefs(type) ?? new List<IDDtos>()).Select(it => it.Copy()).ToList();
        }

        /// <summary>The user's self-stock schemes (created empty on first use).</summary>
        public SchemeDataDto GetUserComm()
        {
            return Board(GridBoardTypes.selfstock_type.ToString());
        }

        /// <summary>True for the self-stock board's name and for the id of one of its schemes.</summary>
        public bool IsSelfStockBoardType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return false;
            }
            return type == GridBoardTypes.selfstock_type.ToString() || GetUserComm().Schemes.Any(it => it.ID == type);
        }

        /// <summary>The user's scheme of that id, on any board; null when none has it.</summary>
        public SchemeDto GetSchemeById(string schemeId)
        {
            return Boards().SelectMany(it => it.Schemes).FirstOrDefault(it => it.ID == schemeId);
        }

        /// <summary>The board's columns: the user's scheme of its name, else its system columns (the security grid's reset).</summary>
        public List<IDDtos> GetUserOrSystemItemsDefs(GridBoardTypes type)
        {
            return GetItemsDefs(type.ToString());
        }

        /// <summary>How many schemes the user keeps (none: the grids fall back to the system's columns).</summary>
        public int GetUserItemsDefsCount()
        {
            return userSchemes.Value.Count;
        }

        /// <summary>
        /// A column's field: the iwencai or Telsatix field it carries, else the quote field of its id and name;
        /// none for no column.
        /// </summary>
        public static Weldalio.Core.Field ParseField(IDDtos column)
        {
            if (column == null)
                return null;
            return column.RelatedObj as Weldalio.Core.Field ?? new Weldalio.Core.QuoteField((uint)column.RealID, column.FieldName);
        }

        public bool IsContains(string boardTypeName)
        {
            return GetSchemeById(boardTypeName) != null;
        }

        /// <summary>
        /// The columns of the user's scheme of that id (a board's name or a header group's id),
        /// copied; else the system's columns of the board of that name; else none.
        /// </summary>
        public List<IDDtos> GetItemsDefs(string boardTypeName)
        {
            var defs = GetSchemeById(boardTypeName)?.IDDtos;
            if (defs == null && Enum.TryParse(boardTypeName, out GridBoardTypes type))
            {
                defs = GetItemsSystemDefs(type);
            }
            return (defs ?? new List<IDDtos>()).Select(it => it.Copy()).ToList();
        }

        /// <summary>
        /// A self-stock grid's columns are its header group's, another board's those of its name;
        /// with none there, the default board's system columns.
        /// </summary>
        public List<IDDtos> GetItemsDefs(GridIdentity gridIdentity)
        {
            var key = gridIdentity.BoardType == GridBoardTypes.selfstock_type ? gridIdentity.HeadGroupUniqueID : gridIdentity.BoardType.ToString();
            var defs = GetItemsDefs(key);
            return defs.Any() ? defs : GetSystemItemsDefs(GridBoardTypes.default_type);
        }

        /// <summary>
        /// Where the row-number column ("排序", id 0, see EnsureSortColumn; its name is not kept in the
        /// files) stands among a grid's columns; -1 when its columns have none (the related-quote grids
        /// then lay out without it).
        /// </summary>
        public int GetOrderIndex(GridIdentity gridIdentity)
        {
            return GetItemsDefs(gridIdentity).FindIndex(it => it.ID == 0);
        }

        /// <summary>The columns of list un_selecttype (what may be added) that the board does not show yet.</summary>
        public List<IDDtos> GetItemsDefs(GridBoardTypes type, GridBoardTypes un_selecttype)
        {
            var shown = GetItemsDefs(type.ToString());
            return GetSystemItemsDefs(un_selecttype).Where(it => !shown.Any(s => s.ID == it.ID && s.Type == it.Type)).ToList();
        }

        /// <summary>Adds the scheme to the board's schemes, or replaces the one of its id, and saves.</summary>
        public bool AddOrUpdateScheme(SchemeDto models, GridBoardTypes boardTypeKey)
        {
            var schemes = Board(boardTypeKey.ToString()).Schemes;
            var index = schemes.FindIndex(it => it.ID == models.ID);
            if (index < 0)
            {
                schemes.Add(models);
            }
            else
            {
                schemes[index] = models;
            }
            save();
            return true;
        }

        /// <summary>Removes the schemes of that id from every board; saves and answers true when one was there.</summary>
        public bool RemoveScheme(string schemeId)
        {
            var removed = Boards().Sum(it => it.Schemes.RemoveAll(s => s.ID == schemeId));
            if (removed > 0)
            {
                save();
            }
            return removed > 0;
        }

        /// <summary>The block's columns: those of the scheme it uses, else its own; null when it has none.</summary>
        public List<IDDtos> GetBlockItems(int blockId)
        {
            var block = Board(BlockKey(blockId));
            var used = string.IsNullOrEmpty(block.UsedID) ? null : GetSchemeById(block.UsedID);
            return (used ?? block.Schemes.FirstOrDefault(it => it.ID == BlockKey(blockId)))?.IDDtos?.Select(it => it.Copy()).ToList();
        }

        /// <summary>The block's default columns (as its strategy set them); null when it has none.</summary>
        public List<IDDtos> GetDefaultBlockItems(int blockId)
        {
            return Board(BlockKey(blockId)).Schemes.FirstOrDefault(it => it.ID == DefaultKey)?.IDDtos?.Select(it => it.Copy()).ToList();
        }

        /// <summary>Sets the block's own columns; the block no longer uses another scheme.</summary>
        public void SetBlockItems(int blockId, List<IDDtos> defs)
        {
            Board(BlockKey(blockId)).UsedID = null;
            SetBlockScheme(blockId, BlockKey(blockId), defs);
        }

        /// <summary>Forgets the block's columns, its defaults and the scheme it used.</summary>
        public void RemoveBlockItems(int blockId)
        {
            if (userSchemes.Value.Remove(BlockKey(blockId)))
            {
                save();
            }
        }

        public void SetDefaultBlockItems(int blockId, List<IDDtos> defs)
        {
            SetBlockScheme(blockId, DefaultKey, defs);
        }

        /// <summary>
        /// The block uses the scheme of that id from now on. Only the local setting is kept: the
        /// cloud copy of the header groups (UpCloud) is not written in this client.
        /// </summary>
        public void SetBlockSchemeId(int blockId, string schemeId, bool UpCloud = true)
        {
            Board(BlockKey(blockId)).UsedID = schemeId;
            save();
        }

        /// <summary>
        /// The category of the table's views and that of its pages, among the categories kept with
        /// the user's schemes; null for either that the table has none of.
        /// </summary>
        public (SchemeCategory view, SchemeCategory layout) GetCategoriesByIdebtity(SchemeIdentity identity)
        {
            if (identity == null)
            {
                return (null, null);
            }
            var categories = TableCategories(identity.Name, identity.Category).ToList();
            return (categories.FirstOrDefault(it => it.Type == SchemeCategory.ViewType),
                    categories.FirstOrDefault(it => it.Type == SchemeCategory.LayoutType));
        }

        /// <summary>Saves the scheme category in the table's view category of that id; false when the table has none.</summary>
        public bool SaveTableView(string name, string category, string viewId, string schemeCategory)
        {
            return SaveTableItem(name, category, viewId, SchemeCategory.ViewType, schemeCategory);
        }

        /// <summary>Saves the scheme's id in the table's page category of that id; false when the table has none.</summary>
        public bool SaveTablePage(string name, string category, string schemeId, string layoutId)
        {
            return SaveTableItem(name, category, layoutId, SchemeCategory.LayoutType, schemeId);
        }

        /// <summary>The id of the favourites' scheme in use.</summary>
        public string favorite_type => GetUserComm().UsedID;

        /// <summary>
        /// The header group of the recent-stock list: the favourites' scheme in use (the recent page makes its
        /// first tab with favorite_type and takes the tab of recent_type again).
        /// </summary>
        public string recent_type => favorite_type;

        /// <summary>
        /// The header group a self block's grid shows: the scheme the block uses, else the
        /// favourites' scheme in use.
        /// </summary>
        public string get_block_type(int blockId)
        {
            var used = Board(BlockKey(blockId)).UsedID;
            return string.IsNullOrEmpty(used) ? favorite_type : used;
        }

        /// <summary>The favourites' schemes by id and name.</summary>
        public Dictionary<string, string> favorite_schemes => GetUserComm().Schemes.GroupBy(it => it.ID).ToDictionary(it => it.Key, it => it.First().Name);

        /// <summary>The version of the favourites' schemes the cloud last confirmed.</summary>
        public long GetLocalFavVersion()
        {
            return GetUserComm().Version;
        }

        public void SetLocalFavouriteVersion(long version)
        {
            GetUserComm().Version = version;
            save();
        }

        /// <summary>
        /// Makes the scheme the favourites' one in use; true when that changed. Telling the cloud
        /// (flag) is the caller's part, through NewProtocol.GroupHeader.
        /// </summary>
        public bool SetInUsed(string schemeId, bool flag = false)
        {
            var comm = GetUserComm();
            if (comm.UsedID == schemeId)
            {
                return false;
            }
            comm.UsedID = schemeId;
            save();
            return true;
        }

        /// <summary>Raised by NotifySchemeChanged after the schemes were edited outside a grid.</summary>
        public event EventHandler SchemeChanged;

        /// <summary>Tells the grids and pages that show schemes that the schemes changed.</summary>
        public void NotifySchemeChanged()
        {
            SchemeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The id of a scheme the user creates here, before the cloud gives it one (ModifiedSchemeId
        /// then follows the cloud's): the board's name and a new GUID, so that no held scheme has it.
        /// </summary>
        public static string GetLocalId(string name, GridBoardTypes boardType)
        {
            return boardType + "_" + Guid.NewGuid().ToString("N");
        }

        /// <summary>Adds the scheme to the board's schemes (or replaces the one of its id) and saves.</summary>
        public bool AddScheme(SchemeDto scheme, GridBoardTypes boardType)
        {
            return AddOrUpdateScheme(scheme, boardType);
        }

        /// <summary>Replaces the user's scheme of the same id, on whichever board holds it; false when none does.</summary>
        public bool UpdateScheme(SchemeDto scheme)
        {
            foreach (var board in Boards())
            {
                var index = board.Schemes.FindIndex(it => it.ID == scheme.ID);
                if (index >= 0)
                {
                    board.Schemes[index] = scheme;
                    save();
                    return true;
                }
            }
            return false;
        }

        public bool ReNameScheme(string schemeId, string newName)
        {
            var scheme = GetSchemeById(schemeId);
            if (scheme == null)
            {
                return false;
            }
            scheme.Name = newName;
            save();
            return true;
        }

        /// <summary>Moves the favourites' scheme to that place in their order (clamped to the list).</summary>
        public bool ChangedOrder(string schemeId, int newOrder)
        {
            var schemes = GetUserComm().Schemes;
            var scheme = schemes.FirstOrDefault(it => it.ID == schemeId);
            if (scheme == null)
            {
                return false;
            }
            schemes.Remove(scheme);
            schemes.Insert(Math.Max(0, Math.Min(newOrder, schemes.Count)), scheme);
            save();
            return true;
        }

        /// <summary>
        /// A scheme got its cloud id: the scheme, the favourites' scheme in use and the blocks that
        /// use it follow the new id.
        /// </summary>
        public void ModifiedSchemeId(string oldId, string newId)
        {
            foreach (var scheme in Boards().SelectMany(it => it.Schemes).Where(it => it.ID == oldId))
            {
                scheme.ID = newId;
            }
            foreach (var data in userSchemes.Value.Values.Where(it => it != null && it.UsedID == oldId))
            {
                data.UsedID = newId;
            }
            save();
        }

        /// <summary>Writes the favourites' schemes as they now stand back to the user's file.</summary>
        public void ReStoreFavCaches()
        {
            save();
        }

        /// <summary>
        /// The cloud's copy of the favourites' schemes replaces the local one (version, schemes,
        /// scheme in use); schemes still waiting to be added to the cloud stay.
        /// </summary>
        public void MergeCloundVersion(SchemeDataDto cloud)
        {
            if (cloud == null)
            {
                return;
            }
            var comm = GetUserComm();
            var pending = comm.Schemes.Where(it => it.SchemePreviewState == SchemePreviewStates.Add && !(cloud.Schemes?.Any(c => c.ID == it.ID) ?? false)).ToList();
            comm.Version = cloud.Version;
            comm.UsedID = cloud.UsedID;
            comm.Schemes = (cloud.Schemes ?? new List<SchemeDto>()).Concat(pending).ToList();
            save();
        }

        /// <summary>
        /// Puts the row-number column ("排序", id 0) first in a scheme's columns unless one of that
        /// name is there, as a scheme added to the favourites keeps it locally.
        /// </summary>
        public static void EnsureSortColumn(List<IDDtos> list, string schemeId)
        {
            if (!list.Any(it => it.FieldName == "排序"))
            {
                list.Insert(0, new IDDtos("排序", 0, FieldValueColor.white, FieldValueFormat.text, 50));
            }
        }

        /// <summary>Writes the user's schemes back to their file.</summary>
        public void save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(userPath));
                File.WriteAllText(userPath, JsonConvert.SerializeObject(userSchemes.Value, Formatting.Indented));
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("list_head_scheme_manager: " + userPath + " is not written: " + e.Message);
            }
        }

        private const string DefaultKey = "default";

        private static string BlockKey(int blockId) => "block_" + blockId;

        /// <summary>The boards' schemes, the blocks' own columns left out.</summary>
        private IEnumerable<SchemeDataDto> Boards()
        {
            return userSchemes.Value.Where(it => !it.Key.StartsWith("block_") && it.Value?.Schemes != null).Select(it => it.Value).ToList();
        }

        private IEnumerable<SchemeCategory> TableCategories(string name, string category)
        {
            return userSchemes.Value.Values.Where(it => it?.Categories != null).SelectMany(it => it.Categories)
                .Where(it => it?.Identity != null && it.Identity.Is(name, category));
        }

        private bool SaveTableItem(string name, string category, string categoryId, string type, string item)
        {
            var target = TableCategories(name, category).FirstOrDefault(it => it.ID == categoryId && it.Type == type);
            if (target == null)
            {
                return false;
            }
            target.Items ??= new List<string>();
            if (!target.Items.Contains(item))
            {
                target.Items.Add(item);
                save();
            }
            return true;
        }

        private SchemeDataDto Board(string key)
        {
            if (!userSchemes.Value.TryGetValue(key, out var data) || data == null)
            {
                data = new SchemeDataDto();
                userSchemes.Value[key] = data;
            }
            data.Schemes ??= new List<SchemeDto>();
            return data;
        }

        private void SetBlockScheme(int blockId, string id, List<IDDtos> defs)
        {
            var columns = defs.Where(it => it != null).Select(it => { var copy = it.Copy(); copy.RelatedObj = null; return copy; }).ToList();
            var schemes = Board(BlockKey(blockId)).Schemes;
            schemes.RemoveAll(it => it.ID == id);
            schemes.Add(SchemeDto.CreateNewSchemeDto(id, id, "-1", "user", columns));
            save();
        }

        private static T Read<T>(string path) where T : new()
        {
            try
            {
                if (File.Exists(path))
                {
                    return JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? new T();
                }
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("list_head_scheme_manager: " + path + " is unreadable: " + e.Message);
            }
            return new T();
        }
    }
}
