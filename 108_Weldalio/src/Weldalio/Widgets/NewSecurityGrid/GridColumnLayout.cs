using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets.NewSecurityGrid
{
    /// <summary>
    /// Where the paint grid's shown columns stand: frozen columns one after another from the left
    /// of the drawing area, the others after the frozen width, moved left by the horizontal scroll.
    /// Hidden columns and columns without a definition take no room.
    /// </summary>
    public static class GridColumnLayout
    {
        public readonly struct Slot
        {
            public Slot(int index, Field field, RelatedQuotationDefinition definition, double left, bool isFixed)
            {
                Index = index;
                Field = field;
                Definition = definition;
                Left = left;
                IsFixed = isFixed;
            }

            /// <summary>The column's place in HeaderOrderedColumns.</summary>
            public int Index { get; }

            public Field Field { get; }

            public RelatedQuotationDefinition Definition { get; }

            public double Left { get; }

            public double Right => Left + Definition.width;

            public bool IsFixed { get; }
        }

        public static List<Slot> Columns(GridDataProvider dataProvider, double areaLeft, double fixedWidth)
        {
            var slots = new List<Slot>();
            double fixedX = areaLeft;
            double scrolledX = areaLeft + fixedWidth - dataProvider.HorizontalOffset;
            for (int i = 0; i < dataProvider.HeaderOrderedColumns.Count; i++)
            {
                Field field = dataProvider.HeaderOrderedColumns[i];
                if (dataProvider.HiddenHeaderColumns.Contains(field.FieldID) || !dataProvider.ColumnDefinitions.TryGetValue(field, out var definition))
                {
                    continue;
                }
                if (dataProvider.ColumnBelongFixed.TryGetValue(field.FieldID, out bool isFixed) && isFixed)
                {
                    slots.Add(new Slot(i, field, definition, fixedX, true));
                    fixedX += definition.width;
                }
                else
                {
                    slots.Add(new Slot(i, field, definition, scrolledX, false));
                    scrolledX += definition.width;
                }
            }
            return slots;
        }
    }
}
