/*
 * Harmony postfixes on Humanoid.EquipItem and UnequipItem both pass through Mark. Mark ignores
 * every humanoid except the local player and flags GearShiftWindow for a rebuild. Exceptions are
 * logged instead of passed back to the game.
 */
using System;
using HarmonyLib;

namespace GearShift.Patches
{
    /// <summary>
    /// Refreshes the window whenever the local player equips or unequips an item.
    /// </summary>
    [HarmonyPatch]
    internal static class HumanoidEquipPatch
    {
        /// <summary>
        /// A postfix runs after the original method even when the equip changed nothing, so the
        /// window may be flagged without a real change.
        /// </summary>
        [HarmonyPatch(typeof(Humanoid), "EquipItem")]
        [HarmonyPostfix]
        private static void EquipPostfix(Humanoid __instance)
        {
            Mark(__instance);
        }

        [HarmonyPatch(typeof(Humanoid), "UnequipItem")]
        [HarmonyPostfix]
        private static void UnequipPostfix(Humanoid __instance)
        {
            Mark(__instance);
        }

        private static void Mark(Humanoid humanoid)
        {
            try
            {
                // Other players and creatures also call these methods, and they are filtered out.
                if (humanoid != null && humanoid == Player.m_localPlayer)
                {
                    GearShiftWindow.MarkDirty();
                }
            }
            catch (Exception exception)
            {
                Log.Error("Humanoid equip patch failed: " + exception);
            }
        }
    }
}
