using System.Collections.Generic;

namespace Weldalio.Table.BaseModel
{
    /// <summary>
    /// Column-scheme manager for list boards; the three default-bodied members below forward to the
    /// shared list_head_scheme_manager instance rather than to the implementing object.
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
#pragma warning disable CA1822 // Mark members as static
        /// <summary>
        /// Default interface method: it uses no instance state, which is why the static-member
        /// warning is suppressed here and on the two below.
        /// </summary>
        public bool IsSelfStockBoardType(string type)
#pragma warning restore CA1822 // Mark members as static
        {
            return Sdk.list_head_scheme_manager.instance.IsSelfStockBoardType(type);
        }
#pragma warning disable CA1822 // Mark members as static
        public List<IDDtos> GetBlockItems(int blockId)
#pragma warning restore CA1822 // Mark members as static
        {
            return Sdk.list_head_scheme_manager.instance.GetBlockItems(blockId);
        }
#pragma warning disable CA1822 // Mark members as static
        public List<IDDtos> GetDefaultBlockItems(int blockId)
#pragma warning restore CA1822 // Mark members as static
        {
            return Sdk.list_head_scheme_manager.instance.GetDefaultBlockItems(blockId);
        }
    }
}
