// Stands in for Crosstales Bad Word Filter: BadWordManager.Contains checks a text against a small shipped
// word list, whole words only, ignoring case.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
    public static class BadWordManager
    {
        static readonly HashSet<string> words = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "arse", "ass", "asshole", "bastard", "bitch", "bollocks", "bullshit", "cock", "crap", "cunt", "damn",
            "dick", "dickhead", "fuck", "fucker", "fucking", "motherfucker", "piss", "prick", "pussy", "shit",
            "slut", "twat", "wanker", "whore"
        };

        public static bool Contains(string text)
        {
            return Regex.Matches(text, @"\p{L}+").Any(m => words.Contains(m.Value));
        }
    }
}
