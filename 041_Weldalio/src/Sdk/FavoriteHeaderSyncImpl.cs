/*
 * Keeps the user's self-stock table header schemes in step between the local store in
 * list_head_scheme_manager and a cloud service reached through WeldalioUGCService. SetStart stores
 * a version, replays local schemes still marked Add, Delete or Update through the public upload
 * methods, and then downloads the cloud list for the current version. Each upload (switch, add,
 * update, rename, delete, reorder) builds a request, changes the local store and sends the request
 * inside RunTask, which runs uploads one at a time under one lock. AutoMergeOperation then reads
 * the state code: 0 applies the returned version, and 1 pulls the cloud data and merges it
 * locally. Version, UsedId and state are shared by all these paths.
 */
using Weldalio.UGC.Service;
using static Weldalio.Sdk.NewProtocol;
using System;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.Interface;
using Weldalio.Core.Protocols;
using Weldalio.Table.BaseModel;

namespace Weldalio.Sdk
{
    class FavoriteHeaderSyncImpl : IFavoriteHeaderSync
    {
        /// <summary>
        /// Version sent with each request. It is set by SetStart, from the local store, from
        /// downloaded data and from every successful upload response.
        /// </summary>
        long Version;
        readonly WeldalioUGCService WeldalioUGCService = new WeldalioUGCService();
        /// <summary>
        /// Download lock. AutoMergeOperation can download while RunTask still holds semaphore, so
        /// downloads take this separate lock.
        /// </summary>
        private readonly AsyncLock _downsSmaphore = new AsyncLock();
        /// <summary>
        /// Upload lock, taken in RunTask so that only one upload is in flight at a time.
        /// </summary>
        private readonly AsyncLock semaphore = new AsyncLock();

        /// <summary>
        /// Guards the Stopped check in DownloadRequest and the applying of downloaded data in
        /// UseUgcData.
        /// </summary>
        readonly object Sync = new object();

        /// <summary>
        /// ID of the scheme in use. It is taken from parsed cloud data, from local user data or
        /// from a successful switch.
        /// </summary>
        string UsedId = string.Empty;

        /// <summary>
        /// While this is Stopped, SetStart and DownloadRequest return null and IsStop returns true.
        /// </summary>
        ClounState state;

        public FavoriteHeaderSyncImpl()
        {

        }

