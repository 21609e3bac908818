/*
 * Finds the icon to show for a remembered item: the live copy's own icon, else the icon of the
 * wanted variant on the item's prefab.
 */
using GearShift.Core;
using UnityEngine;

namespace GearShift
{
    internal static class ItemIcons
    {
        public static Sprite For(ItemRef wanted, ItemDrop.ItemData live)
        {
            if (live != null) return live.GetIcon();
            if (wanted == null || ObjectDB.instance == null) return null;
            GameObject prefab = ObjectDB.instance.GetItemPrefab(wanted.PrefabName);
            ItemDrop drop = prefab == null ? null : prefab.GetComponent<ItemDrop>();
            if (drop == null || drop.m_itemData == null) return null;
            Sprite[] icons = drop.m_itemData.m_shared.m_icons;
            // A variant the prefab no longer has shows no icon rather than another variant's.
            return wanted.Variant >= 0 && wanted.Variant < icons.Length ? icons[wanted.Variant] : null;
        }
    }
}
