/*
 * Tests of the problem lists drawn from a plan: broken against refused copies, and slots where
 * copies exist but do not fit.
 */
using System.Collections.Generic;
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class SwitchSummaryTests {
        private static readonly ItemRef Item = Snap.Ref("Item");

        [Fact]
        public void ProblemsAreSortedIntoTheirListsInSlotOrder() {
            string[] active = { "s.broken", "s.refused", "s.nofit", "s.missing", "s.equip" };
            ItemRef[] items = { Snap.Ref("A"), Snap.Ref("B"), Snap.Ref("C"), Snap.Ref("D"), Snap.Ref("E") };
            var inventory = new[] {
                // Durability exactly 0 is broken; anything above it is a plain refusal.
                Snap.Of(1, items[0], active[0], usable: false, durability: 0f),
                Snap.Of(2, items[1], active[1], usable: false, durability: 0.5f),
                Snap.Of(3, items[2], "s.elsewhere"),
                Snap.Of(5, items[4], active[4]),
            };
            LoadoutSet set = Snap.Set((active[0], items[0]), (active[1], items[1]), (active[2], items[2]),
                (active[3], items[3]), (active[4], items[4]));

            SwitchSummary summary = SwitchSummary.From(SwitchPlanner.Plan(set, active, inventory));

            Assert.Equal(new[] { items[0] }, summary.Broken);
            Assert.Equal(new[] { items[1] }, summary.Refused);
            // A copy that does not fit could not be worn either, so it counts as missing too.
            Assert.Equal(new[] { items[2], items[3] }, summary.Missing);
            Assert.Equal(new[] { "s.nofit" }, summary.DoesNotFitSlotIds);
        }

        public static IEnumerable<object[]> LoneOutcomes() {
            yield return new object[] { false, new[] { Snap.Of(1, Item, "s.one") } };
            yield return new object[] { true, new ItemSnapshot[0] };
            yield return new object[] { true, new[] { Snap.Of(1, Item, "s.one", usable: false, durability: 0f) } };
            yield return new object[] { true, new[] { Snap.Of(1, Item, "s.one", usable: false) } };
        }

        [Theory]
        [MemberData(nameof(LoneOutcomes))]
        public void AnyOneProblemListCountsAsProblems(bool expected, ItemSnapshot[] inventory) {
            SwitchPlan plan = SwitchPlanner.Plan(Snap.Set(("s.one", Item)), new[] { "s.one" }, inventory);
            Assert.Equal(expected, SwitchSummary.From(plan).HasProblems);
        }
    }
}
