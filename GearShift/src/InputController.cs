/*
 * Reads the hotkeys for cycling loadouts, jumping to one of the first five loadouts and opening
 * the planner window, and acts on them when the player can take input. Tick finds which keys went
 * down in this call. It returns early when none did, then checks menus, chat, text fields and the
 * player's state before acting. Cycle and SwitchTo both start a switch through EquipAdapter, after
 * checking loading, read-only storage, config and combat. They share _skipIndex, which remembers a
 * cycled-to loadout that had nothing to equip.
 */
using System;
using GearShift.Core;
using Jotunn.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Valheim.UI;

namespace GearShift
{
    /// <summary>
    /// Polls the set-cycle, set and window keys.
    /// </summary>
    internal static class InputController
    {
        /// <summary>
        /// Only the first five configured set keys are polled, even when the config holds more.
        /// </summary>
        private const int SetKeyCount = 5;

        /// <summary>
        /// -1 means no skip. Otherwise it holds the index that Cycle should step on from, in place
        /// of the store's active index.
        /// </summary>
        private static int _skipIndex = -1;

        /// <summary>Drops the cycle-skip memory.</summary>
        public static void ResetSkip()
        {
            _skipIndex = -1;
        }

        public static void Tick()
        {
            var config = GearShiftRuntime.Config;
            var cycle = KeyDown(config.CycleKey.Value);
            var windowKey = KeyDown(config.WindowKey.Value);
            var setHit = -1;
            var keys = config.SetKeys;
            // Lowest index wins: if keys 2 and 4 are both pressed, setHit is 1.
            for (var i = 0; i < SetKeyCount && i < keys.Count; i++)
            {
                if (KeyDown(keys[i].Value))
                {
                    setHit = i;
                    break;
                }
            }
            // With no relevant key down, the input-blocking checks below are skipped.
            if (!cycle && !windowKey && setHit < 0)
            {
                return;
            }
            try
            {
                var player = Player.m_localPlayer;
                if (player == null || !CanTakeInput(player))
                {
                    Log.Debug("Cycle key ignored: no player or input blocked.");
                    return;
                }
                if (windowKey)
                {
                    GearShiftWindow.OpenWithInventory();
                }
                if (cycle)
                {
                    Cycle(player);
                }
                // A set key is ignored when the cycle key was pressed in the same call, so one
                // press never starts two switches.
                if (setHit >= 0 && !cycle)
                {
                    SwitchTo(player, setHit);
                }
            }
            catch (Exception e)
            {
                Log.Error("Cycle key failed: " + e);
            }
        }

        private static bool KeyDown(KeyCode key)
        {
            // KeyCode.None marks an unbound key, and it never counts as pressed.
            return key != KeyCode.None && ZInput.GetKeyDown(key, alwaysRecord: false);
        }

        /// <summary>
        /// Input is refused while any menu, chat, console, popup, store, map, free camera, barber
        /// screen, build search field or text field has focus, or while the player is dead, in a
        /// cutscene or teleporting.
        /// </summary>
        private static bool CanTakeInput(Player player)
        {
            if (Chat.instance != null && Chat.instance.HasFocus()) return false;
            if (global::Console.IsVisible()) return false;
            if (TextInput.IsVisible()) return false;
            if (UnifiedPopup.IsVisible()) return false;
            if (StoreGui.IsVisible()) return false;
            if (Menu.IsVisible()) return false;
            if (TextViewer.instance != null && TextViewer.instance.IsVisible()) return false;
            if (Minimap.IsOpen()) return false;
            if (GameCamera.InFreeFly()) return false;
            if (PlayerCustomizaton.IsBarberGuiVisible()) return false;
            if (Hud.instance != null && Hud.instance.m_buildUi != null &&
                Hud.instance.m_buildUi.SearchFieldFocused) return false;
            if (TextFieldFocused()) return false;
            if (player.IsDead() || player.InCutscene() || player.IsTeleporting()) return false;
            return true;
        }

