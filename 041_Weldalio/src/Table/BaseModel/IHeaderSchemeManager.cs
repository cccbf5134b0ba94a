using System.Collections.Generic;

namespace Weldalio.Table.BaseModel
{
    /// <summary>
    /// Column-scheme manager for list boards; its three shared members (HeaderSchemeManagerExtensions)
    /// forward to the shared list_head_scheme_manager instance rather than to the implementing object.
    /// </summary>
    public interface IHeaderSchemeManager
    {
        bool IsContains(string boardTypeName);
        bool AddOrUpdateScheme(SchemeDto models, Sdk.GridBoardTypes boardTypeKey);
        List<IDDtos> GetItemsDefs(string boardTypeName);
        List<IDDtos> GetItemsDefs(Sdk.GridIdentity gridIdentity);
        List<IDDtos> GetItemsDefs(Sdk.GridBoardTypes type, Sdk.GridBoardTypes un_selecttype);
        List<IDDtos> GetItemsSystemDefs(Sdk.GridBoardTypes gridBoard);
        UGC.Service.SchemeDataDto GetUserComm();
        bool RemoveScheme(string schemeId);
        SchemeDto GetSchemeById(string schemeId);
        void SetBlockItems(int blockId, List<IDDtos> defs);
        /// <summary>
        /// UpCloud defaults to true, so callers must pass false explicitly when the change should
        /// stay local.
        /// </summary>
        void SetBlockSchemeId(int blockId, string schemeId, bool UpCloud = true);
    }

    /// <summary>
    /// The interface's members with a body (net48 has no default interface members): they use no
    /// state of the manager they are called on.
    /// </summary>
    public static class HeaderSchemeManagerExtensions
    {
        public static bool IsSelfStockBoardType(this IHeaderSchemeManager manager, string type)
        {
            return Sdk.list_head_scheme_manager.instance.IsSelfStockBoardType(type);
        }

        public static List<IDDtos> GetBlockItems(this IHeaderSchemeManager manager, int blockId)
        {
            return Sdk.list_head_scheme_manager.instance.GetBlockItems(blockId);
        }

        public static List<IDDtos> GetDefaultBlockItems(this IHeaderSchemeManager manager, int blockId)
        {
            return Sdk.list_head_scheme_manager.instance.GetDefaultBlockItems(blockId);
        }
    }
}
