/*
 * Stand-in for the host game's own start-up, shared by the example host and the tests: it
 * registers the modding library as loaded, builds the objects the plug-in reads (localization,
 * item database with a few armour pieces, inventory screen, HUD key hints, message HUD, text input
 * and popups), loads a plug-in, spawns the local player, gives items and runs frames with the
 * keys a player presses.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Bootstrap;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace HostStubs
{
    public static class GameHost
    {
        /// <summary>One frame of game time.</summary>
        public const float FrameTime = 0.1f;

        /// <summary>Prefab name, token, English name, type, equip duration.</summary>
        private static readonly (string Prefab, string Token, string Name, ItemDrop.ItemData.ItemType Type, float Duration)[] Armour =
        {
            ("HelmetLeather", "item_helmet_leather", "Leather helmet", ItemDrop.ItemData.ItemType.Helmet, 1f),
            ("ArmorLeatherChest", "item_chest_leather", "Leather tunic", ItemDrop.ItemData.ItemType.Chest, 1.5f),
            ("ArmorLeatherLegs", "item_legs_leather", "Leather pants", ItemDrop.ItemData.ItemType.Legs, 1.5f),
            ("CapeDeerHide", "item_cape_deerhide", "Deer hide cape", ItemDrop.ItemData.ItemType.Shoulder, 1f),
            ("HelmetBronze", "item_helmet_bronze", "Bronze helmet", ItemDrop.ItemData.ItemType.Helmet, 1f),
            ("ArmorBronzeChest", "item_chest_bronze", "Bronze plate cuirass", ItemDrop.ItemData.ItemType.Chest, 2f),
            ("ArmorBronzeLegs", "item_legs_bronze", "Bronze plate leggings", ItemDrop.ItemData.ItemType.Legs, 2f),
            ("BeltStrength", "item_beltstrength", "Megingjord", ItemDrop.ItemData.ItemType.Utility, 1f),
            ("SwordBronze", "item_sword_bronze", "Bronze sword", ItemDrop.ItemData.ItemType.OneHandedWeapon, 0.5f),
        };

        public static GameObject Gui { get; private set; }

        /// <summary>Marks the modding library as loaded, as the plug-in loader would.</summary>
        public static void RegisterJotunn()
        {
            // BepInEx's chainloader fills this table as it loads plug-ins, and each entry's
            // Instance points at the loaded plug-in; this entry is written directly and only
            // Metadata is set, so Instance stays null.
            Chainloader.PluginInfos[Jotunn.Main.ModGuid] = new PluginInfo
            {
                Metadata = new BepInPlugin(Jotunn.Main.ModGuid, Jotunn.Main.ModName, Jotunn.Main.Version),
            };
        }

        /// <summary>Builds the game objects the plug-in reads.</summary>
        public static void CreateWorld()
        {
            Localization.Initialize();
            CreateObjectDB();
            Gui = new GameObject("IngameGui", typeof(RectTransform));
            ((RectTransform)Gui.transform).sizeDelta = new Vector2(1920f, 1080f);
            Gui.AddComponent<MessageHud>();
            Gui.AddComponent<Hud>().m_buildUi = Gui.AddComponent<Valheim.UI.BuildHud>();
            Gui.AddComponent<Chat>();
            Gui.AddComponent<TextViewer>();
            Gui.AddComponent<TextInput>();
            Gui.AddComponent<UnifiedPopup>();
            CreateInventoryGui();
            CreateKeyHints();
        }

        public static T LoadPlugin<T>() where T : BaseUnityPlugin
        {
            // BepInEx's chainloader adds every plug-in to one shared object named BepInEx_Manager;
            // here each call makes a new object of that name, so two loaded plug-ins end up on
            // separate objects.
            return new GameObject("BepInEx_Manager").AddComponent<T>();
        }

        /// <summary>Makes a new local player with the given saved data, then announces its spawn.</summary>
        public static Player SpawnPlayer(Dictionary<string, string> customData = null)
        {
            if (Player.m_localPlayer != null) Object.Destroy(Player.m_localPlayer.gameObject);
            Player player = new GameObject("Player").AddComponent<Player>();
            if (customData != null)
            {
                foreach (KeyValuePair<string, string> entry in customData) player.m_customData[entry.Key] = entry.Value;
            }
            Player.m_localPlayer = player;
            player.OnSpawned(false);
            return player;
        }

        /// <summary>Puts a new copy of a prefab's item into the inventory, at full durability.</summary>
        public static ItemDrop.ItemData Give(Inventory inventory, string prefabName, int quality = 1, int variant = 0, long crafterId = 0L)
        {
            GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabName);
            ItemDrop.ItemData item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
            item.m_dropPrefab = prefab;
            item.m_quality = quality;
            item.m_variant = variant;
            item.m_crafterID = crafterId;
            item.m_durability = item.GetMaxDurability();
            inventory.AddItem(item);
            return item;
        }

        /// <summary>Runs one frame in which exactly the given keys went down.</summary>
        public static void RunFrame(params KeyCode[] keys)
        {
            ZInput.SetKeysDown(keys);
            try
            {
                HostLoop.RunFrame(FrameTime);
            }
            finally
            {
                ZInput.SetKeysDown(null);
            }
        }

        public static void RunFor(float seconds)
        {
            for (float t = 0f; t < seconds; t += FrameTime) RunFrame();
        }

        public static void Click(GameObject button)
        {
            button.GetComponent<Button>().onClick.Invoke();
        }

        public static void PointerDown(GameObject target, PointerEventData.InputButton button)
        {
            target.GetComponentInChildren<UIInputHandler>().OnPointerDown(new PointerEventData(EventSystem.current) { button = button });
        }

        private static void CreateObjectDB()
        {
            ObjectDB db = new GameObject("ObjectDB").AddComponent<ObjectDB>();
            foreach (var armour in Armour)
            {
                GameObject prefab = new GameObject(armour.Prefab);
                ItemDrop drop = prefab.AddComponent<ItemDrop>();
                ItemDrop.ItemData.SharedData shared = drop.m_itemData.m_shared;
                shared.m_name = "$" + armour.Token;
                shared.m_itemType = armour.Type;
                shared.m_icons = new[] { new Sprite { name = armour.Prefab + "_icon" }, new Sprite { name = armour.Prefab + "_icon_variant" } };
                shared.m_maxQuality = 4;
                shared.m_useDurability = true;
                shared.m_maxDurability = 200f;
                shared.m_equipDuration = armour.Duration;
                drop.m_itemData.m_dropPrefab = prefab;
                Localization.AddWord("English", armour.Token, armour.Name);
                db.m_items.Add(prefab);
            }
        }

        private static void CreateInventoryGui()
        {
            GameObject root = Child(Gui, "Inventory_screen");
            Stretch(root);
            InventoryGui gui = root.AddComponent<InventoryGui>();
            GameObject player = Child(root, "Player");
            ((RectTransform)player.transform).sizeDelta = new Vector2(640f, 320f);
            gui.m_player = (RectTransform)player.transform;
            gui.m_playerName = Child(player, "player_name").AddComponent<TextMeshProUGUI>();
            gui.m_playerGrid = Child(player, "PlayerGrid").AddComponent<InventoryGrid>();
            gui.m_playerGrid.m_elementPrefab = CreateElementPrefab();
        }

        /// <summary>The inventory cell the grid clones; like a prefab asset it lives outside the screen.</summary>
        private static GameObject CreateElementPrefab()
        {
            GameObject go = new GameObject("InventoryElement", typeof(RectTransform));
            ((RectTransform)go.transform).sizeDelta = new Vector2(64f, 64f);
            InventoryElement element = go.AddComponent<InventoryElement>();
            go.AddComponent<UIInputHandler>();
            element.m_tooltip = go.AddComponent<UITooltip>();
            element.m_icon = Child(go, "icon").AddComponent<Image>();
            element.m_amount = Child(go, "amount").AddComponent<TextMeshProUGUI>();
            element.m_quality = Child(go, "quality").AddComponent<TextMeshProUGUI>();
            element.m_durability = Child(go, "durability").AddComponent<GuiBar>();
            Child(go, "binding").AddComponent<TextMeshProUGUI>().text = "1";
            element.m_queued = Child(go, "queued").AddComponent<Image>();
            element.m_food = Child(go, "foodicon").AddComponent<Image>();
            element.m_noteleport = Child(go, "noteleport").AddComponent<Image>();
            element.m_selected = Child(go, "selected");
            element.m_equiped = Child(go, "equiped").AddComponent<Image>();
            element.m_dropFocus = Child(go, "dropfocus").AddComponent<Image>();
            return go;
        }

        private static void CreateKeyHints()
        {
            GameObject root = Child(Gui, "KeyHints");
            KeyHints hints = root.AddComponent<KeyHints>();
            hints.m_inventoryHints = CreateHintBar(root, "InventoryHints");
            hints.m_inventoryWithContainerHints = CreateHintBar(root, "InventoryWithContainerHints");
            hints.m_combatHints = CreateHintBar(root, "CombatHints");
        }

        /// <summary>A bar whose "Keyboard" child holds a two-key entry and a single-key entry.</summary>
        private static GameObject CreateHintBar(GameObject parent, string name)
        {
            GameObject bar = Child(parent, name);
            ((RectTransform)bar.transform).sizeDelta = new Vector2(600f, 40f);
            GameObject keyboard = Child(bar, "Keyboard");
            Stretch(keyboard);
            GameObject combo = Child(keyboard, "Split");
            Label(combo, "Key", "Left Shift");
            Label(combo, "Key", "Mouse 1");
            Label(combo, "Text", "Split stack");
            GameObject single = Child(keyboard, "Drop");
            Label(single, "Key", "Q");
            Label(single, "Text", "Drop").gameObject.AddComponent<LayoutElement>().preferredWidth = 90f;
            return bar;
        }

        private static TMP_Text Label(GameObject parent, string name, string text)
        {
            TextMeshProUGUI label = Child(parent, name).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>Spans the whole parent.</summary>
        private static void Stretch(GameObject go)
        {
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
