using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The changes of the user's strategy picks that the views showing them follow (108's
    /// LocalStrategyGridWidget, LocalStrategyHelperBarWidget): the block chosen to be shown, a block's
    /// securities, a group's or block's name (or expansion), and the groups whose blocks were added,
    /// removed or moved (a group added, removed or moved among the groups counts too).
    /// LocalStrategyManager raises them, with the ids.
    /// </summary>
    public class LocalStrategyEvent
    {
        public static LocalStrategyEvent Instanse { get; } = new LocalStrategyEvent();

        public event Action<Guid> SelectedBlockChanged;

        public event Action<Guid> BlockSecuritiesChanged;

        public event LocalStrategyGroupInfoChangedDelegate GroupInfoChanged;

        public event LocalStrategyBlockInfoChangedDelegate BlockInfoChanged;

        public event LocalStrategyBlockItemsChangedDelegate BlockItemsChanged;

        internal void OnSelectedBlockChanged(Guid blockId)
        {
            SelectedBlockChanged?.Invoke(blockId);
        }

        internal void OnBlockSecuritiesChanged(Guid blockId)
        {
            BlockSecuritiesChanged?.Invoke(blockId);
        }

        internal void OnGroupInfoChanged(Guid groupId)
        {
            GroupInfoChanged?.Invoke(groupId);
        }

        internal void OnBlockInfoChanged(Guid blockId)
        {
            BlockInfoChanged?.Invoke(blockId);
        }

        internal void OnBlockItemsChanged(params Guid[] groupIds)
        {
            BlockItemsChanged?.Invoke(groupIds);
        }
    }
}
