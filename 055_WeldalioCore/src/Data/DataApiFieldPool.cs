using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Weldalio.Core.Data;

namespace Weldalio.Core
{
    /// <summary>
    /// Hands out one field object per index id and attributes, data-api and indicator fields
    /// alike. A field made without an id gets the next free one, so the id a reply carries back
    /// (GetIndicatorFieldById) finds the field it was asked for; its display name is registered
    /// as the field's info.
    /// </summary>
    public class DataApiFieldPool
    {
        public static DataApiFieldPool Instance { get; } = new DataApiFieldPool();

        /// <summary>
        /// First id given to fields made without one; it lies above the quote, finance and
        /// data-api ids.
        /// </summary>
        private const uint FirstFreeId = 0x7FFF0001;

        private long _lastId = FirstFreeId - 1;
        private readonly object _lock = new object();
        private readonly List<DataApiField> _fields = new List<DataApiField>();
        private readonly ConcurrentDictionary<uint, IndicatorField> _indicatorsById = new ConcurrentDictionary<uint, IndicatorField>();
        private readonly ConcurrentDictionary<(string, string), IndicatorField> _indicators = new ConcurrentDictionary<(string, string), IndicatorField>();

        private uint NextId()
        {
            return (uint)Interlocked.Increment(ref _lastId);
        }

        private static WeldalioFieldInfo InfoNamed(string displayName)
        {
            return new WeldalioFieldInfo { Name = new MuiString { Zh_Cn = displayName, En_Us = displayName, Zh_Tw = displayName, Ja_Jp = displayName } };
        }

        public DataApiField GetOrCreateField(string indexId, Dictionary<string, string> attributes, string displayName, FieldDataType dataType, TradeClass tradeClass)
        {
            var probe = new DataApiField(indexId, 0, attributes, displayName, dataType, tradeClass);
            lock (_lock)
            {
                DataApiField field = _fields.FirstOrDefault(f => f.Equals(probe));
                if (field != null)
                {
                    return field;
                }
                field = new DataApiField(indexId, NextId(), attributes, displayName, dataType, tradeClass);
                _fields.Add(field);
                DataModelConstants.DataApiFieldDictionary[field] = InfoNamed(displayName);
                return field;
            }
        }

        internal DataApiField GetOrAddField(string indexId, uint fieldId)
        {
            var probe = new DataApiField(indexId, fieldId);
            lock (_lock)
            {
                DataApiField field = _fields.FirstOrDefault(f => f.Equals(probe));
                if (field == null)
                {
                    _fields.Add(field = probe);
                }
                return field;
            }
        }

        /// <summary>
        /// The field with this index id and no attributes, or null when none was made.
        /// </summary>
        public DataApiField GetField(string indexId)
        {
            lock (_lock)
            {
                return _fields.FirstOrDefault(f => f.IndexId == indexId && f.DefaultAttributes.Count == 0);
            }
        }

        public IndicatorField GetOrCreateIndicatorField(string indexId, string defaultAttributes, string displayName, FieldDataType dataType, TradeClass tradeClass, uint fieldId)
        {
            return _indicators.GetOrAdd((indexId, defaultAttributes ?? string.Empty), key =>
            {
                var field = new IndicatorField(indexId, fieldId == 0 ? NextId() : fieldId, defaultAttributes, displayName, dataType, tradeClass);
                _indicatorsById[field.FieldID] = field;
                DataModelConstants.IndicatorFieldDictionary[field] = InfoNamed(displayName);
                return field;
            });
        }

        public IndicatorField GetIndicatorFieldById(uint fieldId)
        {
            return _indicatorsById.TryGetValue(fieldId, out IndicatorField field) ? field : null;
        }
    }
}
