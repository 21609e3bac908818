/*
 * Writes the items the player is currently wearing into one stored set. After checking the store
 * and index, it empties that set's active slots through SetStore.ClearSet. It then refills each
 * slot from the first inventory snapshot worn there, going through SetStore.SetEntry so its
 * read-only and slot-ID checks still apply.
 */
using System;
using System.Collections.Generic;

namespace GearShift.Core {
    /// <summary>
    /// UI-integration helper that snapshots the player's currently-worn items into a <see cref="LoadoutSet"/>.
    /// Core stays UI-agnostic: the integration layer resolves the worn items into <see cref="ItemSnapshot"/>s and hands the
    /// equipped inventory snapshot here.
    /// </summary>
    public static class EquippedCapture {
        /// <summary>
        /// Replaces <paramref name="index"/>'s entries for <paramref name="activeSlotIds"/> with the actually-worn items:
        /// calls <see cref="SetStore.ClearSet"/> over the active slot IDs, then, for each active slot ID in order, finds the first
        /// <see cref="ItemSnapshot"/> whose <see cref="ItemSnapshot.EquippedSlotId"/> equals it (skipping any <c>null</c> input entries) and
        /// stores it keyed by that slot ID via <see cref="SetStore.SetEntry"/>, skipping slots with no matching entry. Capturing from an
        /// empty list (nothing worn) yields no entries for the active slots.
        /// Returns the number of entries captured, or <c>-1</c> when <paramref name="store"/> is read-only or
        /// <paramref name="index"/> is out of range.
        /// </summary>
        public static int Capture(SetStore store, int index, IReadOnlyList<string> activeSlotIds, IReadOnlyList<ItemSnapshot> inventory) {
            if (store == null) throw new ArgumentNullException("store");
            if (activeSlotIds == null) throw new ArgumentNullException("activeSlotIds");
            if (inventory == null) throw new ArgumentNullException("inventory");
            // Null arguments throw, but a read-only store or a bad index is a soft failure, so
            // callers can tell the two apart. The check also stops ClearSet from running where
            // SetEntry would refuse every write.
            if (store.IsReadOnly || index < 0 || index >= store.Sets.Count) return -1;

            // Clearing first means a slot that held an item earlier but is empty now ends with no
            // entry instead of a stale one. Slots outside activeSlotIds keep their entries.
            store.ClearSet(index, activeSlotIds);

            int captured = 0;
            for (int i = 0; i < activeSlotIds.Count; i++) {
                string slotId = activeSlotIds[i];
                if (slotId == null) continue;

                for (int j = 0; j < inventory.Count; j++) {
                    ItemSnapshot snapshot = inventory[j];
                    if (snapshot == null) continue;
                    if (!string.Equals(snapshot.EquippedSlotId, slotId, StringComparison.Ordinal)) continue;

                    // SetEntry returns false for a slot ID that fails SlotIdRules, so that slot
                    // stays empty and is not counted. Example: active slots [a.b, bad] with items
                    // worn in both return 1.
                    if (!store.SetEntry(index, slotId, snapshot.Item)) break;
                    captured++;
                    break;
                }
            }
            return captured;
        }
    }
}
