/*
 * Syncs the user's custom stock blocks with the server over the V3 protocol, using ProtocolV3's
 * token, header and POST helpers. FetchSelfBlocks downloads all blocks and drops the server block
 * with id 1, which holds the main watch list that WatchListV3 handles. PushAllSelfBlockNames
 * uploads block names and ids, then stores new client-to-server id pairs in the shared
 * WatchListBlockCenter mapper. UpdateBlockStockData later uploads each block's securities and uses
 * that mapper to put server ids into the body. The field-version config switches URLs and response
 * types, and failures come back as null or IsSuccess=false, except for the argument checks.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using System.Net.Http;
using System.Threading.Tasks;

namespace Product.B2B
{
    /// <summary>
    /// 自选股板块v3云交互
    /// </summary>
    class SelfBlockV3 : ProtocolV3, IWatchListBlockDataSource
    {
        /// <summary>自选股服务器上的板块的id</summary>
        const int WATCHLIST_SERVER_BLOCK_ID = 1;

        /// <summary>自选股服务器上的板块的name</summary>
        const string WATCHLIST_SERVER_BLOCK_Name = "自选股分组";

        /// <summary>
        /// Stores the user that the inherited token and header helpers work with.
        /// </summary>
        public SelfBlockV3(WatchListUserInfo userInfo)
        {
            UserInfo = userInfo;
        }

        /// <summary>
        /// Also points ProtocolV3Urls at the given base URL before any request URL is built.
        /// </summary>
        public SelfBlockV3(string baseUrl, WatchListUserInfo userInfo) : this(userInfo)
        {
            ProtocolV3Urls.BaseUrl = baseUrl;
        }

        /// <summary>
        /// 从服务器下载数据，只取板块名和其中股票列表，股票列表为服务器提供的数据，1转换规则转换后的，没有被过滤。
        /// </summary>
        public async Task<BlockList> FetchSelfBlocks(long blockVersion)
        {
            // Any exception, including a JSON failure, is logged and becomes null. That is the
            // same result as a missing token or a bad response.
            try
            {
                if (!await HasLatestTokenAsync())
                {
                    return null;
                }

                var headers = GetAppIdAndTokenDictionary();
                var queryParams = new SortedDictionary<string, string>() { { "groupVersion", (-1).ToString() } }; //全量下载, 版本号为-1

                var url = B2BProduct.Config.IsWatchListV3_FieldVersion ? ProtocolV3Urls.FieldVrsion.BlockDownLoadAll : ProtocolV3Urls.BlockDownLoadAll;
                var rsp = await PostRequestAsync(url, headers, queryParams, null, false, "", 5000);
                LogDebug($"全量下载板块返回:{rsp}");
                if (!IsRespondAllRight(rsp))
                {
                    return null;
                }

                var jsonOption = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

                if (B2BProduct.Config.IsWatchListV3_FieldVersion)
                {
                    var objRet0 = JsonSerializer.Deserialize<SelfBlockV3DownloadRespondWithField>(rsp, jsonOption);
                    // Block 1 is the watch-list group that WatchListV3 handles, so it is removed
                    // here and never treated as a custom block.
                    objRet0.BlockList.Blocks.RemoveAll(b => b.BlockId == WATCHLIST_SERVER_BLOCK_ID);
                    return objRet0.BlockList;
                }
                else
                {
                    var objRet = JsonSerializer.Deserialize<SelfBlockV3DownloadRespond>(rsp, jsonOption);
                    objRet.BlockList.Blocks.RemoveAll(b => b.BlockId == WATCHLIST_SERVER_BLOCK_ID);
                    return objRet.BlockList;
                }
            }
            catch (Exception e)
            {
                LogError($"股票下载出错{e}");
                return null;
            }
        }

        /// <summary>
        /// 推送需要把自选股和板块放到一个数据结构，但需要同步板块名就和板块Id
        /// 这里最终推送的只有板块信息，这个函数的命名有问题，但是为了维护性，暂时先保留命名，防止支持自选股之前调用的栏位丢失
        /// </summary>
        public async Task<PushSelfBlockNamesRespond> PushAllSelfBlockNames(BlockList blockList)
        {
            // This runs outside the try, so a version of zero or less throws ArgumentException to
            // the caller instead of producing a failed result.
            CheckBlocksVersionLegal(blockList);

            var ret = new PushSelfBlockNamesRespond() { IsSuccess = false };

            try
            {
                // Builds a new list over the same block objects, so the caller's list itself is
                // not changed.
                BlockList blocksAndWatchlists = new BlockList();
                blocksAndWatchlists.BlocksVersion = blockList.BlocksVersion;
                blocksAndWatchlists.Blocks = blockList.Blocks.ToList();

                if (!await HasLatestTokenAsync())
                {
                    ret.Message = "登录报错";
                    return ret;
                }

                //*********** 准备请求body数据开始 ******************/
                var uploadBody = MakeUploadBlockInfoBodyObj(blocksAndWatchlists);
                // Encoding all Unicode ranges keeps Chinese block names unescaped.
                // WhenWritingDefault drops null and zero fields, so each group entry carries
                // either ServerId or ClientId, not both.
                var settings =
                    new JsonSerializerOptions
                    {
                        Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
                        DefaultIgnoreCondition =
                            JsonIgnoreCondition
                                .WhenWritingDefault // JsonSerializer序列化时忽略值为null(字段值都初始化为null)或default(int等其他类型)的字段
                    };
                var bodyString = JsonSerializer.Serialize(uploadBody, settings);
                //*********** 准备请求body数据结束 ******************/


                var headers = GetAppIdAndTokenDictionary();
                var queryParams = new SortedDictionary<string, string>()
                                    { { "groupVersion", blocksAndWatchlists.BlocksVersion.ToString() } };

                LogDebug($"上传板块名:{bodyString}");

                // Unlike the stock upload, this always uses the non-field-version URL and passes
                // false for the field-version flag.
                var respond = await PostRequestAsync(ProtocolV3Urls.BlockUploadAllGroupNameAndId, headers,
                    queryParams, null, false, bodyString, 5000);

                LogDebug($"上传板块名返回:{respond}");
                if (!IsRespondAllRight(respond))
                {
                    ret.Message = "上传报错, 返回:" + respond ?? "";
                    return ret;
                }

                var jsonOption = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };

                // The reply to the name upload is read with the download response type, through
                // its BlockListData and DetailedBlocks members.
                var rspObj = JsonSerializer.Deserialize<SelfBlockV3DownloadRespond>(respond, jsonOption);

                if (rspObj != null && rspObj.Flag == 0)
                {
                    ret.IsSuccess = true;
                    ret.BlockList = new BlockList() { BlocksVersion = rspObj.BlockListData.BlocksVersion };

                    // Skips the watch-list block 1. The server returns each client id as TempId; a
                    // TempId that does not parse or is 0 is skipped, so only blocks sent with a
                    // ClientId get a mapping. For example, TempId "7" with BlockId 42 maps client
                    // 7 to server 42, and block 7 is reported with the server's StockVersion.
                    foreach (var blockData in rspObj.BlockListData.DetailedBlocks.Where(g => g.BlockId != 1).ToList())
                    {
                        int id;
                        if (int.TryParse(blockData.TempId, out id))
                        {
                            if (id != 0)
                            {
                                WatchListBlockCenter.Instance.BlockClientToServerMapper.AddClientServerIdPair(id, blockData.BlockId);
                                ret.BlockList.Blocks.Add(new VersionBlock() { BlockId = id, StockVersion = blockData.StockVersion });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception becomes the message text, and IsSuccess stays false.
                ret.Message = string.Format("上传板块id和名字异常, 返回:{0}", e);
            }
            return ret;
        }

        /// <summary>
        /// Builds the names body. The fixed watch-list group, server id 1 with its fixed name,
        /// always goes first. Each block follows with its server id when the mapper knows one, or
        /// otherwise with its client id as a string, which the reply returns as TempId.
        /// </summary>
        private BlocksInfoUploadModel MakeUploadBlockInfoBodyObj(BlockList blocksAndWatchlists)
        {
            //增加板块信息
            var blocksInfoUploadModel = new BlocksInfoUploadModel
            {
                BlocksVersion = blocksAndWatchlists.BlocksVersion
            };


            blocksInfoUploadModel.group.Add(new BlockInfoUploadData
            {
                ServerId = WATCHLIST_SERVER_BLOCK_ID,
                BlockName = WATCHLIST_SERVER_BLOCK_Name,
            });

            //增加板块信息
            foreach (var block in blocksAndWatchlists.Blocks)
            {
                var data = new BlockInfoUploadData
                {
                    BlockName = block.BlockName,
                };

                int serverId;
                if (WatchListBlockCenter.Instance.BlockClientToServerMapper.TryGetServerBlockIdByClientId(block.BlockId, out serverId))
                {
                    data.ServerId = serverId;
                }
                else
                {
                    data.ClientId = $"{block.BlockId}";
                }

                blocksInfoUploadModel.group.Add(data);
            }

            return blocksInfoUploadModel;
        }

        /// <summary>
        /// Both uploads need a positive overall block version, which is also sent as the
        /// groupVersion query value.
        /// </summary>
        private static void CheckBlocksVersionLegal(BlockList blockList)
        {
            if (blockList.BlocksVersion <= 0)
            {
                throw new ArgumentException("上传云端板块信息，必须有正确的大版本号 ");
            }
        }

        /// <summary>上传板块（不会同步 1.板块名 2.板块Id映射）</summary>
        public async Task<PushSelfBlockNamesRespond> UpdateBlockStockData(BlockList changedBlocks)
        {
            // Both checks run before the try, so block id 1 or a version of zero or less throws to
            // the caller. An empty change set returns success with no token check and no request.
            CheckBlocksIdAndVersionLegal(changedBlocks);
            
            if (!changedBlocks.Blocks.Any())
            {
                //没有变化的板块信息，直接返回成功
                return new PushSelfBlockNamesRespond() { IsSuccess = true };
            }

            PushSelfBlockNamesRespond ret = new PushSelfBlockNamesRespond() { IsSuccess = false };

            try
            {
                if (!await HasLatestTokenAsync())
                {
                    ret.Message = "获取Token出错";
                    return ret;
                }

                //*********** 准备请求body数据开始 ******************/
                var uploadBody = MakeUploadStockBodyObj( changedBlocks);
                // Same settings as the name upload; here they drop a ServerId of 0 for blocks the
                // mapper does not know.
                JsonSerializerOptions settings =
                    new JsonSerializerOptions
                    {
                        Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
                        DefaultIgnoreCondition =
                            JsonIgnoreCondition
                                .WhenWritingDefault // JsonSerializer序列化时忽略值为null(字段值都初始化为null)或default(int等其他类型)的字段
                    };
                string bodyString = JsonSerializer.Serialize(uploadBody, settings);
                //*********** 准备请求body数据结束 ******************/



                var headers = GetAppIdAndTokenDictionary();
                var queryParams = new SortedDictionary<string, string>() { { "groupVersion", changedBlocks.BlocksVersion.ToString() } };


                LogDebug($"上传板块数据:{bodyString}");
                var url = B2BProduct.Config.IsWatchListV3_FieldVersion ? ProtocolV3Urls.FieldVrsion.BlockUploadBlockStocks : ProtocolV3Urls.BlockUploadBlockStocks;
                // Unlike the name upload, the field-version flag is also passed to
                // PostRequestAsync along with the choice of URL.
                var respond = await PostRequestAsync(url, headers, queryParams, null, B2BProduct.Config.IsWatchListV3_FieldVersion, bodyString, 5000);
                LogDebug($"上传板块数据返回:{respond}");
                if (!IsRespondAllRight(respond))
                {
                    ret.Message = respond ?? ""; //错误信息为JSON 这里返回出去是为了让调用者知道错误原因
                    return ret;
                }


                var jsonOption = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };

                var rspObj = JsonSerializer.Deserialize<SelfBlockV3UploadRespond>(respond, jsonOption);
                // On success every changed block gets the returned version as its StockVersion.
                // These are the caller's block objects, so the caller's list is updated in place
                // and also returned in ret.BlockList.
                if (rspObj != null && (rspObj.flag == 0))
                {
                    ret.IsSuccess = true;
                    ret.BlockList.BlocksVersion = rspObj.data.version;
                    changedBlocks.Blocks.ForEach(b =>
                    {
                        //这个其实没什么用, stockversion即tigrisid用不到, 只是表示已同步完
                        b.StockVersion = rspObj.data.version;
                    });
                    ret.BlockList.Blocks = changedBlocks.Blocks;
                    ret.Message = "成功";
                }
            }
            catch (Exception e)
            {
                ret.Message = string.Format("{0}", e);
            }

            return ret;
        }

        /// <summary>
        /// Each block carries its securities as the ','/'|' text from TransSecuritiesToString and
        /// its StockVersion as a string. Unlike the names body, no client id is sent, so a block
        /// with no mapped server id goes out with only its name and data.
        /// </summary>
        BlocksDataUploadModel MakeUploadStockBodyObj(BlockList changedBlocks)
        {
            var blocksDataUploadModel = new BlocksDataUploadModel()
            {
                BlocksVersion = changedBlocks.BlocksVersion
            };

            foreach (var block in changedBlocks.Blocks)
            {
                var data = new BlockUploadData
                {
                    BlockName = block.BlockName,
                    SecuritiesStr = ProtocolV3Helper.TransSecuritiesToString(block.Securities),
                    StockVersion = $"{block.StockVersion}"
                };

                int serverId;
                if (WatchListBlockCenter.Instance.BlockClientToServerMapper.TryGetServerBlockIdByClientId(block.BlockId, out serverId))
                {
                    data.ServerId = serverId;
                }
                blocksDataUploadModel.BlockData.Add(data);
            }

            return blocksDataUploadModel;
        }

        private static void CheckBlocksIdAndVersionLegal(BlockList changedBlocks)
        {
            // Block 1 is the separate watch-list group that WatchListV3 uploads, so sending it
            // through the block interface is rejected with an exception.
            if (changedBlocks.Blocks.Any(b => b.BlockId == WATCHLIST_SERVER_BLOCK_ID))
            {
                // Id==1的并不是共同模块，是作为一个不同模块储存的，自动化自行约定了，和板块储存自选股没有关系
                throw new ArgumentException("自选股模块和自选股板块, 作为两个模块, 不应用板块接口传输自选股");
            }
            CheckBlocksVersionLegal(changedBlocks);
        }

        /// <summary>
        /// These loggers tag messages with the block transport prefix, which differs from the tag
        /// used by ProtocolV3Helper.
        /// </summary>
        public void LogDebug(string message)
        {
            Logger.Debug("[自选板块-网络传输层]:" + message, true);
        }

        private void LogInfo(string logTxt)
        {
            Logger.Info("[自选板块-网络传输层]:" + logTxt, true);
        }

        private void LogError(string logTxt)
        {
            Logger.Error("[自选板块-网络传输层]:" + logTxt, true);
        }
    }
}
