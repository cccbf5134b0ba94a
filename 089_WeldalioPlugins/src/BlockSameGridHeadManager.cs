/*
 * Serves grid header schemes and block header items by routing each call to one of two stores: the
 * BlockSameHeaderManager singleton holds user schemes keyed by head-group id and board type, and
 * list_head_scheme_manager.instance holds block items, defaults, favorites, in-use flags and
 * system definitions. Scheme writes go through HeaderManager and are then persisted by save(),
 * which keys on TableIdentity. TableIdentity must therefore be set before any add call, or save
 * dereferences a null identity.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Newtonsoft.Json;

namespace Weldalio.Plugins
{
	public class BlockSameGridHeadManager : IHeadSchemeInterface
	{

		public TableGridIdentity TableIdentity { get; set; } // 当前表格的 identity
		/// <summary>
		/// 不支持表头类型(虚拟更新时使用)
		/// </summary>
		/// <returns></returns>
		public List<uint> UnSurportIds
		{
			// Returns a fresh list built from the backing collection, so adding to or removing
			// from the result does not change the stored ids.
			get => list_head_scheme_manager.UnSurportIds.ToList();
			set { }
		}
		private BlockSameHeaderManager HeaderManager { get; } = BlockSameHeaderManager.Instance;

		public BlockSameGridHeadManager()
		{
		}

		public bool AddOrUpdateScheme(SchemeDto schemeDto, TableGridIdentity type)
		{
			// The board type from the identity selects where the scheme is stored, but save()
			// persists under TableIdentity's head-group id, not under type's.
			HeaderManager.AddOrUpdateScheme(schemeDto, (GridBoardTypes)type.BoardType);
			save();
			return true;
		}

		/// <summary>
		/// 根据 identity 拿到当前激活的 表头方案。如果没有，则拿配置的默认值
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public List<IDDtos> GetItemsDefs(string type)
		{
			return list_head_scheme_manager.instance.GetItemsDefs(type);
		}

		/// <summary>
		/// 根据 identity 拿到当前激活的 表头方案。如果没有，则拿配置的默认值
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public List<IDDtos> GetItemsDefs(TableGridIdentity type)
		{
			// A user scheme under this head-group id wins; only when none exists does the lookup
			// fall back to the user-or-system resolver.
			SchemeDto dtos = HeaderManager.GetUserSchemeById(type.HeadGroupUniqueID);
			if (dtos != null)
			{
				// Each entry goes through Copy before it is returned, so the caller gets a new
				// list of copied entries rather than the scheme's own list.
				return dtos.IDDtos.Select(it => it.Copy()).ToList();
			}
			return HeaderManager.GetUserOrSystemSchemeById(type.HeadGroupUniqueID);
		}


		public bool AddScheme(SchemeDto newDto, GridIdentity type)
		{
			// BoardType is nullable here, and .Value throws InvalidOperationException when the
			// identity has no board type.
			HeaderManager.AddOrUpdateScheme(newDto, type.BoardType.Value);
			save();
			return true;
		}

		/// <summary>
		/// 拿到当前激活的id, 给 blocksame 用
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public List<IDDtos> GetBlockItems(int id)
		{
			return list_head_scheme_manager.instance.GetBlockItems(id);
		}

		public List<IDDtos> GetDefaultBlockItems(int id)
		{
			return list_head_scheme_manager.instance.GetDefaultBlockItems(id);
		}

		public void RemoveBlockItems(int id)
		{
			list_head_scheme_manager.instance.RemoveBlockItems(id);
		}

		/// <summary>
		/// 保存当前激活的id
		/// </summary>
		public void save()
		{
			// Throws a NullReferenceException if TableIdentity has not been assigned.
			HeaderManager.SaveScheme(TableIdentity.HeadGroupUniqueID);
		}

		public void SetDefaultBlockItems(int id, List<IDDtos> def)
		{
			list_head_scheme_manager.instance.SetDefaultBlockItems(id, def);
		}


		public void SetBlockItems(int id, List<IDDtos> def, TableGridIdentity identity)
		{
			// The identity passed in selects the target, and the items are stored through
			// HeaderManager rather than list_head_scheme_manager.
			HeaderManager.SetBlockItems(identity, def);
		}

		public bool SetInUsed(string type, bool flag = false)
		{
			return list_head_scheme_manager.instance.SetInUsed(type, flag);
		}


		/// <summary>
		/// 更改表头方案顺序
		/// </summary>
		/// <param name="listIDDtos"></param>
		public void UpdateSchemeOrder(TableGridIdentity currentGridBoardType, List<IDDtos> listIDDtos)
		{
			// A reorder is saved by writing the list, in its new order, as the block items for
			// that identity.
			HeaderManager.SetBlockItems(currentGridBoardType, listIDDtos);
		}

		public List<IDDtos> GetItemsDefsByName(string name)
		{
			return new List<IDDtos>();
		}


		public static List<IDDtos> GetSystemItemsDefs(GridIdentity type)
		{
			return new List<IDDtos>();
		}


		public static List<IDDtos> GetItemsSystemDefs(GridIdentity type)
		{
			return list_head_scheme_manager.instance.GetItemsSystemDefs(type.BoardType.Value);
		}


		public void SetBlockSchemeId(int blockId, string schemeId, bool UpCloud = true)
		{
			list_head_scheme_manager.instance.SetBlockSchemeId(blockId, schemeId, UpCloud);
		}

		public List<IDDtos> GetSystemItemsDefs(TableGridIdentity type)
		{
			return list_head_scheme_manager.instance.GetSystemItemsDefs((GridBoardTypes)type.BoardType);
		}

		public string GetFavoriteType()
		{
			return list_head_scheme_manager.instance.favorite_type;
		}

		public Dictionary<string, string> GetFavoriteSchemes()
		{
			return list_head_scheme_manager.instance.favorite_schemes;
		}
		/// <summary>
		/// 判断是否是自选股板块，选中自选股切换时判断是否真实切换到了自选股
		/// </summary>
		/// <returns></returns>
		public bool IsSelfStockBoardType(string headGroupUniqueID)
		{
			return list_head_scheme_manager.instance.IsSelfStockBoardType(headGroupUniqueID);
		}
		public bool AddScheme(SchemeDto newDto, TableGridIdentity type)
		{
			return true;
		}
		public List<IDDtos> GetItemsSystemDefs(TableGridIdentity type)
		{
			return list_head_scheme_manager.instance.GetItemsSystemDefs((GridBoardTypes)type.BoardType);
		}

		public SchemeDto GetSchemeById(string id)
		{
			return HeaderManager.GetUserSchemeById(id);
		}
	}
}
