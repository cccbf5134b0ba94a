/*
 * Empty type used as the secure-settings argument of this plugin's options.
 */
using System.Xml.Serialization;

namespace Weldalio.Plugins.Plugins.IndustryCardMTPlugin
{
    public class IndustryCardMTSecureSettings
    {

    }
}
