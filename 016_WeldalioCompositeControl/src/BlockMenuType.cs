namespace Weldalio.CompositeControl
{
    /// <summary>
    /// 板块菜单类型
    /// </summary>
    public enum BlockMenuType
    {
        /// <summary>
        /// Kinds of block menu.
        /// </summary>
        Region,
        Industry,
        Idea,
        // The star-sky widget's name for the concept blocks (概念): Idea's.
        Concept = Idea
    }
}
