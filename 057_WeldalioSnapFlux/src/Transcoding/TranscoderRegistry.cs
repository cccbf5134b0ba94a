/*
 * Keeps transcoders grouped by the DataType each reports, with each group held in ascending
 * Priority order, and hands out only the enabled ones. Register adds a transcoder to its group and
 * re-sorts that group. GetTranscoders returns a single group. GetAllTranscoders merges every group
 * into one priority-ordered sequence. Unregister drops a whole group at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Weldalio.SnapFlux.Transcoding
{
    /// <summary>
    /// 转码器注册表实现
    /// 管理所有转码器，通过适配器模式实现发现和注册
    /// </summary>
    public class TranscoderRegistry : ITranscoderRegistry
    {
        /// <summary>
        /// Each entry is keyed by the SupportedType value read at registration time.
        /// </summary>
        private readonly Dictionary<DataType, List<ITranscoder>> _transcoders;
        private readonly ILogger<TranscoderRegistry> _logger;

        public TranscoderRegistry(ILogger<TranscoderRegistry> logger = null)
        {
            _transcoders = new Dictionary<DataType, List<ITranscoder>>();
            _logger = logger;
        }

        /// <summary>
        /// 注册转码器（通过适配器实现发现）
        /// </summary>
        public void Register(ITranscoder transcoder)
        {
            if (transcoder == null)
            {
                throw new ArgumentNullException(nameof(transcoder));
            }

            var dataType = transcoder.SupportedType;

            if (!_transcoders.ContainsKey(dataType))
            {
                _transcoders[dataType] = new List<ITranscoder>();
            }

            // No duplicate check is made, so the same instance can appear twice. List.Sort is not
            // stable, so transcoders with equal Priority may end up in any order.
            _transcoders[dataType].Add(transcoder);

            // 按优先级数值升序排序
            _transcoders[dataType].Sort((x, y) => x.Priority.CompareTo(y.Priority));
        }

        /// <summary>
        /// 获取指定数据类型的转码器列表
        /// </summary>
        public IEnumerable<ITranscoder> GetTranscoders(DataType dataType)
        {
            if (_transcoders.TryGetValue(dataType, out var list))
            {
                // Filtering is lazy: IsEnabled is checked, and the live list read, only when the
                // caller enumerates.
                return list.Where(t => t.IsEnabled);
            }
            return Enumerable.Empty<ITranscoder>();
        }

        /// <summary>
        /// 获取所有已注册的转码器
        /// </summary>
        public IEnumerable<ITranscoder> GetAllTranscoders()
        {
            // Priorities are compared across data types, so groups are interleaved in the result.
            return _transcoders.Values
                .SelectMany(list => list)
                .Where(t => t.IsEnabled)
                .OrderBy(t => t.Priority);
        }

        /// <summary>
        /// 移除转码器注册
        /// </summary>
        public void Unregister(DataType dataType)
        {
            // This removes every transcoder of that type; an unknown type is ignored.
            if (_transcoders.ContainsKey(dataType))
            {
                _transcoders.Remove(dataType);
                Console.WriteLine("移除数据类型 {0} 的所有转码器", dataType);
            }
        }
    }
}
