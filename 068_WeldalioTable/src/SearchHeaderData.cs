/*
 * Header cell that draws a single left-aligned icon with no text and no field value. Its layout is
 * built in CreateCellMetaData and rebuilt on every ResetCellData call. Pointer queries check the
 * drawn sub-renders for the point: one method returns the sub-render under it and the other only
 * reports whether the cell was hit.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Table.BaseModel;
using Weldalio.Table.Core.Rendering.Cell;
using Weldalio.Table.Core.Rendering.Engine;
using Weldalio.Table.Core.Rendering.Engine.Cell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table
{
    public class SearchHeaderData : CellDataBase
    {
        /// <summary>
        /// The same key serves as the icon's resource key and as its Tag.
        /// </summary>
        internal static string SerachKey = "DrawingGroup.Search";
        public SearchHeaderData()
        {
            this.Field = QuoteFields.zero;
            this.ShowText = string.Empty;
        }

        internal override CellMetaData CreateCellMetaData()
        {
            var root = new IconTextComboMetaData(true)
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                CellMetaDatas =
                {
                    new IconCellMetaData
                    {
                        IconKey = SerachKey,
                        Tag = SerachKey,
                        IconWidth = 10,
                        IconHeight = 14,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        LeftSpacing =6,
                        IsGeometryGroup = true
                    },
                }
            };
            return root;
        }

        /// <summary>
        /// The field and data arguments are ignored because the header shows no values, so a reset
        /// only rebuilds the metadata.
        /// </summary>
        public override void ResetCellData(Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            this.ResetMetaData();
        }

        public override IRenderResult HitTestMeta(Point position)
        {
            // If there is no sub-render list, the result is null. Otherwise the first sub-render
            // whose rectangle contains the point wins, so list order decides any overlap.
            var result = _cellMetaData.RenderResult.GetSubRenders()?.FirstOrDefault(it => it.DirtyRect.Contains(position));
            if (result != null)
            {
                return result;
            }
            return null;
        }

        public override HitTestResult HitTest(Point position)
        {
            // A point that lies inside the cell but outside every sub-render, such as the icon's
            // left spacing, gives None.
            var result = _cellMetaData.RenderResult.GetSubRenders()?.FirstOrDefault(it => it.DirtyRect.Contains(position));
            if (result != null)
            {
                return HitTestResult.InCell;
            }
            return HitTestResult.None;
        }

    }
}
