/*
 * The one syntax check for slot IDs, used by SetStore, SetSerializer and SlotRegistry.
 */
using System.Text.RegularExpressions;

namespace GearShift.Core {
    /// <summary>
    /// Validates dot-form slot IDs: charset ([A-Za-z0-9_-]+ across ≥2 dot-separated segments)
    /// and the 128-char cap. Prefix policy (vanilla.* reserved) lives in the registry, not here.
    /// </summary>
    public static class SlotIdRules {
        public const int MaxLength = 128;
        /// <summary>
        /// Example: head.helmet and mod_1.ring-2 match, while helmet, .head and head. fail. Using
        /// \z rather than $ also rejects a trailing newline.
        /// </summary>
        private static readonly Regex SlotIdRegex = new Regex(
            "^[A-Za-z0-9_-]+(\\.[A-Za-z0-9_-]+)+\\z",
            RegexOptions.Compiled);

        public static bool IsValid(string slotId) {
            if (slotId == null || slotId.Length == 0 || slotId.Length > MaxLength) {
                return false;
            }

            return SlotIdRegex.IsMatch(slotId);
        }
    }
}
