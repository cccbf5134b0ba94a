/*
 * Describes a combined cell whose parts sit in CellMetaDatas. By default the combo itself is the
 * first part, with an empty string value and the "IconTextCombo" type the engine registers.
 */
using Weldalio.Table.Core.Rendering.Cell;

namespace Weldalio.Table.Core.Rendering.Engine.Cell
{
    public class IconTextComboMetaData : CellMetaData
    {
        public System.Collections.Generic.List<CellMetaData> CellMetaDatas { get; } = new System.Collections.Generic.List<CellMetaData>();

        public IconTextComboMetaData(bool isDefaultAdd = true)
        {
            this.Value = string.Empty;
            CellType = "IconTextCombo";
            if (isDefaultAdd)
            {
                CellMetaDatas.Add(this);
            }
           
        }

    }
}