        /// <summary>
        /// Covers both legacy Unity input fields and TextMeshPro ones that are currently being
        /// edited.
        /// </summary>
        private static bool TextFieldFocused()
        {
            var es = EventSystem.current;
            if (es == null)
            {
                return false;
            }
            var selected = es.currentSelectedGameObject;
            if (selected == null)
            {
                return false;
            }
            var legacy = selected.GetComponent<InputField>();
            if (legacy != null && legacy.isFocused) return true;
            var tmp = selected.GetComponent<TMPro.TMP_InputField>();
            return tmp != null && tmp.isFocused;
        }

        /// <summary>
        /// Reports why a switch is refused in a top-left message, so a pressed key is never
        /// silently ignored for config or combat reasons.
        /// </summary>
        private static bool SwitchAllowed(Player player)
        {
            var config = GearShiftRuntime.Config;
            if (!config.AllowSwitching.Value)
            {
                Notifier.Show(Notifier.Localize("$gearshift_msg_disabled"), MessageHud.MessageType.TopLeft);
                return false;
            }
            if (config.BlockInCombat.Value && CombatTracker.InCombat(config.CombatSeconds.Value))
            {
                Notifier.Show(Notifier.Localize("$gearshift_msg_in_combat"), MessageHud.MessageType.TopLeft);
                return false;
            }
            return true;
        }

        private static void Cycle(Player player)
        {
            // No new switch starts while one is running or before the loadouts are loaded.
            if (EquipAdapter.IsSwitching || !PersistenceAdapter.IsLoaded)
            {
                return;
            }
            var store = PersistenceAdapter.Store;
            if (store.IsReadOnly)
            {
                Notifier.Show(Notifier.Localize("$gearshift_msg_readonly"), MessageHud.MessageType.TopLeft);
                return;
            }
            if (!SwitchAllowed(player))
            {
                return;
            }
            // Example: active set 0, and the cycle picks 1, which has nothing to equip, so
            // _skipIndex becomes 1. The next press then steps on from 1 instead of picking 1 again
            // from 0.
            var current = _skipIndex >= 0 ? _skipIndex : store.ActiveIndex;
            var next = SetCycle.Next(store.Sets, GearShiftRuntime.Config.SetCount.Value, current,
                GearShiftRuntime.ActiveSlotIds);
            // A negative result means SetCycle found no loadout to switch to.
            if (next < 0)
            {
                Notifier.Show(Notifier.Localize("$gearshift_msg_no_sets"), MessageHud.MessageType.TopLeft);
                return;
            }
            switch (EquipAdapter.TryStart(player, next))
            {
                case SwitchStartResult.NothingToEquip:
                    _skipIndex = next;
                    break;
                case SwitchStartResult.AlreadyEquipped:
                    // Any other result leaves the skip memory as it is.
                    _skipIndex = -1;
                    break;
            }
        }

        internal static void SwitchTo(Player player, int index)
        {
            if (EquipAdapter.IsSwitching || !PersistenceAdapter.IsLoaded)
            {
                return;
            }
            var store = PersistenceAdapter.Store;
            if (store.IsReadOnly)
            {
                Notifier.Show(Notifier.Localize("$gearshift_msg_readonly"), MessageHud.MessageType.TopLeft);
                return;
            }
            // Indices outside either the configured loadout count or the stored loadouts are
            // ignored without any message.
            if (index >= GearShiftRuntime.Config.SetCount.Value || index >= store.Sets.Count)
            {
                return;
            }
            if (!SwitchAllowed(player))
            {
                return;
            }
            // A successful or no-op jump ends any cycle skip, so the next cycle steps on from the
            // store's active index.
            if (EquipAdapter.TryStart(player, index) is SwitchStartResult.Started or SwitchStartResult.AlreadyEquipped)
            {
                _skipIndex = -1;
            }
        }
    }
}
