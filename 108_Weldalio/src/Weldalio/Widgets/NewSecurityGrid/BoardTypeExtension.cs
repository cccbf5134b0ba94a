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
    /// GridBoardTypes board of its name; colours and formats go across by name.
    /// </summary>
    public static class BoardTypeExtension
    {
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
                Enum.TryParse(column.Color.ToString(), out Sdk.ModuleModel.FieldValueColor color);
                Enum.TryParse(column.Format.ToString(), out Sdk.ModuleModel.FieldValueFormat format);
                return new RelatedQuotationDefinition(column.FieldName, (int)column.RealID, color, format, (int)column.WeldalioWidth)
                {
                    alignment = column.Alignment,
                    related_obj = column.RelatedObj,
                };
            }).ToList();
        }

        public static IDDtos ToIDDtos(this RelatedQuotationDefinition definition)
        {
            Enum.TryParse(definition.m_color.ToString(), out Table.BaseModel.FieldValueColor color);
            Enum.TryParse(definition.m_format.ToString(), out Table.BaseModel.FieldValueFormat format);
            return new IDDtos(definition.name, definition.id, color, format, definition.width)
            {
                Alignment = definition.alignment,
                RelatedObj = definition.related_obj,
            };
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
