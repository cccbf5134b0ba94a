/*
 * Tracks open MCP sessions in a thread-safe dictionary that maps each session id to its creation
 * time in UTC. The HTTP server creates a session on initialize, checks it on later requests and
 * removes it on DELETE.
 */
using System;
using System.Collections.Concurrent;

namespace Weldalio.Sdk.McpServer.Server
{
    public class SessionManager
    {
        private readonly ConcurrentDictionary<string, DateTime> _sessions = new ConcurrentDictionary<string, DateTime>();

        public string CreateSession()
        {
            // Each id is a new GUID string, so ids do not collide in practice.
            var id = Guid.NewGuid().ToString();
            _sessions[id] = DateTime.UtcNow;
            return id;
        }

        public bool ValidateSession(string sessionId)
        {
            // Null and empty ids are rejected before the lookup, since the dictionary does not
            // accept a null key.
            return !string.IsNullOrEmpty(sessionId) && _sessions.ContainsKey(sessionId);
        }

        public void RemoveSession(string sessionId)
        {
            _sessions.TryRemove(sessionId, out _);
        }

        public int ActiveCount => _sessions.Count;
    }
}
