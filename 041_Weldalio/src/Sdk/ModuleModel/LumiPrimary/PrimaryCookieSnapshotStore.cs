/*
 * Holds one account, session and cookie triple in memory behind a lock, together with a generation
 * counter that lets callers drop stale writes. A caller reads Generation before starting work and
 * passes it to Commit; Clear bumps the generation and wipes the triple, so a Commit carrying the
 * older number writes nothing. Read hands back the cookie only while the stored account and
 * session still match the caller's current identity.
 */
using System.Security.Cryptography;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.ModuleModel.LumiPrimary;

/// 资金闭环身份只保存在内存，清除后旧快照失效。
public sealed class PrimaryCookieSnapshotStore
{
    private readonly object gate = new();
    private long generation;
    private string account = "";
    private string session = "";
    private string value = "";

    public long Generation { get { lock (gate) return generation; } }

    public void Commit(string expectedAccount, string expectedSession, string cookieAccount, string cookie,
        string currentAccount, string currentSession, bool succeeded, long expectedGeneration)
    {
        // These identity checks run before taking the lock. The write is skipped unless the
        // request succeeded, the cookie and the expected identity are non-empty, and the cookie's
        // account and the current account and session all equal the expected ones.
        if (!succeeded || string.IsNullOrEmpty(cookie) || string.IsNullOrEmpty(expectedAccount)
            || string.IsNullOrEmpty(expectedSession) || expectedAccount != cookieAccount
            || expectedAccount != currentAccount || expectedSession != currentSession) return;
        lock (gate)
        {
            // Example: a caller reads Generation 3, Clear then runs and makes it 4, and a Commit
            // passing 3 returns here without writing.
            if (generation != expectedGeneration) return;
            account = expectedAccount; session = expectedSession; value = cookie;
        }
    }

    public string? Read(string expectedAccount, string currentAccount, string currentSession)
    {
        // An empty stored session never matches, so after Clear, or before any Commit, this
        // returns null even when the caller passes empty strings.
        lock (gate)
            return account == expectedAccount && account == currentAccount && session == currentSession
                && !string.IsNullOrEmpty(session) ? value : null;
    }

    public void Clear()
    {
        string previousAccount;
        string previousSession;
        bool hadCookie;
        long g;
        // The snapshot and the reset share one lock, so a concurrent Commit sees the new
        // generation. Logging happens after the lock is released.
        lock (gate)
        {
            previousAccount = account;
            previousSession = session;
            hadCookie = !string.IsNullOrEmpty(value);
            generation++;
            g = generation;
            account = ""; session = ""; value = "";
        }
        Logger.Info(
            $"[PrimaryCookieSnapshot] Clear (previousAccount={previousAccount}, previousSession={previousSession}, hadCookie={hadCookie}, generation={g})",
            true);
    }
}
