using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The signed-in user's files (paths relative to users\&lt;account&gt;\) changed in this run and
    /// waiting to be uploaded to the user's cloud storage. Callers queue a path with add_uploadfiles
    /// or with "uploadfiles += path": uploadfiles reads as the queued paths joined by ';', and a
    /// value set to it queues what was appended to that text.
    /// </summary>
    public class UsersDirectoryManager
    {
        public static readonly UsersDirectoryManager instance = new UsersDirectoryManager();

        private readonly List<string> _pending = new List<string>();

        public string uploadfiles
        {
            get
            {
                lock (_pending)
                {
                    return string.Join(";", _pending);
                }
            }
            set
            {
                var current = uploadfiles;
                var added = value != null && value.StartsWith(current) ? value.Substring(current.Length) : value;
                foreach (var path in (added ?? string.Empty).Split(';'))
                {
                    add_uploadfiles(path);
                }
            }
        }

        /// <summary>Queues one path; an empty path or one already queued is skipped.</summary>
        public void add_uploadfiles(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }
            lock (_pending)
            {
                if (!_pending.Contains(path))
                {
                    _pending.Add(path);
                }
            }
        }
    }
}
