/*
 * Tests of capturing worn items into a set: what replaces the active slots, what is kept, and when
 * nothing is written at all.
 */
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class EquippedCaptureTests {
        private const string H = VanillaSlotIds.Helmet;
        private const string C = VanillaSlotIds.Chest;
        private static readonly ItemRef Old = Snap.Ref("Old");
        private static readonly ItemRef Helm = Snap.Ref("Helm");

        [Fact]
        public void WornItemsReplaceTheActiveSlotsOnly() {
            var store = new SetStore();
            store.EnsureCount(1);
            store.SetEntry(0, H, Old);
            store.SetEntry(0, C, Old);
            store.SetEntry(0, "mod.kept", Old);
            var inventory = new[] {
                null,
                Snap.Of(1, Snap.Ref("Unworn"), H),
                Snap.Of(2, Helm, H, worn: H),
                Snap.Of(3, Snap.Ref("Second"), H, worn: H),
                Snap.Of(4, Snap.Ref("Bad"), "bad", worn: "bad"),
            };

            // Nothing is worn in the chest, and "bad" is no valid slot id, so only the helmet counts.
            int captured = EquippedCapture.Capture(store, 0, new[] { H, C, "bad" }, inventory);

            Assert.Equal(1, captured);
            LoadoutSet set = store.Sets[0];
            Assert.Equal(Helm, set.Get(H));
            Assert.Null(set.Get(C));
            Assert.Equal(Old, set.Get("mod.kept"));
            Assert.Equal(2, set.Entries.Count);
        }

        [Fact]
        public void ReadOnlyStoreOrBadIndexCapturesNothing() {
            var store = new SetStore();
            store.EnsureCount(1);
            store.SetEntry(0, H, Old);
            var worn = new[] { Snap.Of(1, Helm, H, worn: H) };

            Assert.Equal(-1, EquippedCapture.Capture(store, 1, new[] { H }, worn));
            Assert.Equal(-1, EquippedCapture.Capture(store, -1, new[] { H }, worn));
            Assert.Equal(Old, store.Sets[0].Get(H));
            Assert.Equal(-1, EquippedCapture.Capture(SetStore.CreateReadOnly(), 0, new[] { H }, worn));
        }
    }
}
