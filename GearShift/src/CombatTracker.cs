/*
 * Records the time of the latest combat mark and of the latest damage to the local player. Tick
 * must run regularly so the damage handler follows whichever Player is local: it moves the
 * subscription and resets both times when that player changes. InCombat answers whether a combat
 * mark falls within the given window.
 */
using System;
using UnityEngine;

namespace GearShift
{
    // Tracks combat for BlockInCombat and damage taken by the local player for CancelOnDamage.
    internal static class CombatTracker
    {
        private static Player _watched;

        public static float LastDamageTime { get; private set; } = float.NegativeInfinity;
        public static float LastCombatTime { get; private set; } = float.NegativeInfinity;

        /// <summary>
        /// A single delegate instance is used for both += and -=.
        /// </summary>
        private static readonly Action<float, Character> OnDamaged = HandleDamaged;

        public static void MarkCombat()
        {
            LastCombatTime = Time.time;
        }

        public static void Tick()
        {
            try
            {
                Player player = Player.m_localPlayer;
                if (player != _watched)
                {
                    if (_watched != null) _watched.m_onDamaged -= OnDamaged;
                    if (player != null) player.m_onDamaged += OnDamaged;
                    _watched = player;
                    // The new player starts with no damage or combat history, so a hit taken by
                    // the previous player cannot block or cancel anything.
                    LastDamageTime = float.NegativeInfinity;
                    LastCombatTime = float.NegativeInfinity;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Combat tracking failed: " + ex);
            }
        }

        private static void HandleDamaged(float damage, Character attacker)
        {
            LastDamageTime = Time.time;
        }

        public static bool InCombat(float seconds)
        {
            // For example, with seconds 10, LastCombatTime 100 and Time.time 105, 5 < 10 gives
            // true. Negative infinity gives an infinite difference, so the result is false until
            // MarkCombat has run.
            return Time.time - LastCombatTime < seconds;
        }
    }
}
