using System;
using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.Core;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The keys that every node of one map reads: a change of the colour or area field switches all
    /// nodes at once.
    /// </summary>
    public class DataKeyManager
    {
        public object DisplayKey { get; set; }

        public object WeightKey { get; set; }
    }

    /// <summary>What a tile draws besides its name: the company icon and the value text.</summary>
    public class IconNodeInfo
    {
        public ImageSource NodeIcon { get; set; }

        public FormattedValueText FormattedValueText { get; } = new FormattedValueText();
    }

    /// <summary>
    /// One tile's data: its values by field (name, colour field, area field...) and their display
    /// texts; the name, value and weight are read through the keys.
    /// </summary>
    public class IconNodeModel
    {
        private readonly DataKeyManager _keyManager;
        private object _displayKey;
        private object _weightKey;

        public IconNodeModel(DataKeyManager keyManager)
        {
            _keyManager = keyManager;
        }

        public object NameKey { get; set; }

        /// <summary>The colour field: the map's current one once it has been switched.</summary>
        public object DisplayKey
        {
            get => _keyManager?.DisplayKey ?? _displayKey;
            set => _displayKey = value;
        }

        /// <summary>The area field: the map's current one once it has been switched.</summary>
        public object WeightKey
        {
            get => _keyManager?.WeightKey ?? _weightKey;
            set => _weightKey = value;
        }

        public bool IsShowNode { get; set; } = true;

        public Security NodeSecurity { get; set; }

        public object Tag { get; set; }

        public DateTime UpdateTime { get; set; }

        public Dictionary<object, object> NodeDataDirectory { get; } = new Dictionary<object, object>();

        public Dictionary<object, string> DisplayDataDirectory { get; } = new Dictionary<object, string>();

        private IconNodeInfo _iconNodeInfo;

        /// <summary>Made when the map first draws the tile.</summary>
        public IconNodeInfo IconNodeInfo => _iconNodeInfo ??= new IconNodeInfo();

        public string NodeName => NameKey != null && NodeDataDirectory.TryGetValue(NameKey, out var name) ? name?.ToString() : null;

        public double? NodeValue => ReadDouble(DisplayKey);

        public string DisplayValue => DisplayKey != null && DisplayDataDirectory.TryGetValue(DisplayKey, out var text) ? text : null;

        /// <summary>The tile's area: the area field's value, 0 when it has none or it is negative.</summary>
        public double NodeWeight
        {
            get
            {
                var weight = ReadDouble(WeightKey);
                return weight is double w && w > 0 && !double.IsNaN(w) ? w : 0;
            }
        }

        private double? ReadDouble(object key)
        {
            if (key == null || !NodeDataDirectory.TryGetValue(key, out var value) || value == null)
            {
                return null;
            }
            return value is double d ? d : value is IConvertible c ? c.ToDouble(null) : (double?)null;
        }
    }

    public class IconNodeViewModel
    {
        public IconNodeModel NodeModel { get; set; }
    }
}
