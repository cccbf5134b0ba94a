/*
 * Routes named events to handlers through one shared instance. An event must first be registered,
 * which creates an empty slot. Handlers are then chained onto that slot as a multicast delegate.
 * SendMessage runs the chain for the event named in its arguments on a thread-pool task and does
 * not wait for it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Product.B2B
{
    public class MessageCenter
    {
        #region private field
        /// <summary>
        /// Maps each event to its combined handler chain; a null value means the event is
        /// registered but has no handler yet.
        /// </summary>
        private Dictionary<MessageCenterEvent, EventHandler<MessageEventArgs>> EventHandlerList { get; } = new Dictionary<MessageCenterEvent, EventHandler<MessageEventArgs>>();

        private MessageCenter()
        {

        }
        #endregion

        #region static method
        public static MessageCenter Instance { get; } = new MessageCenter();
        #endregion

        #region public method
        public void RegistEvent(MessageCenterEvent name)
        {
            if (!EventHandlerList.ContainsKey(name))
            {
                EventHandlerList.Add(name, null);
            }
        }

        public void UnregistEvent(MessageCenterEvent name)
        {

        }

        /// <summary>
        /// Without force, an unregistered event is refused with false; with force, the slot is
        /// created on the spot. Adding to an existing chain appends, so the same handler added
        /// twice runs twice per message.
        /// </summary>
        public bool RegistHandler(MessageCenterEvent name, EventHandler<MessageEventArgs> handler, bool force = false)
        {
            if (!EventHandlerList.ContainsKey(name) && !force)
            {
                return false;
            }
            if (!EventHandlerList.ContainsKey(name) || EventHandlerList[name] == null)
            {
                EventHandlerList[name] = handler;
            }
            else
            {
                EventHandlerList[name] = Delegate.Combine(EventHandlerList[name], handler) as EventHandler<MessageEventArgs>;
            }
            return true;
        }

        public void UnregistHandler(string name, EventHandler handler)
        {

        }

        public void SendMessage(object sender, MessageEventArgs args)
        {
            EventHandler<MessageEventArgs> handler = null;
            // Sending an unregistered event throws, whereas a registered event with no handler is
            // a silent no-op.
            if (!EventHandlerList.TryGetValue(args.EventName, out handler))
            {
                throw new Exception("该事件没有注册,请检查." + args.EventName);
            }

            if (handler == null)
                return;

            // The chain is captured at this point, so handlers added after this call do not get
            // this message. SendMessage returns before any handler runs and never sees their
            // exceptions.
            _ = Task.Run(() =>
            {
                handler.Invoke(sender, args);
            });
        }

        #endregion
    }

    public class MessageEventArgs : EventArgs
    {
        #region Properties
        public MessageCenterEvent EventName { get; }
        public string EventPage { get; }
        public string EventItem { get; }
        public object Params { get; }
        #endregion

        #region Constructor
        public MessageEventArgs(MessageCenterEvent eventName, string eventPage, string eventItem, object args)
        {
            this.EventName = eventName;
            this.EventPage = eventPage;
            this.EventItem = eventItem;
            this.Params = args;
        }
        #endregion
    }
}
