namespace Weldalio.Sdk.Datas
{
    /// <summary>
    /// What caused a block sort: a table sort or a sidebar jump.
    /// </summary>
    public enum BlockSortType
    {
        TableSort,
        SideBarJump
    }
}
