/*
 * Stores notifications grouped by an integer type. It supports per-type lookup, counting and
 * removal, removal of single items or of everything, and checks for any message or for a repeated
 * message within a type.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface INotifManager
    {
        List<GroupNotifyData> ListDataList { get; set; }

        List<NotifyData> GetDataList(int type);

        int GetCount(int type);

        void SaveItemData(NotifyData data);

        void RemoveGroup(int type);

        void RemoveAll();

        void RemoveItemData(NotifyData data);

        bool HasMessage();

        bool IsExist(string message, int type);
    }
}
