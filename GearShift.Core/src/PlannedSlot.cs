/*
 * Immutable per-slot record pairing a slot ID with its SlotOutcome, the wanted ItemRef and the
 * chosen snapshot. The internal constructor checks none of these for null.
 */
namespace GearShift.Core {
    /// <summary>
    /// One target slot's plan entry within a <see cref="SwitchPlan"/>; the caller applies these in
    /// <see cref="SwitchPlan.Slots"/> list order.
    /// </summary>
    public sealed class PlannedSlot {
        internal PlannedSlot(string slotId, SlotOutcome outcome, ItemRef wanted, ItemSnapshot item) {
            SlotId = slotId;
            Outcome = outcome;
            Wanted = wanted;
            Item = item;
        }

        public string SlotId { get; }
        public SlotOutcome Outcome { get; }
        public ItemRef Wanted { get; }
        public ItemSnapshot Item { get; }
    }
}
