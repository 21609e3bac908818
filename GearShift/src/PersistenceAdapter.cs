/*
 * Keeps the current character's SetStore and moves it to and from the player's m_customData as a
 * serialized string under Key. Load must run for the local player before Save writes anything.
 * IsLoaded ties the store to the exact player object it was read from, so a store left over from
 * another character is never written. Unreadable data is copied once to CorruptKey and replaced
 * with empty sets, while data from a newer schema stays loaded but read-only.
 */
using System;
using System.Globalization;
using GearShift.Core;
using UnityEngine;

namespace GearShift
{
    internal static class PersistenceAdapter
    {
        public const string Key = "GearShift.Sets";
        public const string CorruptKey = "GearShift.Sets.corrupt";

        /// <summary>
        /// The player whose data is in Store. It is compared with the current local player on every
        /// check.
        /// </summary>
        private static Player _loadedFor;

        /// <summary>
        /// Until the first Load, the store is read-only, so nothing can be edited or saved before a
        /// character's data is read.
        /// </summary>
        public static SetStore Store { get; private set; } = SetStore.CreateReadOnly();

        public static bool IsLoaded
        {
            get { return _loadedFor != null && _loadedFor == Player.m_localPlayer; }
        }

        /// <summary>
        /// A newer schema is loaded read-only, never treated as corrupt. Only a parse failure copies
        /// the raw string away, once, so a later save cannot lose it.
        /// </summary>
        public static void Load(Player player)
        {
            if (player == null)
            {
                return;
            }

            string raw = null;
            // raw stays null when the key is absent, and Read then reports Empty, which is
            // treated like Ok.
            player.m_customData.TryGetValue(Key, out raw);
            ReadResult result = SetSerializer.Read(raw);

            switch (result.Status)
            {
                case ReadStatus.Empty:
                case ReadStatus.Ok:
                    Store = result.Store;
                    // Only a writable store is padded up to the configured set count. A
                    // newer-schema store keeps exactly what it read.
                    Store.EnsureCount(GearShiftRuntime.Config.SetCount.Value);
                    break;

                case ReadStatus.Newer:
                    Store = result.Store;
                    Log.Warning("Character sets use schema version " + result.Version +
                        ", newer than this build supports (" + SetSerializer.CurrentVersion + "). Sets are read-only for this character.");
                    break;
                case ReadStatus.Corrupt:
                    // The first failure keeps the raw string. A later failure with a copy already
                    // present leaves that copy alone, so the oldest unreadable value survives
                    // repeated loads.
                    if (!player.m_customData.ContainsKey(CorruptKey))
                    {
                        player.m_customData[CorruptKey] = raw ?? string.Empty;
                        Log.Warning("Character sets could not be read (" + result.Error +
                            "). The raw value was copied to " + CorruptKey +
                            "; starting with empty sets.");
                    }
                    else
                    {
                        Log.Warning("Character sets could not be read (" + result.Error +
                            "). " + CorruptKey + " already exists and was left unchanged;" +
                            " starting with empty sets.");
                    }

                    // The corrupt value under Key is only replaced when the empty store is next
                    // saved.
                    Store = new SetStore();
                    Store.EnsureCount(GearShiftRuntime.Config.SetCount.Value);
                    break;

                default:
                    Store = new SetStore();
                    Store.EnsureCount(GearShiftRuntime.Config.SetCount.Value);
                    break;
            }

            // Set after Store is assigned, so IsLoaded never reports a store that belongs to
            // another player.
            _loadedFor = player;
            Log.Info("Sets loaded: " + result.Status + ", " + Store.Sets.Count + " sets, active " +
                (Store.ActiveIndex >= 0 ? (Store.ActiveIndex + 1).ToString(CultureInfo.InvariantCulture) : "none") +
                (Store.IsReadOnly ? ", read-only" : string.Empty));
            // A set skipped while cycling through the previous character's sets means nothing here.
            InputController.ResetSkip();
            // The window rebuilds against the newly loaded sets.
            GearShiftWindow.MarkDirty();
        }

        /// <summary>
        /// Writes the sets to the loaded character. False when no character is loaded or the sets
        /// are read-only.
        /// </summary>
        public static bool Save()
        {
            // Covers both "never loaded" and "the local player changed since loading".
            if (!IsLoaded)
            {
                Log.Debug("Save skipped: no loaded character.");
                return false;
            }

            if (Store.IsReadOnly)
            {
                Log.Debug("Save skipped: sets are read-only.");
                return false;
            }

            Player player = _loadedFor;
            if (player == null)
            {
                return false;
            }

            // The whole store is serialized and overwrites the previous value each time.
            player.m_customData[Key] = SetSerializer.Write(Store);
            return true;
        }
    }
}
