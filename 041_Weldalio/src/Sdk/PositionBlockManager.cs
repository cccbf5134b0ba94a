/*
 * Saves and reads a grid of position slots through ConfigAccessor. One model maps each slot index
 * to a block by id and name, and a second model maps each slot index to a brush key; both models
 * also carry a column count and a row count. The two Create methods rebuild a whole model from a
 * dictionary, store it, and then register the matching XML file with UsersDirectoryManager for
 * upload. The getters turn the stored models back into dictionaries or numbers. Every method
 * catches all exceptions: writers return without registering the file, and readers return what
 * they have built so far, or -1.
 */
using System;
using System.Collections.Generic;
using Flight.Base;
using Weldalio.Core;
using Weldalio.Sdk.Internals;
using Weldalio.UI;
using static Jalsavan.Sdk.AppService;

namespace Weldalio.Sdk;

public class PositionBlockManager
{

    /// <summary>
    /// Replaces the stored block layout with one built from col, Row and positionBlock. Upload
    /// registration at the end runs only when building and storing the model did not throw.
    /// </summary>
    public static void CreatePositionXml(int Row, int col, Dictionary<int, Block> positionBlock)
    {
        try
        {
            var model = new PositionBlockModel
            {
                PositionColRow = new PositionBlockColRow
                {
                    Col = col,
                    Row = Row,
                    PositionIndices = new List<PositionBlockPositionIndex>()
                }
            };

            // A null dictionary still stores the grid size, with an empty index list.
            if (positionBlock != null)
            {
                foreach (var item in positionBlock)
                {
                    // The dictionary key becomes the slot index; only the block's id and name are
                    // kept.
                    model.PositionColRow.PositionIndices.Add(new PositionBlockPositionIndex
                    {
                        Index = item.Key,
                        Id = item.Value.id,
                        Name = item.Value.name
                    });
                }
            }

            ConfigAccessor.Set(model);
        }
        catch (Exception)
        {
            // Returning here skips the upload registration below, so a save that failed is not
            // queued.
            return;
        }
        UsersDirectoryManager.instance.add_uploadfiles("PositionBlock\\PositionBlock.xml");
    }

    /// <summary>
    /// Same flow as CreatePositionXml, but for the color model, which is stored apart from the
    /// block model and uploaded under its own file name.
    /// </summary>
    public static void CreatePositionColorXml(int Row, int col, Dictionary<int, string> positionColor)
    {
        try
        {
            var model = new FuturesPositionColorModel
            {
                PositionColRow = new PositionColRow
                {
                    Col = col,
                    Row = Row,
                    PositionIndexes = new List<PositionIndex>()
                }
            };

            if (positionColor != null)
            {
                foreach (var item in positionColor)
                {
                    // A null value is stored as an empty string rather than as null.
                    model.PositionColRow.PositionIndexes.Add(new PositionIndex
                    {
                        Index = item.Key,
                        BrushKey = item.Value?.ToString() ?? string.Empty
                    });
                }
            }

            ConfigAccessor.Set(model);
        }
        catch (Exception)
        {
            return;
        }
        UsersDirectoryManager.instance.add_uploadfiles("PositionBlock\\FuturePositionColor.xml");
    }

    /// <summary>
    /// Rebuilds index-to-Block pairs from the stored model. A missing model or a missing column/row
    /// node gives an empty dictionary. If an index repeats, the later entry overwrites the earlier
    /// one.
    /// </summary>
    public static Dictionary<int, Block> GetPositionBlock()
    {
        Dictionary<int, Block> dictList = new Dictionary<int, Block>();
        try
        {
            PositionBlockModel obj = ConfigAccessor.Get<PositionBlockModel>();
            if (obj?.PositionColRow == null)
                return dictList;

            foreach (var index in obj.PositionColRow.PositionIndices)
            {
                dictList[index.Index] = new Block(index.Id, index.Name);
            }
        }
        catch (Exception)
        {
            // On an exception partway through the loop, the entries collected before the failure
            // are returned.
            return dictList;
        }
        return dictList;
    }

    /// <summary>
    /// Reads the slot-to-brush map back, with the same empty-result and overwrite rules as
    /// GetPositionBlock.
    /// </summary>
    public static Dictionary<int, string> GetPositionColor()
    {
        Dictionary<int, string> dictList = new Dictionary<int, string>();
        try
        {
            FuturesPositionColorModel obj = ConfigAccessor.Get<FuturesPositionColorModel>();
            if (obj?.PositionColRow == null)
                return dictList;

            foreach (var item in obj.PositionColRow.PositionIndexes)
            {
                var brush = item.BrushKey;
                // Only non-empty keys that Theme.Brushes resolves to null are replaced with F1. An
                // empty key passes through unchanged.
                if (!string.IsNullOrEmpty(brush) && Theme.Brushes[brush] == null)
                {
                    // 非法颜色默认颜色F1
                    brush = BrushKeys.F1;
                }
                dictList[item.Index] = brush;
            }
        }
        catch (Exception)
        {
            return dictList;
        }
        return dictList;
    }

    /// <summary>
    /// Reads only the block model, not the color model. Only the exact, case-sensitive strings
    /// "Col" and "Row" select a value. Any other string, a missing model or an exception gives -1.
    /// </summary>
    public static int GetPositionColOrRow(string ColOrRow)
    {
        try
        {
            PositionBlockModel obj = ConfigAccessor.Get<PositionBlockModel>();
            if (obj?.PositionColRow == null)
                return -1;

            if (ColOrRow == "Col")
                return obj.PositionColRow.Col;
            else if (ColOrRow == "Row")
                return obj.PositionColRow.Row;
            else
                return -1;
        }
        catch (Exception)
        {
            return -1;
        }
    }
}
