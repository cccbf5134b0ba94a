using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The changes of the user's strategy picks that the views showing them follow (108's
    /// LocalStrategyGridWidget): the block chosen to be shown, and a block's securities.
    /// LocalStrategyManager raises both, with the block's id.
    /// </summary>
    public class LocalStrategyEvent
    {
        public static LocalStrategyEvent Instanse { get; } = new LocalStrategyEvent();

        public event Action<Guid> SelectedBlockChanged;

        public event Action<Guid> BlockSecuritiesChanged;

        internal void OnSelectedBlockChanged(Guid blockId)
        {
            SelectedBlockChanged?.Invoke(blockId);
        }

        internal void OnBlockSecuritiesChanged(Guid blockId)
        {
            BlockSecuritiesChanged?.Invoke(blockId);
        }
    }
}
