/*
 * Captures the local player's inventory as core ItemSnapshots for the planner, and maps each
 * snapshot's handle back to the live item. Items without a drop prefab have no identity and are
 * left out.
 */
using System.Collections.Generic;
using GearShift.Core;

namespace GearShift
{
    internal sealed class InventorySnapshot
    {
        private readonly List<ItemSnapshot> _items = new List<ItemSnapshot>();
        private readonly Dictionary<int, ItemDrop.ItemData> _live = new Dictionary<int, ItemDrop.ItemData>();

        public IReadOnlyList<ItemSnapshot> Items => _items;

        public static InventorySnapshot Take(Player player)
        {
            var snapshot = new InventorySnapshot();
            Inventory inventory = player.GetInventory();
            // Asked once, so every item sees the same API slot claims.
            Dictionary<ItemDrop.ItemData, string> claimed = SlotAdapter.EquippedByApi(player);
            foreach (ItemDrop.ItemData item in inventory.GetAllItems())
            {
                ItemRef itemRef = RefOf(item);
                if (itemRef == null) continue;
                // The handle is the item's place in this snapshot, so it is unique here and
                // means nothing in another snapshot.
                int handle = snapshot._items.Count;
                // Grid position counted row by row, as the inventory is read.
                int position = item.m_gridPos.y * inventory.GetWidth() + item.m_gridPos.x;
                bool broken = item.m_shared.m_useDurability && item.m_durability <= 0f;
                snapshot._items.Add(new ItemSnapshot(handle, itemRef, item.m_durability, position,
                    item.m_shared.m_equipDuration, !broken, SlotAdapter.EquippedSlotId(item, claimed), SlotAdapter.FitsFor(item)));
                snapshot._live[handle] = item;
            }
            return snapshot;
        }

        /// <summary>The live item behind a handle of this snapshot, or null.</summary>
        public ItemDrop.ItemData Resolve(int handle)
        {
            return _live.TryGetValue(handle, out ItemDrop.ItemData item) ? item : null;
        }

        /// <summary>The item's identity, or null for an item without a drop prefab.</summary>
        public static ItemRef RefOf(ItemDrop.ItemData item)
        {
            if (item == null || item.m_dropPrefab == null) return null;
            return new ItemRef(item.m_dropPrefab.name, item.m_quality, item.m_variant, item.m_crafterID);
        }
    }
}
