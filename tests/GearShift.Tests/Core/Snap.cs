/*
 * Builders shared by the core tests. Snapshots default to a usable, healthy, unworn item that fits
 * one slot, so each test states only the fields it is about.
 */
using GearShift.Core;

namespace GearShift.Tests.Core {
    internal static class Snap {
        public static ItemRef Ref(string prefab, int quality = 1) => new ItemRef(prefab, quality, 0, 0);

        public static ItemSnapshot Of(int handle, ItemRef item, string fits, string worn = null, bool usable = true,
                float durability = 100f, int position = 0, float duration = 1f) =>
            new ItemSnapshot(handle, item, durability, position, duration, usable, worn, new[] { fits });

        /// <summary>A set holding the given entries, built through SetStore as outside code must.</summary>
        public static LoadoutSet Set(params (string slotId, ItemRef item)[] entries) {
            var store = new SetStore();
            store.EnsureCount(1);
            foreach (var (slotId, item) in entries) store.SetEntry(0, slotId, item);
            return store.Sets[0];
        }
    }
}
