/*
 * Immutable result of a column hit test: the column index, its field, the field width and the kind
 * of mouse hit; Empty marks no hit with index -1.
 */
using Weldalio.Core;
using Weldalio.Interface;

namespace Weldalio.DataVisualization;

public readonly struct ColumnHitResult
{
    public static ColumnHitResult Empty => new ColumnHitResult(-1, null, 0, MouseSelectedType.None);
    public int ColumnIndex { get; }
    public Field Field { get; }
    public int FieldWidth { get; }
    public MouseSelectedType HitType { get; }

    public ColumnHitResult(int columnIndex, Field field, int fieldWidth, MouseSelectedType hitType)
    {
        this.ColumnIndex = columnIndex;
        this.Field = field;
        this.FieldWidth = fieldWidth;
        this.HitType = hitType;
    }
}
