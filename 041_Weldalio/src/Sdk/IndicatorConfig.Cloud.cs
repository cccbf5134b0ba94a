using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Sdk.Helper;
using Weldalio.Util;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The user's cloud indicators in the cache: refreshed from the indicator cloud (IndicatorRequestHelper), and
    /// the drafts of cloud indicators, which stay on this machine (one JSON file per indicator id) until saved.
    /// </summary>
    public sealed partial class IndicatorConfig
    {
        /// <summary>
        /// Brings the cache up to the cloud's list: indicators that are new or of a newer version are fetched, cloud
        /// indicators the cloud no longer holds leave the cache. Without an answer the cache stays as it is.
        /// </summary>
        public async Task CheckUpdateCloudIndicatorAsync()
        {
            var available = await IndicatorRequestHelper.RequestAvailableIndicatorsAsync();
            if (available == null)
                return;
            var availableIds = new HashSet<string>(available.Select(p => p.IndicatorId));
            List<IndicatorModel> gone;
            lock (this)
            {
                gone = UserMyLanguagePackIdToIndicatorModelDic.Values
                    .Where(p => p.IsCloudSync == (long)IndicatorCloudEnum.IsCloudSyncEnum.Cloud && !availableIds.Contains(p.IndicatorId)).ToList();
            }
            gone.ForEach(RemoveCacheIndicatorModel);
            var stale = available.Where(p =>
            {
                var cached = GetIndicatorModelById(p.IndicatorId);
                return cached == null || cached.Version < p.Version;
            }).Select(p => p.IndicatorId).ToList();
            if (stale.Count > 0)
                await UpdateCloudIndicatorCacheAsync(stale);
        }

        /// <summary>
        /// Reads these cloud indicators again from the cloud (all of them with isForce, else those whose source is
        /// not cached yet): each copy replaces the cached one, an indicator the cloud no longer holds leaves the cache.
        /// </summary>
        public static async Task UpdateCloudIndicatorCacheAsync(List<IndicatorModel> indicatorModels, bool isForce)
        {
            var ids = indicatorModels.Where(p => p != null && (isForce || string.IsNullOrEmpty(p.SourceCode)))
                .Select(p => p.IndicatorId).ToList();
            var models = await UpdateCloudIndicatorCacheAsync(ids);
            if (models == null)
                return;
            var found = new HashSet<string>(models.Select(p => p.IndicatorId));
            foreach (var model in indicatorModels.Where(p => p != null && ids.Contains(p.IndicatorId) && !found.Contains(p.IndicatorId)))
                RemoveCacheIndicatorModel(model);
        }

        private static async Task<List<IndicatorModel>> UpdateCloudIndicatorCacheAsync(List<string> ids)
        {
            if (ids.Count == 0)
                return new List<IndicatorModel>();
            var models = await IndicatorRequestHelper.RequestIndicatorListAsync(ids);
            if (models == null)
                return null;
            foreach (var model in models.Where(p => p != null && !string.IsNullOrEmpty(p.IndicatorId)))
            {
                model.IsCloudSync = (long)IndicatorCloudEnum.IsCloudSyncEnum.Cloud;
                var cached = GetIndicatorModelById(model.IndicatorId);
                if (cached != null)
                    RemoveCacheIndicatorModel(cached);
                AddIndicatorToCache(model);
            }
            return models;
        }

        /// <summary>The unsaved draft of a cloud indicator; null when there is none.</summary>
        public static IndicatorModel GetCloudDraftIndicator(string indicatorId)
        {
            var path = CloudDraftPath(indicatorId);
            if (path == null || !File.Exists(path))
                return null;
            var draft = JsonHelper.ReadJsonFileData<IndicatorModel>(path, out var isSuccess);
            return isSuccess ? draft : null;
        }

        public static bool SaveCloudDraftIndicator(IndicatorModel indicatorModel)
        {
            var path = CloudDraftPath(indicatorModel?.IndicatorId);
            if (path == null)
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            JsonHelper.SaveJsonFile(indicatorModel, path);
            return true;
        }

        public static void DeleteCloudDraftIndicator(string indicatorId)
        {
            var path = CloudDraftPath(indicatorId);
            if (path != null && File.Exists(path))
                File.Delete(path);
        }

        private static string CloudDraftPath(string indicatorId)
        {
            if (string.IsNullOrEmpty(indicatorId) || indicatorId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return null;
            return IndicatorFileHelper.GetUserCustomIndicatorPath((uint)IndicatorContextType.MyLangaugeType) + "CloudDraft\\" + indicatorId + ".json";
        }
    }
}
