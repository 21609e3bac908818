/*
 * Harmony prefix and postfix around Player.UpdateActionQueue. The prefix notes whether the switch
 * action was queued before the game worked the queue, and the postfix hands that to EquipAdapter,
 * which completes the switch once the action has left the queue. Exceptions are logged instead of
 * passed back to the game.
 */
using System;
using HarmonyLib;

namespace GearShift.Patches
{
    [HarmonyPatch]
    internal static class PlayerActionQueuePatch
    {
        [HarmonyPatch(typeof(Player), "UpdateActionQueue")]
        [HarmonyPrefix]
        private static void UpdateActionQueuePrefix(Player __instance, out bool __state)
        {
            __state = false;
            try
            {
                __state = EquipAdapter.BeforeQueue(__instance);
            }
            catch (Exception exception)
            {
                Log.Error("Action queue check failed: " + exception);
            }
        }

        [HarmonyPatch(typeof(Player), "UpdateActionQueue")]
        [HarmonyPostfix]
        private static void UpdateActionQueuePostfix(Player __instance, bool __state)
        {
            try
            {
                EquipAdapter.AfterQueue(__instance, __state);
            }
            catch (Exception exception)
            {
                Log.Error("Switch completion failed: " + exception);
            }
        }
    }
}
