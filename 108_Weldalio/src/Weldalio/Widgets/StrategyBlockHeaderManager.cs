/*
 * Keeps a query and financial data per strategy block id, loaded from a per-account file when
 * constructed and rewritten as a whole after each change. UpdateQuery and RemoveBlockConfig save
 * immediately, while GetBlockConfig with creation enabled adds an entry without saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Weldalio.Core.Helpers;
using Weldalio.Sdk;
using Weldalio.Util;
using Weldalio.Widgets.HttpModel;
using JsonHelper = Weldalio.Util.JsonHelper;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 策略大模块头部 市场、时间周期、范围、筛选条件修饰符
    /// </summary>
    public class StrategyBlockHeaderManager
    {
        private StrategyBlockListConfig BlockListConfig { get; set; } = null;
        /// <summary>
        /// When no file was loaded, or the read returned null, an empty config is created on first
        /// access, so lookups never hit a null BlockListConfig.
        /// </summary>
        private List<BlockItemConfig> _cache
        {
            get
            {
                // 如果没有查询到对应的blockid 说明是新策略，需要创建一个空的
                if (BlockListConfig == null)
                {
                     BlockListConfig = new StrategyBlockListConfig();
                }
                return BlockListConfig.Blocks;
            }
        }
        /// <summary>
        /// Built once when the object is created, from the account of the current token at that
        /// moment.
        /// </summary>
        private string _filePath = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                $@"users\{NewProtocol.CurrentToken.Info.Account}\grid_config\strategy_cache_headers.xml");

        public StrategyBlockHeaderManager()
        {
            LoadFromJson();
        }
        public void LoadFromJson()
        {
            if(!File.Exists(_filePath))
            {
                return;
            }
            // Replaces the whole in-memory config with the file's contents.
            BlockListConfig = JsonHelper.ReadJsonFileData<StrategyBlockListConfig>(_filePath, out _);
        }
        public void SaveToJson()
        {
            // Nothing is written until a config exists in memory.
            if (BlockListConfig != null)
            {
                JsonHelper.SaveJsonFile(BlockListConfig, _filePath);
            }
        }

        // 获取指定ID的配置
        public BlockItemConfig GetBlockConfig(int blockId, bool CreateIsEmpty = false)
        {
            var config = _cache.Find(b => b.BlockId == blockId);
            // A missing id is added only when creation is requested; the new entry lives in memory
            // until a later save.
            if (config == null & CreateIsEmpty)
            {
                config = new BlockItemConfig()
                {
                    BlockId = blockId,
                };
                _cache.Add(config);
            }
            return config;
        }

        // 获取指定ID的Query
        public string GetQuery(int blockId)
        {
            return GetBlockConfig(blockId, false)?.Query;
        }

        public FinancialData GetFinancialData(int blockId)
        {
            return GetBlockConfig(blockId, false)?.Data;
        }

        // 修改指定ID的Query
        public bool UpdateQuery(int blockId, string newQuery, FinancialData data)
        {
            // Creation is enabled, so config is never null and the method always returns true
            // after saving.
            var config = GetBlockConfig(blockId, true);
            config.Query = newQuery;
            config.Data = data;
            SaveToJson();
            return true;
        }

        // 删除配置
        public bool RemoveBlockConfig(int blockId)
        {
            var config = GetBlockConfig(blockId, false);
            // An unknown id returns false and leaves the file untouched.
            if (config == null) return false;

            _cache.Remove(config);
            SaveToJson();
            return true;
        }

        // 获取所有BlockId
        public List<int> GetAllBlockIds()
        {
            // Ids are returned in stored order, duplicates included.
            return _cache?.ConvertAll(b => b.BlockId) ?? new List<int>();
        }
    }
}
