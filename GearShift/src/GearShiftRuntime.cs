/*
 * Holds process-wide state shared by the plugin: the config supplied once at startup, the slot
 * registry, and, after locking, a frozen list of slot ids with their display-name tokens.
 */
using System;
using System.Collections.Generic;
using GearShift.Core;

namespace GearShift
{
    internal static class GearShiftRuntime
    {
        private static GearShiftConfig _config;

        public static void Init(GearShiftConfig config)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <summary>
        /// Throws instead of returning null, so any use before Init fails at once.
        /// </summary>
        public static GearShiftConfig Config =>
            _config ?? throw new InvalidOperationException("GearShiftRuntime.Init has not run.");

        public static SlotRegistry Registry { get; } = new SlotRegistry();
        private static IReadOnlyList<string> _activeSlotIds = Array.Empty<string>();
        public static IReadOnlyList<string> ActiveSlotIds => _activeSlotIds;
        private static readonly Dictionary<string, string> SlotTokens =
            new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>
        /// Falls back to the id itself when the slot was absent at lock time or locking has not
        /// happened yet.
        /// </summary>
        public static string SlotToken(string slotId) =>
            SlotTokens.TryGetValue(slotId, out string token) ? token : slotId;

        /// <summary>
        /// The first call locks the registry and copies each slot's id and token in registry order.
        /// Later calls return at once.
        /// </summary>
        public static void LockSlots()
        {
            if (Registry.IsLocked) return;
            Registry.Lock();
            var snapshot = Registry.Slots;
            string[] ids = new string[snapshot.Count];
            for (int i = 0; i < snapshot.Count; i++)
            {
                ids[i] = snapshot[i].Id;
                SlotTokens[snapshot[i].Id] = snapshot[i].DisplayNameToken;
            }
            _activeSlotIds = ids;
            Log.Debug($"Slots locked: {_activeSlotIds.Count}");
        }
    }
}
