/*
 * The single normalization path LoadoutSet uses for every name it stores. Names from creation,
 * renaming or SetSerializer loading all end up in the same shape.
 */
using System;
using System.Text;

namespace GearShift.Core {
    /// <summary>
    /// Normalizes a set's display name: strips control chars and '$', trims whitespace AFTER the strip (so
    /// stripping can never leave fresh leading/trailing spaces), and truncates to <see cref="MaxLength"/> chars —
    /// never orphaning a UTF-16 surrogate pair. A null normalizes to <see cref="string.Empty"/>.
    /// </summary>
    public static class SetNameRules {
        public const int MaxLength = 20;

        /// <summary>
        /// Steps, each reading the previous one's output: (1) drop every control char and every '$';
        /// (2) trim whitespace (whitespace-only input → empty); (3) truncate to MaxLength,
        /// backing off by one if the cut would split a surrogate pair, then trim trailing whitespace.
        /// </summary>
        public static string Normalize(string name) {
            if (name == null || name.Length == 0) return string.Empty;

            StringBuilder builder = new StringBuilder(name.Length);
            for (int i = 0; i < name.Length; i++) {
                char c = name[i];
                // Stripping happens before trimming. Example: space, tab, AB, dollar, space
                // becomes AB, because the tab and dollar vanish and the spaces are then trimmed.
                if (c == '$') continue;
                if (char.IsControl(c)) continue;
                builder.Append(c);
            }

            string stripped = builder.ToString();
            string trimmed = stripped.Trim();
            if (trimmed.Length <= MaxLength) return trimmed;

            int cut = MaxLength;
            // If the 20th char is a high surrogate, its low half would fall past the cut, so the
            // cut moves to 19 chars.
            if (char.IsHighSurrogate(trimmed[MaxLength - 1])) cut = MaxLength - 1;
            // TrimEnd removes the whitespace that a cut landing just after a space would otherwise
            // leave at the end.
            return trimmed.Substring(0, cut).TrimEnd();
        }
    }
}
