using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk.StockWarn.UI.Presentation;

/// <summary>
/// The three pure search-match predicates (code / name / first-spell group match,
/// plain text substring match, and the all-letters check), independent of the UI.
/// </summary>
public static class WarnSearch
{
    /// <summary>True when <paramref name="s"/> is non-empty and every char is an ASCII
    /// letter.</summary>
    public static bool IsAllLetters(string s)
    {
        return !string.IsNullOrEmpty(s) &&
               s.All(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'));
    }

    /// <summary>First-letter + first-spell group match:
    /// empty keyword matches all; otherwise matches on code or name (substring), or — for an
    /// all-letter keyword — the concatenated name first-spell.</summary>
    public static bool GroupMatches(string keyword, string code, string name, IEnumerable<string> nameFirstSpell)
    {
        if (string.IsNullOrEmpty(keyword))
        {
            return true;
        }

        // Code and first-spell matches ignore case. The name match below uses the keyword as typed
        // and is case-sensitive.
        string k = keyword.ToLowerInvariant();
        if (!string.IsNullOrEmpty(code) && code.ToLowerInvariant().Contains(k))
        {
            return true;
        }

        if (!string.IsNullOrEmpty(name) && name.Contains(keyword))
        {
            return true;
        }

        // The first-spell parts are joined before matching, so a keyword can span several of them.
        if (IsAllLetters(keyword) && nameFirstSpell != null &&
            string.Concat(nameFirstSpell).ToLowerInvariant().Contains(k))
        {
            return true;
        }

        return false;
    }

    /// <summary>Plain text match: empty keyword matches all; otherwise matches when
    /// <paramref name="text"/> contains the keyword.</summary>
    public static bool TextMatches(string keyword, string text)
    {
        // This is a case-sensitive ordinal substring test.
        return string.IsNullOrEmpty(keyword) ||
               (!string.IsNullOrEmpty(text) && text.Contains(keyword));
    }
}
