/*
 * Chooses which live inventory item should fill a slot for a remembered ItemRef. Pick drops null,
 * excluded-handle, wrong-identity and non-fitting snapshots, then keeps a running best by asking
 * IsBetter. IsBetter ranks through GetEquipRank and then a chain of tiebreaks. If each picked
 * handle is added to excludedHandles between calls, one item is never assigned to two slots.
 */
using System;
using System.Collections.Generic;

namespace GearShift.Core {
    /// <summary>
    /// Pure policy: given a live item inventory, a target slot, a wanted item, and a set of handles already claimed by other slots,
    /// picks the single best candidate or none. Prefers, in order: (1) already worn in the target slot, (2) not worn at
    /// all, (3) worn in some other slot. Ties within a rank break by usable over unusable, then highest durability, then lowest
    /// inventory position, then lowest handle for full determinism. An item whose <c>FitsSlotIds</c> lacks the target slot, or
    /// whose identity differs from the wanted one, never matches.
    /// </summary>
    public static class ItemMatcher {
        /// <summary>
        /// Reuse-preference ranking for a candidate relative to the target slot: a piece already worn in the target slot beats one not
        /// worn at all, which beats one worn in some other slot.
        /// </summary>
        private static int GetEquipRank(string equippedSlotId, string targetSlotId) {
            // A null EquippedSlotId means the item is not worn, so it ranks 1, between the target
            // slot (0) and any other slot (2). A null target never reaches this method because
            // Pick rejects it.
            if (equippedSlotId == null) return 1;
            return string.Equals(equippedSlotId, targetSlotId, StringComparison.Ordinal) ? 0 : 2;
        }

        /// <summary>
        /// Returns the best <see cref="ItemSnapshot"/> in <paramref name="inventory"/> that matches <paramref name="wanted"/> and
        /// <paramref name="slotId"/>, or <c>null</c> if there is none. Ranking as in <see cref="IsBetter"/>.
        /// </summary>
        public static ItemSnapshot Pick(IReadOnlyList<ItemSnapshot> inventory, string slotId, ItemRef wanted, ICollection<int> excludedHandles) {
            if (inventory == null) throw new ArgumentNullException("inventory");
            if (slotId == null) throw new ArgumentNullException("slotId");
            if (wanted == null) throw new ArgumentNullException("wanted");
            if (excludedHandles == null) throw new ArgumentNullException("excludedHandles");

            ItemSnapshot best = null;
            for (int i = 0, count = inventory.Count; i < count; i++) {
                ItemSnapshot candidate = inventory[i];
                if (candidate == null) continue;
                // Excluded handles are skipped before the identity comparison. The cost of
                // Contains depends on the collection the caller passes, for example a HashSet or a
                // List.
                if (excludedHandles.Contains(candidate.Handle)) continue;
                if (!candidate.Item.Equals(wanted)) continue;
                if (!candidate.Fits(slotId)) continue;

                // The first surviving candidate becomes best unconditionally. After that, a
                // candidate replaces it only when strictly better, so a complete tie keeps the
                // earlier one.
                if (best == null || IsBetter(candidate, best, slotId)) {
                    best = candidate;
                }
            }
            return best;
        }

        /// <summary>
        /// Whether <paramref name="candidate"/> ranks above <paramref name="currentBest"/> for a target slot: the equip-rank reuse
        /// preference first (worn in the target slot > not worn at all > worn in some other slot), then among equals
        /// usable over unusable, higher durability, lower inventory position, lower handle.
        /// </summary>
        private static bool IsBetter(ItemSnapshot candidate, ItemSnapshot currentBest, string targetSlotId) {
            int candidateRank = GetEquipRank(candidate.EquippedSlotId, targetSlotId);
            int currentBestRank = GetEquipRank(currentBest.EquippedSlotId, targetSlotId);
            // Example for target slot X: an item worn in X (rank 0, durability 10) beats an unworn
            // one (rank 1, durability 100). Durability only matters between equal ranks and equal
            // usability.
            if (candidateRank != currentBestRank) return candidateRank < currentBestRank;
            if (candidate.IsUsable != currentBest.IsUsable) return candidate.IsUsable;
            if (candidate.Durability != currentBest.Durability) return candidate.Durability > currentBest.Durability;
            // Position and then Handle give a fixed winner when everything else ties. Positions 3
            // and 5 pick 3, and equal positions fall to the lower handle.
            if (candidate.Position != currentBest.Position) return candidate.Position < currentBest.Position;
            return candidate.Handle < currentBest.Handle;
        }
    }
}
