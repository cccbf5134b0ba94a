using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.SnapFlux.Transcoding
{
    /// <summary>
    /// 转码上下文 - 包含转码所需的输入数据和参数
    /// </summary>
    public class TranscodeContext
    {
        private readonly SnapshotContext _snapshot;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TranscodeContext(SnapshotContext snapshot)
        {
            // All the snapshot-derived properties below read through to this snapshot, so changes
            // to its values show up in every context made from it.
            _snapshot = snapshot ?? throw new ArgumentNullException(nameof(snapshot));
            Metadata = new Dictionary<string, object>();
        }

        /// <summary>
        /// 证券对象
        /// </summary>
        public Security Security => _snapshot.Security;

        /// <summary>
        /// 行情数据
        /// </summary>
        public IDictionary<QuoteField, object> Values => _snapshot.Values;

        /// <summary>
        /// 快照上下文
        /// </summary>
        public SnapshotContext Snapshot => _snapshot;

        /// <summary>
        /// 时间戳
        /// </summary>
        public long Time => _snapshot.Time;

        /// <summary>
        /// 选项标志
        /// </summary>
        public uint Options => _snapshot.Options;

        /// <summary>
        /// 目标周期
        /// </summary>
        public Period Period { get; set; }

        /// <summary>
        /// 目标数据类型
        /// </summary>
        public DataType DataType { get; set; }

        /// <summary>
        /// 转码结果
        /// </summary>
        public object TransResult { get; set; }

        /// <summary>
        /// 订阅的字段
        /// </summary>
        public IReadOnlyCollection<Field> Fields { get; set; }

        /// <summary>
        /// 附加元数据
        /// </summary>
        public Dictionary<string, object> Metadata { get; }

        /// <summary>
        /// 判断是否为分钟级周期
        /// </summary>
        public bool IsMinuteLevelOrAboveExceptDaily()
        {
            // No period means the context is never minute-level; the name promises more than the
            // shown check, which reads only Period.IsMinute.
            if (Period == null)
                return false;
            return Period.IsMinute;
        }
    }
}
