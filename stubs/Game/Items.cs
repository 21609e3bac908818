/*
 * Stand-in for the host game's items: item data with its shared part, the item drop that carries
 * it on a prefab, an inventory grid of items, and the item database that names the prefabs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public struct Vector2i
{
    public int x;
    public int y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public enum ItemType
        {
            None = 0, Material = 1, Consumable = 2, OneHandedWeapon = 3, Bow = 4, Shield = 5, Helmet = 6,
            Chest = 7, Ammo = 9, Customization = 10, Legs = 11, Hands = 12, Trophy = 13, TwoHandedWeapon = 14,
            Torch = 15, Misc = 16, Shoulder = 17, Utility = 18, Tool = 19, Attach_Atgeir = 20, Fish = 21,
            TwoHandedWeaponLeft = 22, AmmoNonEquipable = 23, Trinket = 24,
        }

        public class SharedData
        {
            public string m_name = string.Empty;
            public ItemType m_itemType = ItemType.Misc;
            public Sprite[] m_icons = new Sprite[0];
            public int m_maxQuality = 1;
            public bool m_useDurability;
            public float m_maxDurability = 100f;
            public float m_durabilityPerLevel = 50f;
            public float m_equipDuration = 1f;
        }

        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public float m_durability = 100f;
        public int m_quality = 1;
        public int m_variant;
        public long m_crafterID;
        public bool m_equipped;
        public Vector2i m_gridPos;
        public GameObject m_dropPrefab;

        /// <summary>A copy that shares the prefab's shared data, as the game's items do.</summary>
        public ItemData Clone() => (ItemData)MemberwiseClone();

        public float GetMaxDurability() => m_shared.m_maxDurability + Math.Max(0, m_quality - 1) * m_shared.m_durabilityPerLevel;

        public float GetDurabilityPercentage()
        {
            float max = GetMaxDurability();
            return max > 0f ? Mathf.Clamp(m_durability / max, 0f, 1f) : 1f;
        }

        public Sprite GetIcon() => m_variant >= 0 && m_variant < m_shared.m_icons.Length ? m_shared.m_icons[m_variant] : null;

        public string GetTooltip(int stackOverride = -1)
        {
            // A much shorter text than the game's tooltip: only name, quality and durability.
            string text = Localization.instance != null ? Localization.instance.Localize(m_shared.m_name) : m_shared.m_name;
            if (m_shared.m_maxQuality > 1) text += "\n" + "Quality: " + m_quality.ToString(CultureInfo.InvariantCulture);
            if (m_shared.m_useDurability)
                text += "\nDurability: " + Mathf.Clamp(GetDurabilityPercentage() * 100f, 0f, 100f).ToString("0", CultureInfo.InvariantCulture) + "%";
            return text;
        }
    }
}

/// <summary>A grid of items; added items take the first free cell, row by row.</summary>
public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private readonly int m_width;
    private readonly int m_height;

    public Action m_onChanged;

    /// <summary>
    /// The name and background are ignored.
    /// </summary>
    public Inventory(string name, Sprite bkg, int w, int h)
    {
        m_width = w;
        m_height = h;
    }

    public int GetWidth() => m_width;
    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public bool ContainsItem(ItemDrop.ItemData item) => m_inventory.Contains(item);

    public bool AddItem(ItemDrop.ItemData item)
    {
        for (int y = 0; y < m_height; y++)
        {
            for (int x = 0; x < m_width; x++)
            {
                // Items are never merged into a matching stack as the game does. Each added item
                // takes the first free cell, and a full grid returns false.
                if (m_inventory.Exists(i => i.m_gridPos.x == x && i.m_gridPos.y == y)) continue;
                item.m_gridPos = new Vector2i(x, y);
                m_inventory.Add(item);
                Changed();
                return true;
            }
        }
        return false;
    }

    public bool RemoveItem(ItemDrop.ItemData item)
    {
        if (!m_inventory.Remove(item)) return false;
        Changed();
        return true;
    }

    public void Changed() => m_onChanged?.Invoke();
}

public class Container : MonoBehaviour
{
}

/// <summary>The item prefabs, found by their object's name.</summary>
public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance { get; private set; }

    public List<GameObject> m_items = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetItemPrefab(string name)
    {
        foreach (GameObject item in m_items)
        {
            if (item != null && item.name == name) return item;
        }
        return null;
    }
}
