/*
 * Tests of the switch planner: the kind each outcome leads to, when a piece of the set being left
 * is taken off, that one copy fills one slot, and which item counts as the slowest.
 */
using System.Collections.Generic;
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class SwitchPlannerTests {
        private const string H = VanillaSlotIds.Helmet;
        private const string C = VanillaSlotIds.Chest;
        private const string R = "mod.ring";
        private static readonly string[] Active = { H, C, R };
        private static readonly ItemRef Helm = Snap.Ref("Helm");
        private static readonly ItemRef OldHelm = Snap.Ref("OldHelm");
        private static readonly ItemRef Chest = Snap.Ref("Chest");
        private static readonly ItemRef Ring = Snap.Ref("Ring");

        public static IEnumerable<object[]> SingleSlotCases() {
            // The set's only entry is in a slot that is not active.
            yield return Row("mod.hidden", SlotOutcome.Untouched, PlanKind.EmptySet, Snap.Of(1, Helm, "mod.hidden"));
            yield return Row(H, SlotOutcome.AlreadyWorn, PlanKind.AlreadyEquipped, Snap.Of(1, Helm, H, worn: H));
            yield return Row(H, SlotOutcome.Missing, PlanKind.NothingToEquip);
            yield return Row(H, SlotOutcome.Refused, PlanKind.NothingToEquip, Snap.Of(1, Helm, H, usable: false));
            yield return Row(H, SlotOutcome.DoesNotFit, PlanKind.NothingToEquip, Snap.Of(1, Helm, C));
            yield return Row(H, SlotOutcome.Equip, PlanKind.Switch, Snap.Of(1, Helm, H));
        }

        [Theory]
        [MemberData(nameof(SingleSlotCases))]
        public void OneEntrySettlesOutcomeAndKind(string slotId, SlotOutcome outcome, PlanKind kind, ItemSnapshot[] inventory) {
            SwitchPlan plan = SwitchPlanner.Plan(Snap.Set((slotId, Helm)), Active, inventory);

            Assert.Equal(kind, plan.Kind);
            Assert.Equal(outcome, plan.Slots[0].Outcome);
            bool hasCopy = outcome == SlotOutcome.AlreadyWorn || outcome == SlotOutcome.Refused || outcome == SlotOutcome.Equip;
            Assert.Same(hasCopy ? inventory[0] : null, plan.Slots[0].Item);
            // Only a Switch moves anything, so only it has an item to wait for.
            Assert.Same(kind == PlanKind.Switch ? inventory[0] : null, plan.Slowest);
        }

        public static IEnumerable<object[]> LeavingCases() {
            yield return new object[] { Snap.Of(3, Chest, C), PlanKind.Switch };
            yield return new object[] { Snap.Of(3, Chest, C, worn: C), PlanKind.Switch };
            yield return new object[] { Snap.Of(3, Chest, "mod.other"), PlanKind.NothingToEquip };
            // A null copy stands for a new set that wants nothing at all.
            yield return new object[] { null, PlanKind.EmptySet };
        }

        [Theory]
        [MemberData(nameof(LeavingCases))]
        public void EmptiedVanillaSlotIsUnequippedOnlyInASwitch(ItemSnapshot chestCopy, PlanKind kind) {
            LoadoutSet set = chestCopy == null ? Snap.Set() : Snap.Set((C, Chest));
            LoadoutSet leaving = Snap.Set((H, OldHelm), (R, Ring));
            ItemSnapshot oldHelm = Snap.Of(1, OldHelm, H, worn: H, duration: 5f);
            var inventory = new List<ItemSnapshot> { oldHelm, Snap.Of(2, Ring, R, worn: R) };
            if (chestCopy != null) inventory.Add(chestCopy);

            SwitchPlan plan = SwitchPlanner.Plan(set, leaving, Active, inventory);

            bool isSwitch = kind == PlanKind.Switch;
            Assert.Equal(kind, plan.Kind);
            Assert.Equal(isSwitch ? SlotOutcome.Unequip : SlotOutcome.Untouched, plan.Slots[0].Outcome);
            Assert.Same(isSwitch ? oldHelm : null, plan.Slots[0].Item);
            // Taking something off is timed like putting something on.
            Assert.Same(isSwitch ? oldHelm : null, plan.Slowest);
            // Slots added by other mods are never emptied.
            Assert.Equal(SlotOutcome.Untouched, plan.Slots[2].Outcome);
        }

        [Fact]
        public void OnlyAnEmptiedSlotLosesOnlyTheLeavingSetsPiece() {
            LoadoutSet set = Snap.Set((H, Helm));
            LoadoutSet leaving = Snap.Set((H, OldHelm), (C, Chest));
            ItemSnapshot helm = Snap.Of(2, Helm, H);
            var inventory = new[] {
                Snap.Of(1, OldHelm, H, worn: H),
                helm,
                // Worn in the emptied chest slot, but not what the leaving set put there.
                Snap.Of(3, Snap.Ref("Chest", quality: 2), C, worn: C),
            };

            SwitchPlan plan = SwitchPlanner.Plan(set, leaving, Active, inventory);

            Assert.Equal(PlanKind.Switch, plan.Kind);
            Assert.Equal(SlotOutcome.Equip, plan.Slots[0].Outcome);
            Assert.Same(helm, plan.Slots[0].Item);
            Assert.Equal(SlotOutcome.Untouched, plan.Slots[1].Outcome);
        }

        [Theory]
        // An unworn copy goes to the first slot; the second finds it taken, which is Missing, not DoesNotFit.
        [InlineData(null, SlotOutcome.Equip, SlotOutcome.Missing)]
        // A copy worn in the second slot stays there instead of moving to the first.
        [InlineData("mod.ring2", SlotOutcome.Missing, SlotOutcome.AlreadyWorn)]
        public void OneCopyNeverServesTwoSlots(string worn, SlotOutcome first, SlotOutcome second) {
            string[] active = { "mod.ring1", "mod.ring2" };
            var copy = new ItemSnapshot(1, Ring, 100f, 0, 1f, true, worn, active);

            SwitchPlan plan = SwitchPlanner.Plan(Snap.Set((active[0], Ring), (active[1], Ring)), active, new[] { copy });

            Assert.Equal(first, plan.Slots[0].Outcome);
            Assert.Equal(second, plan.Slots[1].Outcome);
        }

        [Fact]
        public void SlowestIsTheFirstLongestMovingItem() {
            string[] active = { H, C, VanillaSlotIds.Legs, VanillaSlotIds.Cape };
            ItemRef[] items = { Snap.Ref("A"), Snap.Ref("B"), Snap.Ref("C"), Snap.Ref("D") };
            var inventory = new[] {
                Snap.Of(1, items[0], active[0], duration: 1f),
                Snap.Of(2, items[1], active[1], duration: 3f),
                Snap.Of(3, items[2], active[2], duration: 3f),
                // Already worn, so nothing waits for it.
                Snap.Of(4, items[3], active[3], worn: active[3], duration: 9f),
            };
            LoadoutSet set = Snap.Set((active[0], items[0]), (active[1], items[1]), (active[2], items[2]), (active[3], items[3]));

            Assert.Same(inventory[1], SwitchPlanner.Plan(set, active, inventory).Slowest);
        }

        private static object[] Row(string slotId, SlotOutcome outcome, PlanKind kind, params ItemSnapshot[] inventory) =>
            new object[] { slotId, outcome, kind, inventory };
    }
}
