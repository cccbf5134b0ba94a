/*
 * Identifies a table grid by board type and header group ID. Two identities are equal when both of
 * these match, and the board name is ignored.
 */
using Weldalio.Core;

namespace Weldalio.Table;

public class TableGridIdentity
{
    public int BoardType { get; set; }

    public string BoardTypeName { get; set; }
    /// <summary>
    /// 表格中的数据全局都是唯一的，不依赖于请求的序列号
    /// </summary>

    public string HeadGroupUniqueID { get; set; } = string.Empty;

    public static TableGridIdentity CreateGridIdentity(string name, int type, string id)
    {
        return new TableGridIdentity
        {
            BoardTypeName = name,
            BoardType = type,
            HeadGroupUniqueID = id,
        };
    }

    public override bool Equals(object obj)
    {
        TableGridIdentity grid = obj as TableGridIdentity;
        // Casting to object makes the null test skip the overloaded ==, which calls Equals and
        // would recurse.
        return (object)grid != null && this.BoardType == grid.BoardType && this.HeadGroupUniqueID == grid.HeadGroupUniqueID;
    }

    public override int GetHashCode()
    {
        // Hashing on BoardType alone stays consistent with Equals, since equal identities share a
        // board type.
        return BoardType.GetHashCode();
    }

    public static bool operator ==(TableGridIdentity left, TableGridIdentity right) => left is null ? right is null : left.Equals(right);
    public static bool operator !=(TableGridIdentity left, TableGridIdentity right) => !(left == right);
}
