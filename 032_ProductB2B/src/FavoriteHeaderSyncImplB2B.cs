/*
 * Fulfils the list-header scheme sync contract by passing each call straight to the shared
 * list_head_scheme_manager instance. The manager works synchronously, so each async method does
 * its work before returning. Each then wraps the outcome in an already-completed task. Nothing is
 * cached here, and the version number comes from the manager's local favourites version.
 */
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.UGC.Service;
using Weldalio.Table.BaseModel;

namespace Product.B2B
{
    class FavoriteHeaderSyncImplB2B : IFavoriteHeaderSync
    {
        public async Task<bool> AddScheme(SchemeDto schemeDto)
        {
            // The scheme is always added as a custom board, and the manager's result is not
            // checked, so the task reports true.
            list_head_scheme_manager.instance.AddScheme(schemeDto, GridBoardTypes.Custom);
            return await Task.FromResult(true);
        }

        public async Task<bool> ChangeOrderAsync(string schemeId, int newOrder)
        {
            return await Task.FromResult(list_head_scheme_manager.instance.ChangedOrder(schemeId, newOrder));
        }

        public long GetVersion()
        {
            return list_head_scheme_manager.instance.GetLocalFavVersion();
        }

        public bool IsStop()
        {
            // Always false, so callers never see this sync as stopped.
            return false;
        }

        public async Task<bool> RemoveScheme(string schemeId)
        {
            return await Task.FromResult(list_head_scheme_manager.instance.RemoveScheme(schemeId));
        }


        public async Task<bool> ReNameHeadGroup(string ID, string newName)
        {
            return await Task.FromResult(list_head_scheme_manager.instance.ReNameScheme(ID, newName));
        }

        public async Task<bool> SetInUsedId(string schemeId)
        {
            // The flag is passed as true, so this only marks a scheme as in use and never clears
            // it.
            return await Task.FromResult(list_head_scheme_manager.instance.SetInUsed(schemeId, true));
        }

        public Task<SchemeDataDto> SetStart(long version)
        {
            // Returns a completed task holding null; no scheme data is fetched for any version.
            return Task.FromResult<SchemeDataDto>(null);
        }

        public async Task<bool> TableSaveView(string name, string category, string viewId, string schemeCategory)
        {
            return await Task.FromResult(list_head_scheme_manager.instance.SaveTableView(name, category, viewId, schemeCategory));
        }

        public async Task<bool> TableSavePage(string name, string category, string schemeId, string layoutId)
        {
            return await Task.FromResult(list_head_scheme_manager.instance.SaveTablePage(name, category, schemeId, layoutId));
        }

        public async Task<bool> UpdateHeaderGroup(SchemeDto schemeDto)
        {
            return await Task.FromResult(list_head_scheme_manager.instance.UpdateScheme(schemeDto));
        }
    }

}
