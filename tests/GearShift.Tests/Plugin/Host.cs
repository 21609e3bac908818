/*
 * Starts the plug-in once per test run in the stand-in host, as the game does: the modding library
 * is marked loaded, the world is built, the plug-in wakes, and a test mod registers its own slot
 * before any player spawns. Every test then begins from a fresh local player, closed screens,
 * default settings and no shown messages.
 */
using System.Collections.Generic;
using System.Linq;
using GearShift.Core;
using HostStubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GearShift.Tests.Plugin
{
    [CollectionDefinition("Host")]
    public sealed class HostCollection : ICollectionFixture<HostFixture>
    {
    }

    public sealed class HostFixture
    {
        public HostFixture()
        {
            GameHost.RegisterJotunn();
            GameHost.CreateWorld();
            Host.Plugin = GameHost.LoadPlugin<GearShiftPlugin>();
            TestSlot.Register();
        }
    }

    /// <summary>A slot that another mod adds through the API: it holds one sword.</summary>
    internal static class TestSlot
    {
        public const string Id = "testmod.sword";

        public static ItemDrop.ItemData Worn;
        public static int Equips;

        public static void Register()
        {
            GearShiftApi.RegisterSlot(new GearShiftSlot
            {
                Id = Id,
                DisplayNameToken = "$testmod_sword",
                Order = 10,
                Accepts = item => item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.OneHandedWeapon,
                GetEquipped = player => Worn,
                Equip = (player, item) =>
                {
                    Equips++;
                    Worn = item;
                    return true;
                },
            });
        }
    }

    internal static class Host
    {
        public static GearShiftPlugin Plugin;

        public static GearShiftConfig Config => GearShiftRuntime.Config;

        public static SetStore Store => PersistenceAdapter.Store;

        public static IEnumerable<string> Messages => MessageHud.instance.m_shown.Select(m => m.Value);

        /// <summary>A new local player with the given saved sets; the previous one is gone.</summary>
        public static Player Spawn(string savedSets = null)
        {
            InventoryGui.instance.Hide();
            GameHost.RunFrame();
            foreach (var entry in Plugin.Config.Values) entry.BoxedValue = entry.DefaultValue;
            while (UnifiedPopup.IsVisible()) UnifiedPopup.Pop();
            InputController.ResetSkip();
            TestSlot.Worn = null;
            TestSlot.Equips = 0;
            var data = new Dictionary<string, string>();
            if (savedSets != null) data[PersistenceAdapter.Key] = savedSets;
            Player player = GameHost.SpawnPlayer(data);
            GameHost.RunFrame();
            MessageHud.instance.m_shown.Clear();
            return player;
        }

        public static ItemDrop.ItemData Give(Player player, string prefab, int quality = 1) =>
            GameHost.Give(player.GetInventory(), prefab, quality);

        public static ItemDrop.ItemData Wear(Player player, string prefab)
        {
            ItemDrop.ItemData item = Give(player, prefab);
            player.EquipItem(item);
            return item;
        }

        /// <summary>Clicks the shown set window's button with that label, then runs a frame.</summary>
        public static void ClickWindowButton(string label)
        {
            Transform window = InventoryGui.instance.transform.Find("GearShiftWindow");
            Button button = window.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<Text>().text == label);
            GameHost.Click(button.gameObject);
            GameHost.RunFrame();
        }

        /// <summary>Saved text for sets given as slot=prefab lists, the first one active.</summary>
        public static string Sets(int active, params string[][] sets)
        {
            string text = "v=1\nactive=" + active;
            foreach (string[] set in sets)
            {
                text += "\nset=";
                foreach (string entry in set.OrderBy(e => e, System.StringComparer.Ordinal))
                {
                    string[] parts = entry.Split('=');
                    text += "\ne=" + parts[0] + "\t" + parts[1] + "\t1\t0\t0";
                }
            }
            return text;
        }
    }
}
