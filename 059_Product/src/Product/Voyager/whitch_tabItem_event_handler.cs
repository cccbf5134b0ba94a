/*
 * Declares the handler signature for events that carry whitch_tabItem_eventArgs.
 */
using Weldalio.Core;
using Newtonsoft.Json;

namespace Product.Voyager
{
    public delegate void whitch_tabItem_event_handler(object sender, whitch_tabItem_eventArgs args);
    
}
