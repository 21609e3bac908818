/*
 * Plain mutable record whose Id and DisplayNameToken start empty rather than null, while Accepts,
 * GetEquipped and Equip stay null until assigned.
 */
using System;

namespace GearShift
{
    /// <summary>
    /// Plugin-side record pairing a core slot id with delegates to test, read and equip
    /// the item worn in that slot.
    /// </summary>
    public sealed class GearShiftSlot
    {
        public string Id = string.Empty;
        public string DisplayNameToken = string.Empty;
        public int Order;
        public Func<ItemDrop.ItemData, bool> Accepts;
        public Func<Player, ItemDrop.ItemData> GetEquipped;
        public Func<Player, ItemDrop.ItemData, bool> Equip;
    }
}
