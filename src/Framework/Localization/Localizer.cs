using System.Collections.Generic;

namespace TORSATRA.Framework.Localization
{
    /// <summary>
    /// Augments Microsoft's resource based localization by providing
    /// a 'late binding' localization based on a map of tokens.  This
    /// allows the Message Designer to be involved with the final
    /// formatting based on the current locale and domain.
    /// </summary>
    internal static class Localizer
    {
        #region Replacement Class Declaration

        /// <summary>
        /// A token and the text it stands for. The token is fixed once made, and only the value can
        /// change.
        /// </summary>
        public class Replacement
        {
            public Replacement(string token, string value)
            {
                this.token = token;
                this.value = value;
            }

            private string token = string.Empty;

            public string Token
            {
                get { return this.token; }
            }

            private string value = string.Empty;

            public string Value
            {
                get { return this.value; }
                set { this.value = value; }
            }
        }

        #endregion

        /// <summary>
        /// One static list is shared by all callers and is not locked. Lookups are linear.
        /// </summary>
        private static List<Replacement> replacements = new List<Replacement>();

        public static List<Replacement> Replacements
        {
            get { return Localizer.replacements; }
        }

        /// <summary>
        /// Clears the replacements collection.
        /// </summary>
        static public void Dispose()
        {
            Localizer.replacements.Clear();
        }

        /// <summary>
        /// Gets the current value of the replacement token.
        /// </summary>
        /// <param name="token">The replacement token to be changed.</param>
        /// <returns>
        /// Returns the replacement token's value.
        /// If the replacement token does not already exist, a new token-value
        /// pair will be added to the global Replacements collection, and
        /// an empty string "" will be returned.
        /// </returns>
        static public string GetReplacement(string token)
        {
            Replacement replacement = Localizer.Find(token);

            if (replacement == null)
            {
                // Asking for an unknown token registers it with an empty value, so later Replace
                // calls remove that token from text.
                replacement = new Replacement(token, string.Empty);
                Localizer.replacements.Add(replacement);

                return string.Empty;
            }

            return replacement.Value;
        }

        /// <summary>
        /// Sets the current value of the replacement token.
        /// </summary>
        /// <param name="token">The replacement token to be changed.</param>
        /// <param name="value">The new replacement token's value.</param>
        /// <remarks>If the replacement token does not already exist, a new token-value pair will be added to the global Replacements collection.</remarks>
        static public void SetReplacement(string token, string value)
        {
            Replacement replacement = Localizer.Find(token);

            if (replacement == null)
            {
                replacement = new Replacement(token, value);
                Localizer.replacements.Add(replacement);
            }
            else
            {
                replacement.Value = value;
            }
        }

        private static Replacement Find(string token)
        {
            foreach (Replacement replacement in Localizer.replacements)
            {
                if (replacement.Token == token)
                {
                    return replacement;
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces tokens with the corresponding token value in the localized text.
        /// </summary>
        /// <param name="text">The unlocalized text to be made into language-specific.</param>
        static public string Replace(string text)
        {
            // Replacements run only when the text contains "|". Tokens are expected to include
            // that character, and other text is left unscanned.
            if (text.Contains("|"))
            {
                foreach (Replacement replacement in Localizer.replacements)
                {
                    // Replacements apply in list order, so a value holding another token is
                    // expanded only if that token comes later in the list.
                    text = text.Replace(replacement.Token, replacement.Value);
                }
            }

            return text;
        }

        /// <summary>
        /// Localizes the specified text in accordance to the current language.
        /// </summary>
        /// <param name="text">The unlocalized text to be made into language-specific.</param>
        /// <param name="args">The argument(s) needed by the token-replaced and string.Format modifed language-specific text.</param>
        /// <returns>A language-specific version of the text.</returns>
        static public string Localize(string text, params object[] args)
        {
            //perform replacements first
            text = Localizer.Replace(text);

            //then format that text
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
