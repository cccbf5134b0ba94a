/*
 * Holds the description of one cell that CellRenderEngine reads: the renderer type key (Text by
 * default), a value, alignment, a tag, a string-keyed attribute bag and a slot for the render
 * result, which the engine sets to null when a cell can't be drawn. IconTextCellMetaData switches
 * the key to "IconText" and adds icon size, spacing, key and hover text.
 */
using Weldalio.Table.Core.Rendering.Engine;
using System.Collections.Generic;
using System.Windows;

namespace Weldalio.Table.Core.Rendering.Cell
{
    public class CellMetaData : ICellMetaData
    {
        public string CellType { get; set; } = Engine.Cell.CellRenderers.Text;

        public double MaxWidth { get; set; } = double.NaN;


        public CellMetaData()
        {

        }

        public CellMetaData(string cellType)
        {
            this.CellType = cellType;
        }

        public object Value { get; set; }

        public string Tag { get; set; }

        public System.Windows.HorizontalAlignment HorizontalAlignment { get; set; }

        private Dictionary<string, object> _attributes { get; } = new Dictionary<string, object>();

        public void AddAttribute(string key, object value)
        {
            // Uses the indexer, so adding an existing key overwrites its value instead of
            // throwing.
            _attributes[key] = value;
        }


        public T GetAttribute<T>(string key)
        {
            if (_attributes.TryGetValue(key, out var value))
            {
                // A missing key gives default(T), e.g. 0 for int. A stored value of another type
                // throws InvalidCastException.
                return (T)_attributes[key];
            }

            return default(T);
        }

        /// <summary>
        /// A read-only view over the same dictionary, so later AddAttribute calls show through it.
        /// </summary>
        public IReadOnlyDictionary<string, object> Attributes => _attributes;

        public IRenderResult RenderResult { get; set; }

    }


    internal class IconTextCellMetaData : CellMetaData
    {
        public int IconWidth { get; set; } = 16;
        public int IconHeight { get; set; } = 16;
        public int Spacing { get; set; } = 2;

        public IconTextCellMetaData()
        {
            this.CellType = "IconText";
        }
        public string IconKey { get; set; }

        public string HoverTipText { get; set; }
    }

}
