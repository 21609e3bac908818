/*
 * Harmony postfix on Player.OnSpawned. Once the local player exists, the slot vocabulary is
 * frozen and that character's sets are loaded. Other players are ignored, and exceptions are
 * logged instead of passed back to the game.
 */
using System;
using HarmonyLib;

namespace GearShift.Patches
{
    [HarmonyPatch]
    internal static class PlayerSpawnPatch
    {
        /// <summary>
        /// Slots lock before the load, so the sets are read against the final slot list; API slots
        /// registered after the first spawn are refused as Locked.
        /// </summary>
        [HarmonyPatch(typeof(Player), nameof(Player.OnSpawned))]
        [HarmonyPostfix]
        private static void OnSpawnedPostfix(Player __instance)
        {
            try
            {
                if (__instance == null || __instance != Player.m_localPlayer)
                {
                    return;
                }

                GearShiftRuntime.LockSlots();
                PersistenceAdapter.Load(__instance);
            }
            catch (Exception exception)
            {
                Log.Error("Loading sets on spawn failed: " + exception);
            }
        }
    }
}
