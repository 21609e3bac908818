/*
 * Shows messages to the local player and formats the names those messages use. Localize,
 * DisplayName, ItemName and Quality all fall back to raw tokens or prefab names when the game's
 * localization or item database is not ready. ShowProblems turns a switch summary into at most
 * three messages, one each for missing, broken and refused items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GearShift.Core;
using UnityEngine;

namespace GearShift
{
    internal static class Notifier
    {
        public static void Show(string text, MessageHud.MessageType type = MessageHud.MessageType.TopLeft)
        {
            Player player = Player.m_localPlayer;
            if (player == null)
            {
                // Without a local player, for example on the main menu, the message is dropped.
                return;
            }

            // While the inventory is open, top-left messages are shown in the center instead.
            if (type == MessageHud.MessageType.TopLeft && InventoryGui.IsVisible())
            {
                type = MessageHud.MessageType.Center;
            }

            player.Message(type, text);
        }

        public static string Localize(string token, params string[] words)
        {
            if (Localization.instance == null)
            {
                // Before localization exists, the token itself is returned, and the words are not
                // substituted.
                return token;
            }

            return Localization.instance.Localize(token, words);
        }

        public static string DisplayName(LoadoutSet set, int index)
        {
            // A named set shows its name. An unnamed one gets a numbered default, where the
            // zero-based index 0 is shown as 1.
            if (set.Name.Length > 0)
            {
                return set.Name;
            }

            return Localize("$gearshift_set_n", (index + 1).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The localized item name, or the prefab name when the item cannot be found.</summary>
        public static string ItemName(ItemRef item)
        {
            // Every fallback returns the prefab name, so a missing database, an unknown prefab or
            // a prefab without a usable shared name still produces readable text.
            if (ObjectDB.instance == null)
            {
                return item.PrefabName;
            }

            GameObject prefab = ObjectDB.instance.GetItemPrefab(item.PrefabName);
            if (prefab == null)
            {
                return item.PrefabName;
            }

            ItemDrop drop = prefab.GetComponent<ItemDrop>();
            if (drop == null || drop.m_itemData == null || drop.m_itemData.m_shared == null ||
                string.IsNullOrEmpty(drop.m_itemData.m_shared.m_name))
            {
                return item.PrefabName;
            }

            return Localize(drop.m_itemData.m_shared.m_name);
        }

        /// <summary>Empty for quality 1 and below.</summary>
        public static string Quality(ItemRef item)
        {
            if (item.Quality < 2)
            {
                return string.Empty;
            }

            // For example, quality 3 gives the localized quality label followed by ": 3".
            return Localize("$item_quality") + ": " + item.Quality.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Each category produces a message only when it has items. The refused names from the
        /// summary come first, then those in extraRefused, and a null extraRefused counts as none.
        /// </summary>
        public static void ShowProblems(SwitchSummary summary, IReadOnlyList<ItemRef> extraRefused)
        {
            if (summary.Missing.Count > 0)
            {
                List<string> names = new List<string>(summary.Missing.Count);
                for (int i = 0; i < summary.Missing.Count; i++) names.Add(ItemName(summary.Missing[i]));
                Show(Localize("$gearshift_msg_missing", NameList.Format(names, NameList.DefaultMax)));
            }

            if (summary.Broken.Count > 0)
            {
                List<string> names = new List<string>(summary.Broken.Count);
                for (int i = 0; i < summary.Broken.Count; i++) names.Add(ItemName(summary.Broken[i]));
                Show(Localize("$gearshift_msg_broken", NameList.Format(names, NameList.DefaultMax)));
            }

            int refusedCount = summary.Refused.Count + (extraRefused != null ? extraRefused.Count : 0);
            if (refusedCount > 0)
            {
                List<string> names = new List<string>(refusedCount);
                for (int i = 0; i < summary.Refused.Count; i++) names.Add(ItemName(summary.Refused[i]));
                if (extraRefused != null)
                {
                    for (int i = 0; i < extraRefused.Count; i++) names.Add(ItemName(extraRefused[i]));
                }
                Show(Localize("$gearshift_msg_refused", NameList.Format(names, NameList.DefaultMax)));
            }
        }
    }
}
