using System;

namespace PrefabComponent.Plugin.Interface
{
    /// <summary>
    /// What a ready-made component's plug-in offers it for messages: casting to the plug-in's
    /// group, sub-group, kind or to all, its group numbers, and the messages it receives.
    /// </summary>
    public interface IPluginMessageCenter
    {
        void CastMessageToGroup(IPluginMessage message);

        void CastGlobalMessage(IPluginMessage message);

        void CastMessageToSameType(IPluginMessage message);

        void CastMessageToSubGroup(IPluginMessage message);

        int GetGroup();

        int GetSubGroup();

        event Action<IPluginMessage> MessageReceived;
    }
}
