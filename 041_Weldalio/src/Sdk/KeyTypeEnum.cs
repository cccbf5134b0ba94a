/*
 * Keyboard action choices, plus the categories that key bindings are grouped under.
 */
namespace Weldalio.Sdk
{
    public enum KeyBoardAction
    {
        None,
        GotoF10
    }

    public enum KeyTypeEnum
    {
        Common,
        Quote,
        Trade,
        UnGlobalKey,
        DrawLine,
        Chart
    }
}
