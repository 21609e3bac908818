/*
 * Builds a per-slot plan for switching to a set in ordered passes that share one array of mutable
 * slot records and one set of claimed inventory handles. The first pass claims wanted items
 * already worn in their own slot. The next picks a candidate for each remaining wanted slot,
 * marking it Equip, Refused, Missing or DoesNotFit. When a previous set is given, a further pass
 * marks its items in empty vanilla slots for unequipping. The outcomes then settle one plan kind,
 * unequips are dropped unless the kind is Switch, and the slowest touched item is recorded; each
 * pass sees only handles left unclaimed by earlier passes.
 */
namespace GearShift.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Pure decision engine: turns a target <see cref="LoadoutSet"/> plus the player's inventory
    /// snapshot into a <see cref="SwitchPlan"/>. Stateless and deterministic — same inputs, same plan.
    /// </summary>
    public static class SwitchPlanner
    {
        /// <summary>Plan switching to <paramref name="set"/> with no neighbour to step out of.</summary>
        public static SwitchPlan Plan(
            LoadoutSet set, IReadOnlyList<string> activeSlotIds, IReadOnlyList<ItemSnapshot> inventory)
        {
            // A null leaving set skips the unequip pass, so slots the new set leaves empty always
            // stay Untouched.
            return Plan(set, null, activeSlotIds, inventory);
        }

        /// <summary>
        /// Plan switching to <paramref name="set"/>, optionally stepping off the
        /// <paramref name="leaving"/> set. A slot the new set leaves empty is left untouched,
        /// unless the leaving set wore an item there, which is then unequipped.
        /// </summary>
        public static SwitchPlan Plan(
            LoadoutSet set,
            LoadoutSet leaving,
            IReadOnlyList<string> activeSlotIds,
            IReadOnlyList<ItemSnapshot> inventory)
        {
            if (set == null) throw new ArgumentNullException(nameof(set));
            if (activeSlotIds == null) throw new ArgumentNullException(nameof(activeSlotIds));
            if (inventory == null) throw new ArgumentNullException(nameof(inventory));

            int slotCount = activeSlotIds.Count;
            var slots = new PlannedSlotData[slotCount];
            // Handles of inventory copies already assigned to a slot; every pass skips them, so
            // one copy never serves two slots.
            var claimed = new HashSet<int>();

            for (int i = 0; i < slotCount; i++)
            {
                string slotId = activeSlotIds[i];
                ItemRef wanted = set.Get(slotId);
                // Slots the set does not mention get a null Wanted and start Untouched; later
                // passes test that null to tell empty slots from wanted ones.
                slots[i] = new PlannedSlotData(slotId, wanted);
            }

            // Already equipped takes priority over everything: claiming this copy keeps it from
            // being matched as Missing elsewhere and stops another inventory copy from being pulled
            // into this slot. It must also be worn in this very slot, not merely fit it.
            for (int i = 0; i < slotCount; i++)
            {
                PlannedSlotData slot = slots[i];
                if (slot.Wanted == null) continue;

                for (int j = 0, n = inventory.Count; j < n; j++)
                {
                    ItemSnapshot candidate = inventory[j];
                    if (candidate == null || claimed.Contains(candidate.Handle)) continue;
                    if (!candidate.Item.Equals(slot.Wanted)) continue;
                    // A copy that is not worn, or is worn in another slot, is not AlreadyWorn here
                    // and is left for the equip pass.
                    if (candidate.EquippedSlotId == null) continue;
                    if (!string.Equals(candidate.EquippedSlotId, slot.SlotId, StringComparison.Ordinal)) continue;
                    if (!candidate.Fits(slot.SlotId)) continue;

                    slot.Outcome = SlotOutcome.AlreadyWorn;
                    slot.Item = candidate;
                    claimed.Add(candidate.Handle);
                    break;
                }
            }

            // Everything else is an equip or a miss. Usability is evaluated on the chosen
            // candidate — never against the whole inventory.
            for (int i = 0; i < slotCount; i++)
            {
                PlannedSlotData slot = slots[i];
                // Skips empty slots and those already settled as AlreadyWorn by the first pass.
                if (slot.Wanted == null || slot.Outcome != SlotOutcome.Untouched) continue;

                ItemSnapshot candidate = ItemMatcher.Pick(inventory, slot.SlotId, slot.Wanted, claimed);
                if (candidate == null)
                {
                    // With no candidate, Item stays null; only the token in Wanted describes the
                    // problem.
                    slot.Outcome = DetermineMissingOrDoesNotFit(inventory, slot.SlotId, slot.Wanted);
                    slot.Item = null;
                    continue;
                }

                // An unusable candidate is recorded but not claimed, so the same copy stays
                // available to later slots.
                if (!candidate.IsUsable)
                {
                    slot.Outcome = SlotOutcome.Refused;
                    slot.Item = candidate;
                    continue;
                }

                slot.Outcome = SlotOutcome.Equip;
                slot.Item = candidate;
                claimed.Add(candidate.Handle);
            }

            // Empty vanilla slot: when a neighbour set is being left, the item it wore in
            // that slot is unequipped. Without a neighbour, empty slots stay untouched.
            if (leaving != null)
            {
                for (int i = 0; i < slotCount; i++)
                {
                    PlannedSlotData slot = slots[i];
                    // Only slots the new set leaves empty and whose id has the vanilla prefix are
                    // considered; other slots are never unequipped.
                    if (slot.Wanted != null) continue;
                    if (!slot.SlotId.StartsWith(VanillaSlotIds.ReservedPrefix, StringComparison.Ordinal)) continue;

                    ItemRef offSet = leaving.Get(slot.SlotId);
                    if (offSet == null) continue;

                    for (int j = 0, n = inventory.Count; j < n; j++)
                    {
                        ItemSnapshot candidate = inventory[j];
                        if (candidate == null || claimed.Contains(candidate.Handle)) continue;
                        // The copy must be worn in this exact slot and match what the leaving set
                        // put there, so a different item worn in that slot is left alone.
                        if (candidate.EquippedSlotId == null) continue;
                        if (!string.Equals(candidate.EquippedSlotId, slot.SlotId, StringComparison.Ordinal)) continue;
                        if (!candidate.Item.Equals(offSet)) continue;

                        slot.Outcome = SlotOutcome.Unequip;
                        slot.Item = candidate;
                        claimed.Add(candidate.Handle);
                        break;
                    }
                }
            }

            // Kind resolution: Switch > NothingToEquip > AlreadyEquipped > EmptySet.
            bool anyEquip = false;
            bool anyUnequip = false;
            bool anyMissing = false;
            bool anyWorn = false;
            for (int i = 0; i < slotCount; i++)
            {
                SlotOutcome outcome = slots[i].Outcome;
                if (outcome == SlotOutcome.Equip) anyEquip = true;
                else if (outcome == SlotOutcome.Unequip) anyUnequip = true;
                else if (outcome == SlotOutcome.Missing || outcome == SlotOutcome.Refused ||
                         outcome == SlotOutcome.DoesNotFit) anyMissing = true;
                else if (outcome == SlotOutcome.AlreadyWorn) anyWorn = true;
            }

            PlanKind kind;
            // Unequips make a Switch only together with something already worn. For example, one
            // Unequip plus one Missing and nothing worn gives NothingToEquip, and one Unequip
            // alone gives EmptySet.
            if (anyEquip || (anyUnequip && anyWorn)) kind = PlanKind.Switch;
            else if (anyMissing) kind = PlanKind.NothingToEquip;
            else if (anyWorn) kind = PlanKind.AlreadyEquipped;
            else kind = PlanKind.EmptySet;

            // On a no-op (NothingToEquip / AlreadyEquipped / EmptySet) nothing is unequipped:
            // slots keep what they have on.
            if (kind != PlanKind.Switch)
            {
                for (int i = 0; i < slotCount; i++)
                {
                    // Reverting to Untouched with a null Item keeps every non-switch plan from
                    // removing anything.
                    if (slots[i].Outcome == SlotOutcome.Unequip)
                    {
                        slots[i].Outcome = SlotOutcome.Untouched;
                        slots[i].Item = null;
                    }
                }
            }

            var plannedSlots = new List<PlannedSlot>(slotCount);
            ItemSnapshot slowest = null;
            for (int i = 0; i < slotCount; i++)
            {
                PlannedSlotData slot = slots[i];
                plannedSlots.Add(new PlannedSlot(slot.SlotId, slot.Outcome, slot.Wanted, slot.Item));

                // Only Switch plans get a slowest item, and only Equip or Unequip slots are timed,
                // so for other kinds the slowest item stays null.
                if (kind != PlanKind.Switch) continue;
                if (slot.Outcome != SlotOutcome.Equip && slot.Outcome != SlotOutcome.Unequip) continue;
                if (slot.Item == null) continue;

                // Strictly longer than the best so far, so a tie keeps the FIRST touched slot
                // in set iteration order and the pick is deterministic.
                if (slowest == null || slot.Item.EquipDuration > slowest.EquipDuration)
                {
                    slowest = slot.Item;
                }
            }

            return new SwitchPlan(plannedSlots, kind, slowest);
        }

        /// <summary>
        /// A wanted item with no usable match is either Missing (nothing of that token exists in the
        /// inventory) or DoesNotFit (copies exist, but none may be worn in this slot).
        /// </summary>
        private static SlotOutcome DetermineMissingOrDoesNotFit(
            IReadOnlyList<ItemSnapshot> inventory, string slotId, ItemRef wanted)
        {
            // Scans every copy of the token, claimed or not and usable or not, and stops at the
            // first one that fits this slot.
            bool hasToken = false;
            bool fitsSomewhere = false;

            for (int i = 0, n = inventory.Count; i < n; i++)
            {
                ItemSnapshot candidate = inventory[i];
                if (candidate == null) continue;
                if (!candidate.Item.Equals(wanted)) continue;

                hasToken = true;
                if (candidate.Fits(slotId)) { fitsSomewhere = true; break; }
            }

            // Copies exist but none fits gives DoesNotFit. If no copy exists, or one fits but was
            // not picked (for instance because another slot claimed it), the result is Missing.
            if (hasToken && !fitsSomewhere) return SlotOutcome.DoesNotFit;
            return SlotOutcome.Missing;
        }

        /// <summary>
        /// Mutable working record per slot; the passes rewrite Outcome and Item, and the final loop
        /// copies each into a PlannedSlot.
        /// </summary>
        private sealed class PlannedSlotData
        {
            public PlannedSlotData(string slotId, ItemRef wanted)
            {
                SlotId = slotId;
                Wanted = wanted;
                Outcome = SlotOutcome.Untouched;
                Item = null;
            }

            public string SlotId { get; }

            public ItemRef Wanted { get; }

            public SlotOutcome Outcome { get; set; }

            public ItemSnapshot Item { get; set; }
        }
    }
}
