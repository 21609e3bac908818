/*
 * Defines the six vanilla armor slots, registering each in a SlotRegistry with a display token and
 * an order from 0 to 5, and maps item types to those slot ids. The Shoulder item type maps to the
 * cape slot. SlotIdFor and FitsFor must list the same pairs, since SlotAdapter.Fits relies on one
 * and SlotAdapter.FitsFor on the other.
 */
using System.Collections.Generic;
using GearShift.Core;

namespace GearShift
{
    internal static class VanillaSlots
    {
        public static void Register(SlotRegistry registry)
        {
            RegisterOne(registry, VanillaSlotIds.Helmet, "$gearshift_slot_helmet", 0);
            RegisterOne(registry, VanillaSlotIds.Chest, "$gearshift_slot_chest", 1);
            RegisterOne(registry, VanillaSlotIds.Legs, "$gearshift_slot_legs", 2);
            RegisterOne(registry, VanillaSlotIds.Cape, "$gearshift_slot_cape", 3);
            RegisterOne(registry, VanillaSlotIds.Utility, "$gearshift_slot_utility", 4);
            RegisterOne(registry, VanillaSlotIds.Trinket, "$gearshift_slot_trinket", 5);
        }

        private static void RegisterOne(SlotRegistry registry, string id, string displayNameToken, int order)
        {
            SlotDescriptor descriptor = new SlotDescriptor(id, displayNameToken, order);
            // A rejected slot is only logged, and the remaining slots are still registered.
            RegistrationResult result = registry.Register(descriptor, true);
            if (result != RegistrationResult.Accepted)
            {
                Log.Error("Vanilla slot " + id + " rejected: " + result);
            }
        }

        /// <summary>The vanilla slot id for an item type, or null for types that have none.</summary>
        public static string SlotIdFor(ItemDrop.ItemData.ItemType type)
        {
            // Types outside the six armor slots, such as weapons, return null, so no vanilla slot
            // fits them.
            switch (type)
            {
                case ItemDrop.ItemData.ItemType.Helmet: return VanillaSlotIds.Helmet;
                case ItemDrop.ItemData.ItemType.Chest: return VanillaSlotIds.Chest;
                case ItemDrop.ItemData.ItemType.Legs: return VanillaSlotIds.Legs;
                case ItemDrop.ItemData.ItemType.Shoulder: return VanillaSlotIds.Cape;
                case ItemDrop.ItemData.ItemType.Utility: return VanillaSlotIds.Utility;
                case ItemDrop.ItemData.ItemType.Trinket: return VanillaSlotIds.Trinket;
                default: return null;
            }
        }

        /// <summary>
        /// Shared one-element arrays, returned through a read-only interface so callers don't
        /// allocate. SlotAdapter.FitsFor copies one before adding API slots.
        /// </summary>
        private static readonly string[] Helmet = { VanillaSlotIds.Helmet };
        private static readonly string[] Chest = { VanillaSlotIds.Chest };
        private static readonly string[] Legs = { VanillaSlotIds.Legs };
        private static readonly string[] Cape = { VanillaSlotIds.Cape };
        private static readonly string[] Utility = { VanillaSlotIds.Utility };
        private static readonly string[] Trinket = { VanillaSlotIds.Trinket };
        /// <summary>
        /// Returned for every type without a vanilla slot.
        /// </summary>
        private static readonly string[] None = new string[0];

        public static IReadOnlyCollection<string> FitsFor(ItemDrop.ItemData.ItemType type)
        {
            switch (type)
            {
                case ItemDrop.ItemData.ItemType.Helmet: return Helmet;
                case ItemDrop.ItemData.ItemType.Chest: return Chest;
                case ItemDrop.ItemData.ItemType.Legs: return Legs;
                case ItemDrop.ItemData.ItemType.Shoulder: return Cape;
                case ItemDrop.ItemData.ItemType.Utility: return Utility;
                case ItemDrop.ItemData.ItemType.Trinket: return Trinket;
                default: return None;
            }
        }
    }
}
