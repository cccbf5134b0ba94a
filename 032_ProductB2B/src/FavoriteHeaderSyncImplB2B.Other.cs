/*
 * Implements favourite-header synchronisation by forwarding each operation to the
 * list_head_scheme_manager singleton. Each async method wraps a synchronous manager call in
 * Task.FromResult, so the returned task is already complete and no work happens off the calling
 * thread. IsStop always reports false and SetStart always yields a null result without using its
 * version argument.
 */
using System.Threading.Tasks;
using Weldalio.Sdk;
using Weldalio.Sdk.Interface;
using Weldalio.UGC.Service;

namespace Product.B2B
{
    internal class FavoriteHeaderSyncImplB2B : IFavoriteHeaderSync
    {
        public async Task<bool> AddScheme(SchemeDto schemeDto)
        {
            
            // Adds the scheme to the A_INTERIOR_DATA_COLUMN board type only; the result is true
            // whatever the manager does.
            list_head_scheme_manager.instance.AddScheme(schemeDto, GridBoardTypes.A_INTERIOR_DATA_COLUMN);
            return await Task.FromResult(true);
        }

        public async Task<bool> ChangeOrderAsync(string schemeId, int newOrder)
        {
            // The boolean result comes from the manager, so a false result there reaches the
            // caller unchanged.
            return await Task.FromResult(list_head_scheme_manager.instance.ChangedOrder(schemeId, newOrder));
        }

        public long GetVersion()
        {
            // Returns the manager's local favourite version, the same value a caller would compare
            // against a remote version.
            return list_head_scheme_manager.instance.GetLocalFavVersion();
        }

        public bool IsStop()
        {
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
            // Always passes true, so this method can mark a scheme as in use but never clear that
            // flag.
            return await Task.FromResult(list_head_scheme_manager.instance.SetInUsed(schemeId, true));
        }

        public Task<SchemeDataDto> SetStart(long version)
        {
            // Ignores the version and completes at once with null.
            return Task.FromResult<SchemeDataDto>(null);
        }

        public async Task<bool> UpdateHeaderGroup(SchemeDto schemeDto)
        {
            return await Task.FromResult(list_head_scheme_manager.instance.UpdateScheme(schemeDto));
        }
    }
}
