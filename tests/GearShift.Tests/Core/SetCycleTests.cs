/*
 * Tests of cycling to the next set: wrapping, skipping sets with nothing in the active slots, and
 * the limit of visible sets.
 */
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class SetCycleTests {
        private static readonly string[] Active = { "a.worn" };
        private static readonly ItemRef Item = Snap.Ref("Item");

        // Set 1 remembers only a slot that is not active, so it never qualifies.
        private static readonly LoadoutSet[] Sets = {
            Snap.Set(("a.worn", Item)),
            Snap.Set(("a.hidden", Item)),
            Snap.Set(("a.worn", Item)),
            Snap.Set(("a.worn", Item)),
            Snap.Set(("a.worn", Item)),
        };

        [Theory]
        [InlineData(5, 0, 2)]
        [InlineData(5, 4, 0)]
        // Sets past the visible count are never returned.
        [InlineData(3, 2, 0)]
        // An active index past the visible count is no current set, so the scan starts at 0.
        [InlineData(3, 4, 0)]
        // The active set itself comes back when it is the only one that qualifies.
        [InlineData(2, 0, 0)]
        // A visible count above the number of sets is clamped to it.
        [InlineData(9, 3, 4)]
        public void Next(int visibleCount, int activeIndex, int expected) {
            Assert.Equal(expected, SetCycle.Next(Sets, visibleCount, activeIndex, Active));
        }

        [Fact]
        public void NoQualifyingSetGivesNone() {
            Assert.Equal(-1, SetCycle.Next(Sets, 5, 0, new[] { "a.other" }));
        }
    }
}
