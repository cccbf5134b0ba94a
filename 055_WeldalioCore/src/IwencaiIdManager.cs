/*
 * Keeps a process-wide registry of question-field ids: a list of ids already taken and a map from
 * id to the field last bound to it, all guarded by one lock. CreateId hands out unused ids
 * counting down from NowId, CreateId(int) keeps a requested id when it is free, and IwencaiField's
 * IwcId setter feeds AddId and BindIwencaiId.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Core
{
    public class IwencaiIdManager
    {
        static readonly System.Object s_evtLock = new System.Object();
        static Dictionary<int,Weldalio.Core.IwencaiField> map = new Dictionary<int,IwencaiField>();

        public static int NowId = 0x7fff0000;
        public static int stepId = 0x00010000;
        public static List<int> ids = new List<int>();

        /// <summary>
        /// Steps NowId down by stepId until it finds an id not yet in the list; the first call
        /// returns 0x7fff0000 and leaves NowId at 0x7ffe0000. Once NowId is no longer positive, the
        /// loop ends and that value is returned without being registered.
        /// </summary>
        public static int CreateId()
        {
            lock (s_evtLock)
            {
                while (NowId > 0)
                {
                    if (ids.IndexOf(NowId)==-1)
                    {
                        int id = NowId;
                        ids.Add( NowId);
                        NowId -= stepId;

                        return id;
                    }
                    NowId -= stepId;
                }
                return NowId;
            }
        }

        public static int CreateId(int id)
        {
            lock (s_evtLock)
            {
                // exist and AddId take the same lock again, which C#'s re-entrant lock allows on
                // the same thread.
                if (exist(id))
                {
                    return CreateId();
                }
                AddId(id);
                return id;
            }
        }

        public static void AddId(int id)
        {
            lock (s_evtLock)
            {
                ids.Add(id);
            }
        }

        public static bool exist(int id)
        {
            lock (s_evtLock)
            {
                if (ids.IndexOf(id) >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public static void BindIwencaiId(Weldalio.Core.IwencaiField field)
        {
             lock (s_evtLock)
             {
                 map[field.IwcId] = field;
             }
        }

        /// <summary>
        /// Returns null when nothing is bound to id.
        /// </summary>
        public static IwencaiField GetIwencaiFieldById(int id)
        {
            IwencaiField iwcField = null;
            lock (s_evtLock)
            {
                if (map.TryGetValue(id, out iwcField))
                {
                    return iwcField;
                }
            }
            return iwcField;
        }
    }
}
