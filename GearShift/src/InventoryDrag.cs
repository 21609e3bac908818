/*
 * Reads and ends the inventory screen's item drag. The game keeps the drag in private fields, so
 * they are reached through AccessTools, as EquipAdapter reaches the action queue.
 */
using HarmonyLib;

namespace GearShift
{
    internal static class InventoryDrag
    {
        private static readonly AccessTools.FieldRef<InventoryGui, ItemDrop.ItemData> DragItem =
            AccessTools.FieldRefAccess<InventoryGui, ItemDrop.ItemData>("m_dragItem");

        private static readonly AccessTools.FieldRef<InventoryGui, Inventory> DragInventory =
            AccessTools.FieldRefAccess<InventoryGui, Inventory>("m_dragInventory");

        private static readonly System.Reflection.MethodInfo SetupDragItem =
            AccessTools.Method(typeof(InventoryGui), "SetupDragItem");

        /// <summary>The carried item, or null.</summary>
        public static ItemDrop.ItemData Carried(InventoryGui gui) => DragItem(gui);

        /// <summary>The inventory the carried item was picked up from.</summary>
        public static Inventory CarriedFrom(InventoryGui gui) => DragInventory(gui);

        /// <summary>Ends the drag the way the game does, leaving the item where it was.</summary>
        public static void Release(InventoryGui gui)
        {
            SetupDragItem.Invoke(gui, new object[] { null, null, 1 });
        }
    }
}
