/*
 * Tests of which copy fills a slot. Every ranking case is checked with the better copy both first
 * and last, so neither keeping the first nor taking the last can pass by luck.
 */
using System.Collections.Generic;
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class ItemMatcherTests {
        private const string Slot = "vanilla.helmet";
        private static readonly ItemRef Helm = Snap.Ref("Helm");

        public static IEnumerable<object[]> Rankings() {
            // Rank beats durability: worn here over unworn, unworn over worn elsewhere.
            yield return Case(Snap.Of(1, Helm, Slot, worn: Slot, durability: 10), Snap.Of(2, Helm, Slot));
            yield return Case(Snap.Of(1, Helm, Slot, durability: 10), Snap.Of(2, Helm, Slot, worn: "mod.other"));
            // Usability beats durability within a rank.
            yield return Case(Snap.Of(1, Helm, Slot, durability: 10), Snap.Of(2, Helm, Slot, usable: false));
            yield return Case(Snap.Of(1, Helm, Slot, durability: 50, position: 9), Snap.Of(2, Helm, Slot, durability: 40));
            yield return Case(Snap.Of(2, Helm, Slot, position: 3), Snap.Of(1, Helm, Slot, position: 5));
            yield return Case(Snap.Of(1, Helm, Slot, position: 3), Snap.Of(2, Helm, Slot, position: 3));
        }

        [Theory]
        [MemberData(nameof(Rankings))]
        public void BetterCopyWinsInEitherOrder(ItemSnapshot better, ItemSnapshot worse) {
            var none = new HashSet<int>();
            Assert.Same(better, ItemMatcher.Pick(new[] { better, worse }, Slot, Helm, none));
            Assert.Same(better, ItemMatcher.Pick(new[] { worse, better }, Slot, Helm, none));
        }

        [Fact]
        public void ExcludedOtherAndNonFittingCopiesAreNeverPicked() {
            var inventory = new[] {
                null,
                Snap.Of(1, Helm, Slot, worn: Slot),
                Snap.Of(2, Snap.Ref("Helm", quality: 2), Slot),
                Snap.Of(3, Helm, "vanilla.chest"),
            };

            Assert.Null(ItemMatcher.Pick(inventory, Slot, Helm, new HashSet<int> { 1 }));
            Assert.Same(inventory[1], ItemMatcher.Pick(inventory, Slot, Helm, new HashSet<int>()));
        }

        private static object[] Case(ItemSnapshot better, ItemSnapshot worse) => new object[] { better, worse };
    }
}
