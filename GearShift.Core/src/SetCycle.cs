/*
 * Stateless helper that decides the next set to switch to. It reads sets only through
 * LoadoutSet.HasEntryIn, so a set qualifies exactly when it remembers at least one currently
 * active slot.
 */
using System;
using System.Collections.Generic;

namespace GearShift.Core {
    /// <summary>
    /// Pure decision for cycling: picks which visible set switching moves to next from the current active index. Only the first
    /// <c>visibleCount</c> sets are candidates, clamped to the actual set count; a set qualifies only when it has an entry for at
    /// least one active slot. Stateless: the caller stores and feeds back the returned index.
    /// </summary>
    public static class SetCycle {
        /// <summary>
        /// Returns the position to switch to next, or <c>-1</c> when no candidate qualifies. With a valid
        /// <paramref name="activeIndex"/>, walks cyclically forward starting at <c>(activeIndex + 1) mod count</c> and wrapping
        /// (so the active set itself is checked last); otherwise scans from position 0. Null or empty <paramref name="sets"/>,
        /// a non-positive <paramref name="visibleCount"/>, or null/empty <paramref name="activeSlotIds"/> yield <c>-1</c>.
        /// </summary>
        public static int Next(IReadOnlyList<LoadoutSet> sets, int visibleCount, int activeIndex, IReadOnlyCollection<string> activeSlotIds) {
            if (sets == null || sets.Count == 0) return -1;
            if (visibleCount <= 0) return -1;
            if (activeSlotIds == null || activeSlotIds.Count == 0) return -1;

            // Sets beyond visibleCount are never returned. Example: with 5 sets and visibleCount
            // 3, only indexes 0 to 2 are considered, and an activeIndex of 4 counts as invalid.
            int total = Math.Min(visibleCount, sets.Count);
            if (total <= 0) return -1;

            if (activeIndex >= 0 && activeIndex < total) {
                for (int step = 1; step <= total; step++) {
                    // Example with total 3 and activeIndex 1: the steps visit 2, 0 and then 1, so
                    // the active set is returned only when it is the sole qualifying set.
                    int i = (activeIndex + step) % total;
                    if (sets[i].HasEntryIn(activeSlotIds)) return i;
                }
            } else {
                // With no valid current set, such as -1 after loading, the lowest qualifying index
                // wins.
                for (int i = 0; i < total; i++) {
                    if (sets[i].HasEntryIn(activeSlotIds)) return i;
                }
            }

            return -1;
        }
    }
}
