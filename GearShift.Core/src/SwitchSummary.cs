/*
 * Turns a finished plan into problem lists for an on-screen notice by walking its slots in order
 * and sorting each problem outcome into a list. Slots with nothing wanted and outcomes that are
 * not problems are skipped.
 */
namespace GearShift.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Toast aggregates derived from a plan. Only problems are collected here.
    /// </summary>
    public sealed class SwitchSummary
    {
        private SwitchSummary(
            IReadOnlyList<ItemRef> missing,
            IReadOnlyList<ItemRef> broken,
            IReadOnlyList<ItemRef> refused,
            IReadOnlyList<string> doesNotFitSlotIds)
        {
            Missing = missing;
            Broken = broken;
            Refused = refused;
            DoesNotFitSlotIds = doesNotFitSlotIds;
            // DoesNotFit slots also add their token to Missing, so checking only these three lists
            // still counts them.
            HasProblems = missing.Count > 0 || broken.Count > 0 || refused.Count > 0;
        }

        /// <summary>Missing plus DoesNotFit tokens — neither could be worn.</summary>
        public IReadOnlyList<ItemRef> Missing { get; }

        /// <summary>Refused candidates that are broken (durability at or below 0).</summary>
        public IReadOnlyList<ItemRef> Broken { get; }

        /// <summary>Refused candidates that are not broken.</summary>
        public IReadOnlyList<ItemRef> Refused { get; }

        /// <summary>Slot ids of the DoesNotFit outcomes, in slot order.</summary>
        public IReadOnlyList<string> DoesNotFitSlotIds { get; }

        public bool HasProblems { get; }

        /// <summary>Derive the aggregates from a plan.</summary>
        public static SwitchSummary From(SwitchPlan plan)
        {
            if (plan == null) throw new ArgumentNullException(nameof(plan));

            var missing = new List<ItemRef>();
            var broken = new List<ItemRef>();
            var refused = new List<ItemRef>();
            var doesNotFit = new List<string>();

            IReadOnlyList<PlannedSlot> slots = plan.Slots;
            for (int i = 0; i < slots.Count; i++)
            {
                PlannedSlot slot = slots[i];
                // An empty slot can only be Untouched or Unequip, neither of which is a problem,
                // so it is skipped.
                if (slot.Wanted == null) continue;

                switch (slot.Outcome)
                {
                    case SlotOutcome.Missing:
                        missing.Add(slot.Wanted);
                        break;

                    // The token goes to Missing and the slot id is recorded as well, so the notice
                    // can name where it failed.
                    case SlotOutcome.DoesNotFit:
                        missing.Add(slot.Wanted);
                        doesNotFit.Add(slot.SlotId);
                        break;

                    case SlotOutcome.Refused:
                        // Splits on the chosen copy's durability: 0 counts as Broken and 0.5 as
                        // Refused; a null Item also lands in Refused.
                        if (slot.Item != null && slot.Item.Durability <= 0f) broken.Add(slot.Wanted);
                        else refused.Add(slot.Wanted);
                        break;
                }
            }

            return new SwitchSummary(missing, broken, refused, doesNotFit);
        }
    }
}
