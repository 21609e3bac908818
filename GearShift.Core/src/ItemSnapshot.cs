/*
 * Immutable per-item record that ItemMatcher filters and ranks and EquippedCapture reads. Identity
 * comes from Item, the live instance from Handle, and slot compatibility from Fits.
 */
using System;
using System.Collections.Generic;

namespace GearShift.Core {
    /// <summary>
    /// A captured view of one live inventory item, keyed by its runtime instance <see cref="Handle"/>.
    /// Carries everything the switch policy needs to pick and plan; <see cref="FitsSlotIds"/> lists every slot the item can be
    /// worn in.
    /// </summary>
    public sealed class ItemSnapshot {
        public ItemSnapshot(int handle, ItemRef item, float durability, int position, float equipDuration, bool isUsable, string equippedSlotId, IReadOnlyCollection<string> fitsSlotIds) {
            Handle = handle;
            // Item and FitsSlotIds are required because Pick dereferences Item and Fits iterates
            // the collection without null checks. EquippedSlotId may be null for an item that is
            // not worn.
            Item = item ?? throw new ArgumentNullException("item");
            Durability = durability;
            Position = position;
            EquipDuration = equipDuration;
            IsUsable = isUsable;
            EquippedSlotId = equippedSlotId;
            FitsSlotIds = fitsSlotIds ?? throw new ArgumentNullException("fitsSlotIds");
        }

        public int Handle { get; }
        public ItemRef Item { get; }
        public float Durability { get; }
        /// <summary>The item's position in its container — used as a stable tiebreak.</summary>
        public int Position { get; }
        /// <summary>Time needed to equip this item.</summary>
        public float EquipDuration { get; }
        public bool IsUsable { get; }
        public string EquippedSlotId { get; }
        public IReadOnlyCollection<string> FitsSlotIds { get; }

        /// <summary>
        /// Linear ordinal scan, so slot IDs must match case exactly. A null slot or an empty
        /// FitsSlotIds gives false, which makes ItemMatcher skip the item.
        /// </summary>
        public bool Fits(string slotId) {
            if (slotId == null) return false;
            foreach (string fitsSlotId in FitsSlotIds) {
                if (string.Equals(fitsSlotId, slotId, StringComparison.Ordinal)) return true;
            }
            return false;
        }
    }
}
