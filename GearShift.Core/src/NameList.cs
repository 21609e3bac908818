/*
 * A single pure function that drops null or empty names, keeps the first max survivors in their
 * original order and appends a count for the rest. The input list is not modified.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GearShift.Core {
    /// <summary>
    /// Joins a list of already-resolved display names into a compact, truncated summary.
    /// Non-empty names are kept, joined with ", " in original order, and capped at <paramref name="max"/> names — any remainder
    /// folds into a trailing " +&lt;n&gt;" count (n = total non-empty names minus kept). Returns <see cref="string.Empty"/> for an
    /// all-empty (or empty) input list. Throws for a null <paramref name="names"/> list or a <paramref name="max"/> below 1.
    /// </summary>
    public static class NameList {
        /// <summary>Default upper bound on how many names are shown before folding the remainder into a "+&lt;n&gt;" count.</summary>
        public const int DefaultMax = 3;

        public static string Format(IReadOnlyList<string> names, int max) {
            if (names == null) throw new ArgumentNullException("names");
            if (max < 1) throw new ArgumentOutOfRangeException("max");

            List<string> kept = new List<string>();
            for (int i = 0; i < names.Count; i++) {
                string name = names[i];
                // Empty names are dropped before counting, so they neither take one of the max
                // places nor add to the remainder.
                if (name != null && name.Length > 0) kept.Add(name);
            }
            if (kept.Count == 0) return string.Empty;

            // Example with max 3 and kept [A, B, C, D, E]: shown is 3, remainder is 2, and the
            // result is A, B, C +2. With kept [A, B] it is A, B with no suffix.
            int shown = Math.Min(kept.Count, max);
            int remainder = kept.Count - shown;

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < shown; i++) {
                if (i > 0) builder.Append(", ");
                builder.Append(kept[i]);
            }
            if (remainder > 0) {
                builder.Append(" +");
                // Invariant culture keeps the count free of culture-specific formatting.
                builder.Append(remainder.ToString(CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }
    }
}
