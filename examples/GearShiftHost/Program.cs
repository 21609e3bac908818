/*
 * Example host: does the game's part and no more. It marks the modding library as loaded, builds
 * the game objects the plug-in reads, loads GearShift, spawns a character with two saved sets and
 * their armour, then presses the keys a player would and prints what the game shows.
 */
using System;
using System.Collections.Generic;
using GearShift;
using HostStubs;
using UnityEngine;

internal static class Program
{
    /// <summary>
    /// Two sets of three entries each. Each entry is one line with its fields split by tabs. The
    /// whole text goes into the player's custom data under the key that Main prints back at the
    /// end.
    /// </summary>
    private const string SavedSets =
        "v=1\nactive=0\n" +
        "set=Leather\n" +
        "e=vanilla.chest\tArmorLeatherChest\t1\t0\t0\n" +
        "e=vanilla.helmet\tHelmetLeather\t1\t0\t0\n" +
        "e=vanilla.legs\tArmorLeatherLegs\t1\t0\t0\n" +
        "set=Bronze\n" +
        "e=vanilla.chest\tArmorBronzeChest\t1\t0\t0\n" +
        "e=vanilla.helmet\tHelmetBronze\t1\t0\t0\n" +
        "e=vanilla.legs\tArmorBronzeLegs\t1\t0\t0";

    private static void Main()
    {
        GameHost.RegisterJotunn();
        GameHost.CreateWorld();
        GearShiftPlugin plugin = GameHost.LoadPlugin<GearShiftPlugin>();
        // The player binds the first set to the 1 key.
        plugin.Config.Bind("Input", "Set1Key", KeyCode.None).Value = KeyCode.Alpha1;

        Player player = GameHost.SpawnPlayer(new Dictionary<string, string> { ["GearShift.Sets"] = SavedSets });
        Inventory inventory = player.GetInventory();
        // Leather is equipped and bronze is only carried, so the first printout shows the full
        // Leather set worn.
        foreach (string prefab in new[] { "HelmetLeather", "ArmorLeatherChest", "ArmorLeatherLegs" })
            player.EquipItem(GameHost.Give(inventory, prefab));
        foreach (string prefab in new[] { "HelmetBronze", "ArmorBronzeChest", "ArmorBronzeLegs" })
            GameHost.Give(inventory, prefab);
        GameHost.RunFrame();
        PrintWorn(player);

        Press("H, the cycle key", KeyCode.H);
        // The stub's action queue works one action at a time and finishes it only once its equip
        // duration has passed. Three seconds gives a queued switch time to finish before the
        // printout.
        GameHost.RunFor(3f);
        PrintWorn(player);

        Press("1, the first set's key", KeyCode.Alpha1);
        GameHost.RunFor(3f);
        PrintWorn(player);

        Press("H twice, the second press while the first switch runs", KeyCode.H);
        // The second press comes one frame after the first, while the first switch has not yet had
        // time to finish.
        GameHost.RunFrame(KeyCode.H);
        GameHost.RunFor(3f);
        PrintWorn(player);

        Press("J, the window key", KeyCode.J);
        GameHost.RunFrame();
        System.Console.WriteLine("Inventory open: " + InventoryGui.IsVisible() + ", set window shown: " + WindowShown());
        Press("J again", KeyCode.J);
        GameHost.RunFrame();
        System.Console.WriteLine("Set window shown: " + WindowShown());
        // Line breaks and tabs are replaced so the saved text prints on one line.
        System.Console.WriteLine("Saved sets: " + player.m_customData["GearShift.Sets"].Replace("\n", " | ").Replace("\t", " "));
    }

    private static void Press(string what, KeyCode key)
    {
        System.Console.WriteLine();
        System.Console.WriteLine("> Press " + what);
        GameHost.RunFrame(key);
    }

    private static bool WindowShown()
    {
        // Find looks only at direct children of the inventory screen. activeSelf reads the
        // window's own flag, whether or not its parents are active.
        Transform window = InventoryGui.instance.transform.Find("GearShiftWindow");
        return window != null && window.gameObject.activeSelf;
    }

    private static void PrintWorn(Player player)
    {
        var worn = new List<string>();
        foreach (ItemDrop.ItemData item in player.GetInventory().GetAllItems())
            if (item.m_equipped) worn.Add(Localization.instance.Localize(item.m_shared.m_name));
        System.Console.WriteLine("Worn: " + string.Join(", ", worn));
    }
}
