/*
 * Keeps one process-wide list of token-to-text pairs and substitutes them into strings.
 * SetReplacement and GetReplacement read and write that list through Find, and Replace applies
 * every pair in list order. Localize runs Replace first and only then applies string.Format, so
 * tokens are resolved before format items. Dispose empties the shared list.
 */
using System;
using System.Collections.Generic;

namespace TORSATRA.Framework.SDK.Localization
{
    /// <summary>
    /// Manages language agnostic token replacements for text strings.
    /// </summary>
    internal static class Localizer
    {
        /// <summary>
        /// Pairs a token with its text; the token is fixed at construction, while the value can be
        /// overwritten through SetReplacement.
        /// </summary>
        internal class Replacement
        {
            string token = string.Empty;
            string value = string.Empty;

            internal Replacement(string token, string value)
            {
                this.token = token;
                this.value = value;
            }

            internal string Token
            {
                get
                {
                    return token;
                }
            }

            internal string Value
            {
                get
                {
                    return value;
                }
                set
                {
                    this.value = value;
                }
            }
        }

        /// <summary>
        /// Shared by all callers; insertion order decides the order in which Replace applies
        /// tokens.
        /// </summary>
        static List<Replacement> replacements = new List<Replacement>();

        internal static List<Replacement> Replacements
        {
            get
            {
                return replacements;
            }
        }

        internal static void Dispose()
        {
            replacements.Clear();
        }

        /// <summary>
        /// Linear, case-sensitive scan returning the first entry whose token matches exactly, or
        /// null.
        /// </summary>
        private static Replacement Find(string token)
        {
            foreach (Replacement replacement in replacements)
            {
                if (replacement.Token == token)
                {
                    return replacement;
                }
            }
            return null;
        }

        internal static string GetReplacement(string token)
        {
            Replacement replacement = Find(token);

            // An unknown token is stored with an empty value, so merely reading it adds an entry
            // and later Replace calls strip that token from text.
            if (replacement == null)
            {
                replacement = new Replacement(token, string.Empty);
                replacements.Add(replacement);
                return string.Empty;
            }
            else
            {
                return replacement.Value;
            }

        }

        /// <summary>
        /// Updates the matching entry in place or appends one, so each token appears at most once.
        /// </summary>
        internal static void SetReplacement(string token, string value)
        {
            Replacement replacement = Find(token);

            if (replacement == null)
            {
                replacement = new Replacement(token, value);
                replacements.Add(replacement);
            }
            else
            {
                replacement.Value = value;
            }
        }

        /// <summary>
        /// Replaces language agnostic tokens within a text string.
        /// </summary>
        internal static string Replace(string text)
        {
            // Text without a pipe is returned untouched. Example: with ("|App|", "Planner"), "Open
            // |App|" becomes "Open Planner".
            if (text.Contains("|"))
            {
                // Replacements run one after another, so a value containing a token later in the
                // list gets that token substituted too.
                foreach (Replacement replacement in replacements)
                {
                    text = text.Replace(replacement.Token, replacement.Value);
                }
            }

            return text;
        }

        internal static string Localize(string text, params object[] args)
        {
            text = Replace(text);

            // Without args the text skips formatting, so literal braces survive; with args they
            // must form valid format items.
            if (args.Length > 0)
            {
                return string.Format(text, args);
            }
            else
            {
                return text;
            }
        }
    }
}
