using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;

namespace Weldalio.Widgets.NewSecurityGrid
{
    /// <summary>
    /// The paint grid's column schemes in its RelatedQuotationDefinition form over the scheme manager's
    /// IDDtos records (041 list_head_scheme_manager): a board_type's scheme is the one kept under the
    /// GridBoardTypes board of its name; colours and formats go across by name. A scheme file keeps a
    /// column's id, type and width only (IDDtos serializes no name, colour or format; the width as
    /// Width, while a copy in memory carries WeldalioWidth), so a column read back from the file has
    /// its width and its field's id.
    /// </summary>
    public static class BoardTypeExtension
    {
        /// <summary>The width an IDDtos has until one is set.</summary>
        private const double DefaultWidth = 90;

        public static GridBoardTypes ToGridBoard(this board_type type)
        {
            return ((GridIdentity)type).BoardType.Value;
        }

        /// <summary>
        /// A board whose columns the scheme manager does not hold (no system columns and no user
        /// scheme of its name: it shows the default board's) keeps its column widths unsaved.
        /// </summary>
        public static bool IsBoardIgnoreSave(board_type type)
        {
            GridBoardTypes board = type.ToGridBoard();
            return list_head_scheme_manager.instance.GetItemsSystemDefs(board) == null
                && !list_head_scheme_manager.instance.IsContains(board.ToString());
        }

        public static List<RelatedQuotationDefinition> ToRelatedDefinitions(this IEnumerable<IDDtos> columns)
        {
            return (columns ?? Enumerable.Empty<IDDtos>()).Where(column => column != null).Select(column =>
            {
                var color = ByName<Table.BaseModel.FieldValueColor, Sdk.ModuleModel.FieldValueColor>(column.Color);
                var format = ByName<Table.BaseModel.FieldValueFormat, Sdk.ModuleModel.FieldValueFormat>(column.Format);
                double width = column.WeldalioWidth != DefaultWidth ? column.WeldalioWidth : column.Width;
                return new RelatedQuotationDefinition(column.FieldName, (int)column.RealID, color, format, (int)width)
                {
                    alignment = column.Alignment,
                    related_obj = column.RelatedObj,
                };
            }).ToList();
        }

        public static IDDtos ToIDDtos(this RelatedQuotationDefinition definition)
        {
            var color = ByName<Sdk.ModuleModel.FieldValueColor, Table.BaseModel.FieldValueColor>(definition.m_color);
            var format = ByName<Sdk.ModuleModel.FieldValueFormat, Table.BaseModel.FieldValueFormat>(definition.m_format);
            return new IDDtos(definition.name, definition.id, color, format, definition.width)
            {
                Alignment = definition.alignment,
                RelatedObj = definition.related_obj,
                Width = definition.width,
            };
        }

        /// <summary>
        /// The member of the other enum that has one of the value's names (a value can stand under
        /// several names); false when none of them is there.
        /// </summary>
        internal static bool TryByName<TSource, TTarget>(TSource value, out TTarget result) where TSource : struct where TTarget : struct
        {
            foreach (string name in Enum.GetNames(typeof(TSource)))
            {
                if (Equals(Enum.Parse(typeof(TSource), name), value) && Enum.IsDefined(typeof(TTarget), name))
                {
                    result = (TTarget)Enum.Parse(typeof(TTarget), name);
                    return true;
                }
            }
            result = default;
            return false;
        }

        private static TTarget ByName<TSource, TTarget>(TSource value) where TSource : struct where TTarget : struct
        {
            TryByName(value, out TTarget result);
            return result;
        }

        /// <summary>
        /// Keeps the board's columns as the user's scheme of its name (the one GetItemsDefs reads
        /// back first) and, when notify is set, tells the scheme's listeners.
        /// </summary>
        public static void InsertData(this list_head_scheme_manager manager, board_type type, RelatedQuotationDefinition[] definitions, bool notify)
        {
            GridBoardTypes board = type.ToGridBoard();
            var scheme = new SchemeDto
            {
                ID = board.ToString(),
                Name = board.ToString(),
                IDDtos = definitions.Where(definition => definition != null).Select(ToIDDtos).ToList(),
            };
            manager.AddOrUpdateScheme(scheme, board);
            if (notify)
            {
                manager.NotifySchemeChanged();
            }
        }
    }
}
