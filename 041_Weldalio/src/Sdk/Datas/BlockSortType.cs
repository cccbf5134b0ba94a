namespace Weldalio.Sdk.Datas
{
    /// <summary>
    /// What caused a block sort: a table sort or a sidebar jump.
    /// </summary>
    public enum BlockSortType
    {
        TableSort,
        SideBarJump,
        // The security grid's names: a table's sort, and a block's list from the HTTP block service.
        normal = TableSort,
        HttpBlock = 2,
    }
}
