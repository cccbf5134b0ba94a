using System.Threading.Tasks;
using Weldalio.Sdk.Helper;
using Weldalio.Sdk.IndicatorCloudModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Saving and deleting the newer generation's user indicators, which live either on this machine (their JSON
    /// file) or in the indicator cloud (with a local draft while unsaved edits wait).
    /// </summary>
    public partial class IndicatorFileHelper
    {
        /// <summary>The source a new indicator starts with, which the editor clears when the user begins.</summary>
        public const string DefaultSource = "//请在此输入指标代码";

        /// <summary>The status code of a save that did not reach its file (a local indicator).</summary>
        public const int LocalSaveFailedCode = -1;

        /// <summary>
        /// Saves the user indicator and caches it: a local one to its file, a cloud draft (unless forceUpload) to its
        /// draft file, any other cloud one to the cloud, whose answer is returned (null when none came); a saved cloud
        /// indicator's draft is dropped. A local or draft save answers status 0, or LocalSaveFailedCode.
        /// </summary>
        public static async Task<IndicatorCommonResponseModel> TrySaveCustomIndicatorModelAsync(IndicatorModel indicatorModel, bool forceUpload = false)
        {
            if (indicatorModel == null)
                return null;
            IndicatorConfig.AddIndicatorToCache(indicatorModel);
            bool saved;
            if (indicatorModel.IsCloudSync != (long)IndicatorCloudEnum.IsCloudSyncEnum.Cloud)
            {
                saved = TrySaveCustomIndicatorModelToFile(indicatorModel);
            }
            else if (indicatorModel.IsDraft && !forceUpload)
            {
                saved = IndicatorConfig.SaveCloudDraftIndicator(indicatorModel);
            }
            else
            {
                var response = await IndicatorRequestHelper.SaveIndicatorAsync(indicatorModel);
                if (IndicatorRequestHelper.IsSuccess(response))
                    IndicatorConfig.DeleteCloudDraftIndicator(indicatorModel.IndicatorId);
                return response;
            }
            return saved
                ? new IndicatorCommonResponseModel { StatusCode = (int)IndicatorCloudEnum.RequestCloudStatusEnum.Success, Data = string.Empty }
                : new IndicatorCommonResponseModel { StatusCode = LocalSaveFailedCode, StatusMsg = "保存失败", Data = string.Empty };
        }

        /// <summary>Deletes what this machine holds of the indicator: a local one's file, a cloud one's draft.</summary>
        public static bool TryDeleteLocalCustomIndicatorModel(IndicatorModel indicatorModel)
        {
            if (indicatorModel == null)
                return false;
            if (indicatorModel.IsCloudSync == (long)IndicatorCloudEnum.IsCloudSyncEnum.Cloud)
            {
                IndicatorConfig.DeleteCloudDraftIndicator(indicatorModel.IndicatorId);
                return true;
            }
            return TryDeleteMyLanguageIndicator(indicatorModel.Name, false);
        }

        /// <summary>Deletes the user indicator wherever it is kept (the cloud too) and takes it out of the cache.</summary>
        public static async Task<bool> TryDeleteCustomIndicatorModelFileAsync(IndicatorModel indicatorModel)
        {
            if (indicatorModel == null)
                return false;
            var deleted = TryDeleteLocalCustomIndicatorModel(indicatorModel);
            if (indicatorModel.IsCloudSync == (long)IndicatorCloudEnum.IsCloudSyncEnum.Cloud)
                deleted = await IndicatorRequestHelper.TryDelectCloudCusntomIndicatorModelAsync(indicatorModel.IndicatorId);
            if (deleted)
                IndicatorConfig.RemoveCacheIndicatorModel(indicatorModel);
            return deleted;
        }
    }
}
