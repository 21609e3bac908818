/*
 * Harmony prefixes that tell CombatTracker when the local player takes part in a fight. Damage
 * flags hits the local player deals to another character, and RPC_Damage flags hits the local
 * player receives from an attacker. Both prefixes return void, so the game's method always runs,
 * and exceptions are caught so they never reach it.
 */
using System;
using HarmonyLib;

namespace GearShift.Patches
{
    [HarmonyPatch]
    internal static class CharacterDamagePatch
    {
        /// <summary>
        /// Flags outgoing hits. This runs before the game applies the damage.
        /// </summary>
        [HarmonyPatch(typeof(Character), "Damage")]
        [HarmonyPrefix]
        private static void DamagePrefix(Character __instance, HitData hit)
        {
            try
            {
                Player player = Player.m_localPlayer;
                if (player == null || hit == null)
                {
                    return;
                }

                // The local player hit another character.
                if (__instance != player && hit.GetAttacker() == player)
                {
                    CombatTracker.MarkCombat();
                }
            }
            catch (Exception exception)
            {
                Log.Error("Combat hit tracking failed: " + exception);
            }
        }

        /// <summary>Counts hits the local player takes from an attacker.</summary>
        [HarmonyPatch(typeof(Character), "RPC_Damage")]
        [HarmonyPrefix]
        private static void RpcDamagePrefix(Character __instance, HitData hit)
        {
            try
            {
                Player player = Player.m_localPlayer;
                if (player == null || hit == null)
                {
                    return;
                }

                // Only hits on the local player that have an attacker count.
                if (__instance == player && hit.HaveAttacker())
                {
                    CombatTracker.MarkCombat();
                }
            }
            catch (Exception exception)
            {
                Log.Error("Combat hit tracking failed: " + exception);
            }
        }
    }
}