        /// <summary>
        /// Returns null when stopped. Otherwise it marks the state Running and fetches the full
        /// head scheme list for the current Version under the download lock.
        /// </summary>
        async Task<HeadGroupDto> DownloadRequest()
        {
            lock (Sync)
            {
                if (state == ClounState.Stopped)
                    return null;
            }
            state = ClounState.Running;
            using (await _downsSmaphore.LockAsync())
            {
                return await WeldalioUGCService.FetchAllHeadSchemeAsync(new RequestParamsBase
                {
                    Head = new UGCRequestHeader
                    {
                        AppPlatform = "weldalio",
                        ContentType = "application/json",

                        Cookies = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), "http://ugc.example/optdata/selfheader/open/api/v1/list?version={0}&lang={1}&protocol_version={2}")
                    },
                    Language = "zh-cn",
                    Version = Version
                });
            }
        }

        /// <summary>
        /// Takes UsedId and Version from a downloaded group. DataDto must be non-null because
        /// ParseDataDto reads it, so OnUploadLowVersionHappend calls this only after a state code
        /// of 0.
        /// </summary>
        void UseUgcData(HeadGroupDto headGroupDto)
        {
            lock (Sync)
            {
                var data = ParseDataDto(headGroupDto.DataDto);
                Version = data.Version;
            }
        }

        /// <summary>
        /// Returns a copy of the scheme without its first column when that column has type 排序 or ID
        /// 0, so that leading column stays local. The caller's object is not changed. A null
        /// scheme, or one with no columns, is returned as it is. Example: columns [排序, A, B] upload
        /// as [A, B]; [A, B] with A of another type and a nonzero ID upload unchanged. Only the
        /// first entry is checked.
        /// </summary>
        private static SchemeDto CreateUploadSchemeDto(SchemeDto dto)
        {
            if (dto == null || dto.IDDtos == null || !dto.IDDtos.Any())
            {
                return dto;
            }
            var copyed = dto.Copy();
            var idDto = copyed.IDDtos.FirstOrDefault();
            if (idDto != null)
            {
                if (idDto.Type == IDDtosTypes.排序
                    || idDto.ID == 0)
                {
                    copyed.IDDtos.RemoveAt(0);
                }
            }

            return copyed;
        }

        /// <summary>
        /// Replays pending local edits of self-stock schemes: Add goes to AddScheme, Delete to
        /// RemoveScheme, Update to UpdateHeaderGroup, and every other state is skipped. Each call
        /// is awaited in turn, so each upload is sent with the Version left by the one before it.
        /// </summary>
        async Task DownLoadPreviewStep(SchemeDataDto userComm)
        {
            // ToList takes a snapshot, so the store changes that AddScheme and RemoveScheme make
            // do not affect the loop.
            var favSchemes = userComm?.Schemes?.Where(it => list_head_scheme_manager.instance.IsSelfStockBoardType(it.ID)).ToList();
            if (favSchemes is null || favSchemes.Count == 0)
                return;

            foreach (var schemeDto in favSchemes)
            {
                if (schemeDto.SchemePreviewState == SchemePreviewStates.Add)
                {
                    await AddScheme(schemeDto);
                }
                else if (schemeDto.SchemePreviewState == SchemePreviewStates.Delete)
                {
                    await RemoveScheme(schemeDto.ID);
                }
                else if (schemeDto.SchemePreviewState == SchemePreviewStates.Update)
                {
                    await UpdateHeaderGroup(schemeDto);
                }
            }
        }

        /// <summary>
        /// Runs a full sync. It returns null on a failed download, local user data when the cloud
        /// reports no change, and the parsed cloud data when there is new data.
        /// </summary>
        async Task<SchemeDataDto> HeadGroupSyncStart()
        {
            var localVersion = list_head_scheme_manager.instance.GetLocalFavVersion();

            // This replaces the version that SetStart has just stored with the one saved locally.
            Version = localVersion;
            var userComm = list_head_scheme_manager.instance.GetUserComm();
            await DownLoadPreviewStep(userComm);
            // The download runs after the replay, so the requested version already includes the
            // replayed uploads' results.
            var retResult = await DownloadRequest();
            if (retResult == null || retResult.StateCode < 0)
            {
                if (retResult != null)
                {
                    Logger.Error("FavoriteHeaderSyncImpl => HeadGroupSyncStart => 下载表头失败, 错误：" + retResult.StatusMsg);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo(nameof(FavoriteHeaderSyncImpl), nameof(HeadGroupSyncStart), retResult.StatusMsg), retResult.Exception);
                }
                // With no local user data the current UsedId is kept.
                UsedId = userComm?.UsedID ?? UsedId;
                return null;
            }
            if (retResult.StateCode == 0)
            {
                // "ok" with no data is logged as a success with an unchanged version. The result
                // is rebuilt from local user data, filtered to self-stock schemes, and Version
                // stays at the local value.
                if (retResult.StatusMsg == "ok" && retResult.DataDto == null)
                {
                    Logger.Debug("FavoriteHeaderSyncImpl => HeadGroupSyncStart => 下载表头成功,但是版本号一致");
                    UsedId = userComm.UsedID;
                    return new SchemeDataDto
                    {
                        Version = userComm.Version,
                        UsedID = userComm.UsedID,
                        Schemes = userComm?.Schemes?.Where(it => list_head_scheme_manager.instance.IsSelfStockBoardType(it.ID)).ToList()
                    };
                }

                // New cloud data: ParseDataDto sets UsedId, and Version moves to the cloud
                // version.
                var schemeData = ParseDataDto(retResult.DataDto);

                Version = schemeData.Version;
                return schemeData;
            }

            // Positive state codes other than 0 return null without touching UsedId.
            return null;
        }

        public virtual long GetVersion()
        {
            return Version;
        }

        /// <summary>
        /// Sets UsedId as a side effect and returns the same object.
        /// </summary>
        private SchemeDataDto ParseDataDto(SchemeDataDto ugcDatas)
        {
            UsedId = ugcDatas.UsedID;
            return ugcDatas;
        }

        public bool IsStop()
        {
            return state == ClounState.Stopped;
        }

        /// <summary>
        /// The sync runs only when the state is not Stopped. HeadGroupSyncStart then replaces this
        /// version with the locally saved one.
        /// </summary>
        public async Task<SchemeDataDto> SetStart(long version)
        {
            Version = version;
            if (state != ClounState.Stopped)
                return await HeadGroupSyncStart();
            return null;
        }

        /// <summary>
        /// Runs one upload under the upload lock. The callback's result is returned, and any
        /// exception gives false. Example: two uploads start together; the second waits, the first
        /// succeeds and sets Version to 5, and the second is then sent with 5.
        /// </summary>
        async Task<bool> RunTask<TParam>(Func<TParam, Task<ResponseDto>> action, Func<ResponseDto, Task<bool>> callback, TParam param)
            where TParam : RequestParamsBase
        {
            ResponseDto responseDto = null;
            using (await semaphore.LockAsync())
            {
                try
                {
                    // Stamps the version at the moment the lock is held. The value set when the
                    // request was built may be stale if another upload finished in between.
                    param.Version = Version;
                    // IsLocal is false only around the service call. The callback and every exit
                    // path run with it set to true.
                    FieldDirector.IsLocal = false;
                    responseDto = await action(param);
                    FieldDirector.IsLocal = true;
                    // Any exception from the action or the callback gives false. On that path
                    // FieldDirector.IsLocal is still set back to true.
                    return await callback(responseDto);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    FieldDirector.IsLocal = true;
                }
            }
        }

        /// <summary>
        /// Switches the scheme in use. On state code 0, the scheme's preview state is cleared,
        /// Version is saved locally and UsedId becomes schemeId.
        /// </summary>
        public async Task<bool> SetInUsedId(string schemeId)
        {
            var param = new SwitchSchemeInUseParams()
            {
                Head = new UGCRequestHeader
                {
                    AppPlatform = "weldalio",
                    ContentType = "application/json",

                    Cookies = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), "http://ugc.example/optdata/selfheader/open/api/v1/use")
                },
                ID = schemeId,
                Language = "zh-cn",
                Version = Version
            };

            return await RunTask(async (SwitchSchemeInUseParams data) =>
            {
                // The local in-use mark is set before the request, so it stays set when the cloud
                // rejects the switch.
                list_head_scheme_manager.instance.SetInUsed(schemeId , true);
                return await WeldalioUGCService.SwitchSchemeInUseAsync(data);
            },
            async (ResponseDto data) =>
            {
                return await AutoMergeOperation(data, SchemePreviewStates.Switch, () =>
                {
                    SetSchemeStateById(data.Data.ID, SchemePreviewStates.None);
                    Version = data.Data.Version;
                    list_head_scheme_manager.instance.SetLocalFavouriteVersion(Version);
                    Logger.Debug($"Switch上传成功，最新版本号为{Version}");
                    UsedId = schemeId;
                });
            }, param);
        }

        /// <summary>
        /// Uploads a copy of the scheme without its local leading column. The local store receives
        /// the full scheme once the request returns, whatever the state code.
        /// </summary>
        public async Task<bool> UpdateHeaderGroup(SchemeDto schemeDto)
        {
            var uploadSchemeDto = CreateUploadSchemeDto(schemeDto);

            var updateNameParams = new AddOrUpdateHeadGroupRequestParams()
            {
                Head = new UGCRequestHeader
                {
                    AppPlatform = "weldalio",
                    ContentType = "application/json",
                    Cookies = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), "http://ugc.example/optdata/selfheader/open/api/v1/use")
                },
                SchemeDto = uploadSchemeDto,
                Language = "zh-cn",
                Version = Version,
                ClientId = GMSInitInfo.DeviceID
            };
            return await RunTask(async (AddOrUpdateHeadGroupRequestParams data) =>
            {
                // A scheme still pending Add keeps that state, so a replay still sends it as an
                // add.
                if (schemeDto.SchemePreviewState != SchemePreviewStates.Add)
                    SetSchemeStateById(schemeDto.ID, SchemePreviewStates.Update);
                var retValue = await WeldalioUGCService.UpdateHeadGroupAsync(data);
                list_head_scheme_manager.instance.UpdateScheme(schemeDto);
                return retValue;
            },
            async (ResponseDto res) =>
            {
                return await AutoMergeOperation(res, SchemePreviewStates.Update, () =>
                {
                    SetSchemeStateById(schemeDto.ID, SchemePreviewStates.None);
                    Version = res.Data.Version;
                    Logger.Debug($"Update表头上传成功，最新版本号为{Version}");
                    list_head_scheme_manager.instance.SetLocalFavouriteVersion(Version);
                });
            }, updateNameParams);
        }

        /// <summary>
        /// Code 0 runs onSuccess and returns true. Code 1 means the cloud version is newer: the
        /// cloud list is downloaded and merged into the store, Version moves to the cloud value,
        /// and the result is still false. Any other code is logged and reported to APM, and the
        /// result is false. On code 1, responseDto.Data is read for the log line.
        /// </summary>
        async Task<bool> AutoMergeOperation(ResponseDto responseDto, SchemePreviewStates operation, Action onSuccess)
        {
            var isSuccess = false;
            if (responseDto.StateCode == 0)
            {
                isSuccess = true;
                onSuccess();
                return isSuccess;
            }
            else if (responseDto.StateCode == 1)
            {
                Logger.Error($"{operation}表头上传失败，原因{responseDto.StatusMsg}, 本地版本号为{list_head_scheme_manager.instance.GetLocalFavVersion()}, 云端版本号为{responseDto.Data.Version}");
                await OnUploadLowVersionHappend();
                Logger.Info($"{operation}已经获取最新版本同步到本地, 最新版本号为{Version}");
            }
            else
            {
                Logger.Error($"{operation}表头上传失败，原因{responseDto.StatusMsg}");
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo(nameof(FavoriteHeaderSyncImpl), nameof(OnUploadLowVersionHappend), responseDto.StatusMsg), responseDto.Exception);
            }
            return isSuccess;
        }
        /// <summary>
        /// Sets the preview state of the first local scheme whose ID matches. Nothing happens when
        /// the user data, its scheme list or a matching scheme is absent.
        /// </summary>
        static void SetSchemeStateById(string id, SchemePreviewStates schemePreviewStates)
        {
            var schemeDto = list_head_scheme_manager.instance.GetUserComm()?.Schemes?.FirstOrDefault(it => it.ID == id);

            if (schemeDto is not null)
            {
                schemeDto.SchemePreviewState = schemePreviewStates;
            }
        }

        /// <summary>
        /// Pulls the cloud list after a version conflict. A null result, which includes the stopped
        /// state, or a nonzero code leaves the local store and Version unchanged.
        /// </summary>
        private async Task OnUploadLowVersionHappend()
        {
            var retResult = await DownloadRequest();
            if (retResult is null || retResult.StateCode != 0)
            {
                if (retResult != null)
                {
                    Logger.Error("OnUploadLowVersionHappend => OnUploadLowVersionHappend => 下载表头失败, 错误：" + retResult.StatusMsg);
                    StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo(nameof(FavoriteHeaderSyncImpl), nameof(OnUploadLowVersionHappend), retResult.StatusMsg), retResult.Exception);
                }
                return;

            }
            UseUgcData(retResult);
            // UseUgcData runs first, so Version and UsedId come from the downloaded data before
            // the merge.
            list_head_scheme_manager.instance.MergeCloundVersion(retResult.DataDto);
        }

        /// <summary>
        /// Renames a scheme. The local rename and the Update mark happen before the request, so
        /// they remain when the upload fails.
        /// </summary>
        public async Task<bool> ReNameHeadGroup(string ID, string newName)
        {
            var param = new UpdateHeadGroupNameParams()
            {
                Head = new UGCRequestHeader
                {
                    AppPlatform = "weldalio",
                    ContentType = "application/json",

                    Cookies = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), "http://ugc.example/optdata/selfheader/open/api/v1/use")
                },
                Name = newName,
                ID = ID,
                Language = "zh-cn",
                Version = Version,
                ClientId = GMSInitInfo.DeviceID
            };
            return await RunTask(async (UpdateHeadGroupNameParams data) =>
            {
                SetSchemeStateById(ID, SchemePreviewStates.Update);
                list_head_scheme_manager.instance.ReNameScheme(ID, newName);
                return await WeldalioUGCService.UpdateHeadGroupNameAsync(data);
            },
            async (ResponseDto res) =>
            {
                return await AutoMergeOperation(res, SchemePreviewStates.Rename, () =>
                {
                    SetSchemeStateById(res.Data.ID, SchemePreviewStates.None);
                    Version = res.Data.Version;
                    list_head_scheme_manager.instance.SetLocalFavouriteVersion(Version);
                    Logger.Debug($"ReName表头上传成功，最新版本号为{Version}");
                });
            }, param);
        }

        /// <summary>
        /// The parameter is a scheme ID. The scheme is marked Delete and removed locally before the
        /// request, so a rejected delete still leaves it removed locally.
        /// </summary>
        public async Task<bool> RemoveScheme(string index)
        {
            var param = new DeleteHeadNameParams()
            {
                Head = new UGCRequestHeader
                {
                    AppPlatform = "weldalio",
                    ContentType = "application/json",

                    Cookies = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), "http://ugc.example/optdata/selfheader/open/api/v1/delete")
                },
                ID = index,
                Version = Version,
                Language = "zh-cn",
                ClientId = GMSInitInfo.DeviceID
            };
            return await RunTask(async (DeleteHeadNameParams data) =>
            {
                SetSchemeStateById(index, SchemePreviewStates.Delete);
                list_head_scheme_manager.instance.RemoveScheme(index);
                return await WeldalioUGCService.DeleteHeadGroupAsync(data);
            },
            async (ResponseDto res) =>
            {
                return await AutoMergeOperation(res, SchemePreviewStates.Delete, () =>
                {
                    SetSchemeStateById(res.Data.ID, SchemePreviewStates.None);
                    Version = res.Data.Version;
                    list_head_scheme_manager.instance.SetLocalFavouriteVersion(Version);
                    Logger.Debug($"Remove表头上传成功，最新版本号为{Version}");
                });
            }, param);
        }

        /// <summary>
        /// Moves a scheme to newOrder. The local order and the ChangeOrder mark change before the
        /// request; on code 0 the mark is cleared and the new version is saved.
        /// </summary>
        public async Task<bool> ChangeOrderAsync(string id, int newOrder)
        {
            var param = new ChangeHeadOrderParams()
            {
                Head = new UGCRequestHeader
                {
                    AppPlatform = "weldalio",
                    ContentType = "application/json",

                    Cookies = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), "http://ugc.example/optdata/selfheader/open/api/v1/change_order")
                },
                Version = Version,
                Language = "zh-cn",
                ID = id,
                NewOrder = newOrder,
                ClientId = GMSInitInfo.DeviceID
            };
            return await RunTask(async (ChangeHeadOrderParams data) =>
            {
                SetSchemeStateById(id, SchemePreviewStates.ChangeOrder);
                list_head_scheme_manager.instance.ChangedOrder(id, newOrder);
                return await WeldalioUGCService.ChangeHeadOrderAsync(data);
            },
            async (ResponseDto res) =>
            {
                return await AutoMergeOperation(res, SchemePreviewStates.ChangeOrder, () =>
                {
                    SetSchemeStateById(res.Data.ID, SchemePreviewStates.None);
                    Version = res.Data.Version;
                    list_head_scheme_manager.instance.SetLocalFavouriteVersion(Version);
                    Logger.Debug($"ChangeOrder上传成功，最新版本号为{Version}");
                });
            }, param);
        }

        /// <summary>
        /// The tables' views and pages are kept in the local store; nothing is uploaded.
        /// </summary>
        public Task<bool> TableSaveView(string name, string category, string viewId, string schemeCategory)
        {
            // Returns the store's result as a completed task, with no lock and no version.
            return Task.FromResult(list_head_scheme_manager.instance.SaveTableView(name, category, viewId, schemeCategory));
        }

        public Task<bool> TableSavePage(string name, string category, string schemeId, string layoutId)
        {
            return Task.FromResult(list_head_scheme_manager.instance.SaveTablePage(name, category, schemeId, layoutId));
        }

        /// <summary>
        /// Adds a scheme. Locally, it is marked Add, given a leading 排序 column if it has none, and
        /// stored as a self-stock scheme. The upload sends the copy without that column. On code 0,
        /// the scheme takes the server's ID and becomes non-default and no longer pending. On
        /// failure, it stays marked Add, the state DownLoadPreviewStep replays.
        /// </summary>
        public async Task<bool> AddScheme(SchemeDto schemeDto)
        {
            var uploadSchemeDto = CreateUploadSchemeDto(schemeDto);

            var param = new AddOrUpdateHeadGroupRequestParams()
            {
                Head = new UGCRequestHeader
                {
                    AppPlatform = "weldalio",
                    ContentType = "application/json",

                    Cookies = UGCHelpers.MakeCookieContainer(await UGCHelpers.GetCookies(), "http://ugc.example/optdata/selfheader/open/api/v1/add")
                },
                SchemeDto = uploadSchemeDto,
                Version = Version,
                Language = "zh-cn",
                ClientId = GMSInitInfo.DeviceID
            };
            return await RunTask(async (AddOrUpdateHeadGroupRequestParams data) =>
            {
                schemeDto.SchemePreviewState = SchemePreviewStates.Add;
                var res = await WeldalioUGCService.AddNewHeadGroupAsync(data);
                // Matching on the field name avoids a second column on replay. A stored scheme
                // that already has 排序 is uploaded without it and is not given it again.
                if (!schemeDto.IDDtos.Any(it => it.FieldName == "排序"))
                {
                    schemeDto.IDDtos.Insert(0, new IDDtos("排序", 0, FieldValueColor.white, FieldValueFormat.text, 50));
                }
                list_head_scheme_manager.instance.AddScheme(schemeDto, GridBoardTypes.selfstock_type);
                return res;
            },
            async (ResponseDto res) =>
            {
                return await AutoMergeOperation(res, SchemePreviewStates.Add, () =>
                {
                    // This is called while schemeDto.ID still holds the old ID, which is passed as
                    // the first argument, before the scheme takes the server's ID.
                    list_head_scheme_manager.instance.ModifiedSchemeId(schemeDto.ID, res.Data.ID);
                    schemeDto.ID = res.Data.ID;
                    schemeDto.SchemePreviewState = SchemePreviewStates.None;
                    schemeDto.IsDefault = false;

                    Version = res.Data.Version;
                    list_head_scheme_manager.instance.ReStoreFavCaches();
                    list_head_scheme_manager.instance.SetLocalFavouriteVersion(Version);
                    Logger.Debug($"Add上传成功，最新版本号为{Version}");
                });
            }, param);
        }
    }
}
