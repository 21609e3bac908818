/*
 * Tests of the store's edit rules: read-only refusal, growth up to the set limit, and refusal of
 * bad slot ids and indexes.
 */
using System;
using GearShift.Core;
using Xunit;

namespace GearShift.Tests.Core {
    public class SetStoreTests {
        private static readonly ItemRef Sword = Snap.Ref("Sword");

        [Fact]
        public void ReadOnlyStoreRefusesEveryEdit() {
            SetStore store = SetStore.CreateReadOnly();

            store.EnsureCount(3);
            Assert.Empty(store.Sets);
            // -1 is accepted on any writable store, so only the read-only rule refuses it here.
            Assert.False(store.SetActive(-1));
            Assert.False(store.Rename(0, "A"));
            Assert.False(store.SetEntry(0, "a.b", Sword));
            Assert.False(store.ClearEntry(0, "a.b"));
            Assert.False(store.ClearSet(0, new[] { "a.b" }));
            // A null item is a caller bug, reported even where the edit would be refused anyway.
            Assert.Throws<ArgumentNullException>(() => store.SetEntry(0, "a.b", null));
        }

        [Fact]
        public void EnsureCountGrowsToMaxSetsAndNeverShrinksOrResets() {
            var store = new SetStore();
            store.EnsureCount(2);
            Assert.Equal(2, store.Sets.Count);
            store.Rename(0, "Kept");
            store.SetEntry(0, "a.b", Sword);

            store.EnsureCount(SetStore.MaxSets + 4);
            Assert.Equal(SetStore.MaxSets, store.Sets.Count);
            store.EnsureCount(1);
            Assert.Equal(SetStore.MaxSets, store.Sets.Count);

            Assert.Equal("Kept", store.Sets[0].Name);
            Assert.Equal(Sword, store.Sets[0].Get("a.b"));
        }

        [Fact]
        public void BadSlotIdsAreRefused() {
            var store = new SetStore();
            store.EnsureCount(1);

            Assert.False(store.SetEntry(0, "helmet", Sword));
            Assert.Empty(store.Sets[0].Entries);
            Assert.True(store.SetEntry(0, "a.b", Sword));
            Assert.False(store.ClearEntry(0, "helmet"));
        }

        [Fact]
        public void BadIndexesAreRefused() {
            var store = new SetStore();
            Assert.False(store.SetActive(0));
            store.EnsureCount(2);

            Assert.False(store.SetActive(2));
            Assert.False(store.SetActive(-2));
            Assert.False(store.SetEntry(2, "a.b", Sword));
            Assert.False(store.Rename(-1, "A"));
            Assert.True(store.SetActive(1));
            Assert.Equal(1, store.ActiveIndex);
        }
    }
}
