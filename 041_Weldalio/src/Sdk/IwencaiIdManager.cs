/*
 * Process-wide registry that hands out unique integer ids and maps ids to IwencaiField instances.
 * Every member takes the same static lock; because C# locks are re-entrant, CreateId(int) can call
 * exist, AddId and CreateId while already holding it.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk {
    public class IwencaiIdManager {
        public static int NowId = 2147418112;
        public static int stepId = 65536;
        public static List<int> ids = new List<int>();
        private static Dictionary<int, IwencaiField> iwencai_map = new Dictionary<int, IwencaiField>();
        private static object _sync = new object();

        /// <summary>
        /// Counts down from NowId in steps of stepId, skipping values already in ids. Example: the
        /// first call returns 2147418112 and leaves NowId at 2147352576. After 32767 decrements
        /// NowId reaches 0; from then on the loop is skipped and 0 is returned without being
        /// recorded.
        /// </summary>
        public static int CreateId() {
            lock (_sync) {
                while (NowId > 0) {
                    if (ids.IndexOf(NowId) == -1) {
                        var t = NowId;
                        ids.Add(NowId);
                        NowId -= stepId;
                        return t;
                    } else {
                        NowId -= stepId;
                    }
                }
                return NowId;
            }
        }

        /// <summary>
        /// Keeps a preferred id if it is free, otherwise falls back to a generated one. The check
        /// and the add run under one lock, so two callers cannot both claim the same id.
        /// </summary>
        public static int CreateId(int id) {
            lock (_sync) {
                if (exist(id)) {
                    return CreateId();
                }
                AddId(id);
                return id;
            }
        }

        public static void AddId(int id) {
            lock (_sync) {
                ids.Add(id);
            }
        }

        public static bool exist(int id) {
            lock (_sync) {
                if (ids.IndexOf(id) >= 0) {
                    return true;
                }
                return false;
            }
        }


        public static void BindIwencaiId(IwencaiField field) {
            lock (_sync) {
                iwencai_map[field.IwcId] = field;
            }
        }

        /// <summary>
        /// Returns null when no field has been bound to the id.
        /// </summary>
        public static IwencaiField GetIwencaiFieldById(int id) {
            IwencaiField field = null;
            lock (_sync) {
                if (iwencai_map.TryGetValue(id, out field))
                    return field;
            }
            return field;

        }
    }
}
