using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// The exceptions that receivers threw while one message was cast.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(IReadOnlyList<Exception> exceptions)
        {
            Exceptions = exceptions;
        }

        public IReadOnlyList<Exception> Exceptions { get; }
    }

    /// <summary>
    /// Keeps the living plug-in instances by plug-in id (weakly, so a closed widget can be
    /// collected) and routes the messages they cast: to all, to one kind or to several kinds. Each
    /// receiver other than the sender becomes the message's TargetBusiness and gets it when the
    /// message's Condition accepts (a message without a condition goes to every receiver).
    /// </summary>
    public static class PluginsManagerCenter
    {
        private static readonly object SyncRoot = new object();

        public static Dictionary<string, List<WeakReference<IPluginBusiness>>> PluginBusinessesDic { get; } =
            new Dictionary<string, List<WeakReference<IPluginBusiness>>>();

        /// <summary>
        /// Raised after a cast in which receivers threw; the cast goes on to the other receivers.
        /// </summary>
        public static event Action<ErrorEventArgs> ExceptionEventHandler;

        public static void AddIPluginBusiness(IPluginBusiness business)
        {
            if (business?.Director == null)
            {
                return;
            }
            lock (SyncRoot)
            {
                if (!PluginBusinessesDic.TryGetValue(business.Director.PluginID, out var list))
                {
                    list = new List<WeakReference<IPluginBusiness>>();
                    PluginBusinessesDic[business.Director.PluginID] = list;
                }
                list.RemoveAll(weak => !weak.TryGetTarget(out var living) || ReferenceEquals(living, business));
                list.Add(new WeakReference<IPluginBusiness>(business));
            }
        }

        public static void RemoveIPluginBusiness(IPluginBusiness business)
        {
            if (business?.Director == null)
            {
                return;
            }
            lock (SyncRoot)
            {
                if (PluginBusinessesDic.TryGetValue(business.Director.PluginID, out var list))
                {
                    list.RemoveAll(weak => !weak.TryGetTarget(out var living) || ReferenceEquals(living, business));
                }
            }
        }

        public static void CastToAllBusinesses(PluginMessageArgs args)
        {
            Cast(LivingBusinesses(null), args);
        }

        public static void CastToSameTypeBusinesses(string pluginID, PluginMessageArgs args)
        {
            Cast(LivingBusinesses(new[] { pluginID }), args);
        }

        public static void CastToMultipleBusinesses(IEnumerable<string> pluginIDs, PluginMessageArgs args)
        {
            Cast(LivingBusinesses(pluginIDs), args);
        }

        /// <summary>
        /// The living instances of the given plug-in ids (all ids when null), dead references
        /// dropped on the way.
        /// </summary>
        private static List<IPluginBusiness> LivingBusinesses(IEnumerable<string> pluginIDs)
        {
            var result = new List<IPluginBusiness>();
            lock (SyncRoot)
            {
                var lists = pluginIDs == null
                    ? PluginBusinessesDic.Values.ToList()
                    : pluginIDs.Where(id => id != null && PluginBusinessesDic.ContainsKey(id)).Distinct().Select(id => PluginBusinessesDic[id]).ToList();
                foreach (var list in lists)
                {
                    list.RemoveAll(weak => !weak.TryGetTarget(out _));
                    foreach (var weak in list)
                    {
                        if (weak.TryGetTarget(out var business))
                        {
                            result.Add(business);
                        }
                    }
                }
            }
            return result;
        }

        private static void Cast(List<IPluginBusiness> receivers, PluginMessageArgs args)
        {
            if (args == null)
            {
                return;
            }
            List<Exception> exceptions = null;
            foreach (var receiver in receivers)
            {
                if (ReferenceEquals(receiver, args.SourceBusiness))
                {
                    continue;
                }
                try
                {
                    args.TargetBusiness = receiver;
                    if (args.Condition == null || args.Condition(args))
                    {
                        receiver.ReceviceMessage(args);
                    }
                }
                catch (Exception e)
                {
                    (exceptions ??= new List<Exception>()).Add(e);
                }
            }
            args.TargetBusiness = null;
            if (exceptions != null)
            {
                ExceptionEventHandler?.Invoke(new ErrorEventArgs(exceptions));
            }
        }
    }
}
