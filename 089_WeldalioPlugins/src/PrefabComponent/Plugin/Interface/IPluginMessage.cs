using System;

using Weldalio.Core;

namespace PrefabComponent.Plugin.Interface
{
    /// <summary>
    /// A message a ready-made component casts through its plug-in.
    /// </summary>
    public interface IPluginMessage
    {
    }

    /// <summary>
    /// A security cast to the group (or sub-group); IsNeedGloablPass also makes it the program's
    /// current security.
    /// </summary>
    public class CastSecurityMessage : IPluginMessage
    {
        public CastSecurityMessage(Security castSecurity)
        {
            CastSecurity = castSecurity;
        }

        public Security CastSecurity { get; }

        public bool IsNeedGloablPass { get; set; }
    }

    /// <summary>
    /// A date cast to the group, for components linked by date.
    /// </summary>
    public class CastDateMessage : IPluginMessage
    {
        public CastDateMessage(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; }
    }
}
