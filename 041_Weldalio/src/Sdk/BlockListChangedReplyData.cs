namespace Weldalio.Sdk
{
    /// <summary>
    /// A change of the user's block list: which block and what happened to it.
    /// </summary>
    public class BlockListChangedReplyData : ReplyData
    {
        public int id;

        public BlockListChangedAction Action = BlockListChangedAction.Update;
    }
}
