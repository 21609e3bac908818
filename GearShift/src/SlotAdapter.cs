/*
 * Connects game items to slot ids, where vanilla slots are recognized by their "vanilla." prefix
 * and any other id is handled through ApiSlots. Checks, slot listings and equipping are routed to
 * one side or the other by id. API slots are scanned in the order of
 * GearShiftRuntime.ActiveSlotIds.
 */
using System.Collections.Generic;
using GearShift.Core;

namespace GearShift
{
    /// <summary>
    /// Checks and equips items against vanilla slots and slots provided through the slot API.
    /// </summary>
    internal static class SlotAdapter
    {
        /// <summary>Vanilla slot ids share the "vanilla." prefix.</summary>
        public static bool IsVanilla(string slotId)
        {
            return slotId.StartsWith(VanillaSlotIds.ReservedPrefix, System.StringComparison.Ordinal);
        }

        public static bool Fits(ItemDrop.ItemData item, string slotId)
        {
            // An id known to ApiSlots is decided by its own rule, even if it would also match an
            // item type.
            if (ApiSlots.Contains(slotId))
            {
                return ApiSlots.Accepts(slotId, item);
            }

            // A vanilla slot fits only items of its own type.
            return string.Equals(VanillaSlots.SlotIdFor(item.m_shared.m_itemType), slotId, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// The vanilla slots for the item's type, plus every active API slot that accepts the item.
        /// </summary>
        public static IReadOnlyCollection<string> FitsFor(ItemDrop.ItemData item)
        {
            // Allocation only happens once an API slot accepts the item. Otherwise the shared
            // vanilla array is returned as is. For example, a helmet also accepted by API slot "x"
            // gives ["vanilla.helmet", "x"].
            IReadOnlyCollection<string> vanilla = VanillaSlots.FitsFor(item.m_shared.m_itemType);
            List<string> extra = null;

            IReadOnlyList<string> registered = GearShiftRuntime.ActiveSlotIds;
            for (int i = 0; i < registered.Count; i++)
            {
                string id = registered[i];
                if (IsVanilla(id))
                {
                    continue;
                }

                if (ApiSlots.Accepts(id, item))
                {
                    if (extra == null)
                    {
                        // The vanilla collection is copied, never added to, because VanillaSlots
                        // returns shared static arrays.
                        extra = new List<string>(vanilla);
                    }
                    extra.Add(id);
                }
            }

            return extra ?? vanilla;
        }

        /// <summary>
        /// Maps each item equipped in an API slot to that slot. Null when no API slot holds an item.
        /// </summary>
        public static Dictionary<ItemDrop.ItemData, string> EquippedByApi(Player player)
        {
            // Built lazily, so null means no API slot holds an item. If two slots report the same
            // item, the one earlier in ActiveSlotIds keeps it.
            Dictionary<ItemDrop.ItemData, string> claimed = null;

            IReadOnlyList<string> registered = GearShiftRuntime.ActiveSlotIds;
            for (int i = 0; i < registered.Count; i++)
            {
                string id = registered[i];
                if (IsVanilla(id))
                {
                    continue;
                }

                ItemDrop.ItemData holder = ApiSlots.GetEquipped(id, player);
                if (holder != null)
                {
                    if (claimed == null)
                    {
                        claimed = new Dictionary<ItemDrop.ItemData, string>();
                    }

                    if (!claimed.ContainsKey(holder))
                    {
                        claimed.Add(holder, id);
                    }
                }
            }

            return claimed;
        }

        /// <summary>
        /// A claim by an API slot takes priority. Otherwise, an equipped item maps to its type's
        /// vanilla slot, which is null for types without one, and an unequipped item maps to null.
        /// </summary>
        public static string EquippedSlotId(ItemDrop.ItemData item, Dictionary<ItemDrop.ItemData, string> claimed)
        {
            string slotId;
            if (claimed != null && claimed.TryGetValue(item, out slotId))
            {
                return slotId;
            }

            if (!item.m_equipped)
            {
                return null;
            }

            return VanillaSlots.SlotIdFor(item.m_shared.m_itemType);
        }

        public static bool Equip(Player player, ItemDrop.ItemData item, string slotId)
        {
            // API slots equip through ApiSlots. Every other id goes through the game's own
            // EquipItem, which places the item by its type, not by slotId.
            if (ApiSlots.Contains(slotId))
            {
                return ApiSlots.Equip(slotId, player, item);
            }

            return player.EquipItem(item, false);
        }

        public static void Unequip(Player player, ItemDrop.ItemData item)
        {
            player.UnequipItem(item, false);
        }
    }
}
