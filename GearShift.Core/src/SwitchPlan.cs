/*
 * Immutable result handed to the caller. The internal constructor stores its arguments as given,
 * so Slowest may be null and Slots is the same list instance that was passed in.
 */
using System.Collections.Generic;

namespace GearShift.Core {
    /// <summary>
    /// Resolved plan for one switch attempt: the per-target-slot entries (<see cref="Slots"/>), the kind of plan
    /// (<see cref="Kind"/>), and the slowest-to-equip item in the plan (<see cref="Slowest"/>), if any. The caller applies
    /// <see cref="Slots"/> in list order. Immutable once produced.
    /// </summary>
    public sealed class SwitchPlan {
        internal SwitchPlan(IReadOnlyList<PlannedSlot> slots, PlanKind kind, ItemSnapshot slowest) {
            Slots = slots;
            Kind = kind;
            Slowest = slowest;
        }

        public IReadOnlyList<PlannedSlot> Slots { get; }
        public PlanKind Kind { get; }
        public ItemSnapshot Slowest { get; }
    }
}
