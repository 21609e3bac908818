/*
 * Keeps the callbacks of slots that outside mods register and runs each call inside a try/catch,
 * so a throwing or unknown slot gives a neutral answer instead of an exception. Add stores the
 * callbacks under the slot's id. Accepts, GetEquipped and Equip look the id up and return false or
 * null when the id is null, unregistered, or its callback throws. A throw is recorded under its id
 * and callback name, so each pair reaches the log only once for the life of the process.
 */
using System;
using System.Collections.Generic;

namespace GearShift
{
    // Slots that an outside mod registers through the API. Everything the base mod asks of
    // such a slot (validity, current contents, switching) is held here as callbacks, so the
    // switching code can treat all slots the same way.
    internal static class ApiSlots
    {
        private sealed class Entry
        {
            public Entry(Func<ItemDrop.ItemData, bool> accepts,
                         Func<Player, ItemDrop.ItemData> getEquipped,
                         Func<Player, ItemDrop.ItemData, bool> equip)
            {
                Accepts = accepts;
                GetEquipped = getEquipped;
                Equip = equip;
            }

            public Func<ItemDrop.ItemData, bool> Accepts { get; }
            public Func<Player, ItemDrop.ItemData> GetEquipped { get; }
            public Func<Player, ItemDrop.ItemData, bool> Equip { get; }
        }

        /// <summary>
        /// Ordinal comparison, so ids that differ only in letter case are separate slots.
        /// </summary>
        private static readonly Dictionary<string, Entry> Entries =
            new Dictionary<string, Entry>(StringComparer.Ordinal);

        // Callbacks are outside code. A throw is caught so one bad slot cannot take loadouts
        // down, and it is reported once at Warning instead of on every attempt.
        private static readonly HashSet<string> LoggedThrows =
            new HashSet<string>(StringComparer.Ordinal);

        public static void Add(GearShiftSlot slot)
        {
            // Assigning through the indexer means a second Add with the same id replaces the
            // earlier callbacks instead of throwing. The slot is not null-checked here;
            // RegisterSlot checks the slot and its callbacks before calling this.
            Entries[slot.Id] = new Entry(slot.Accepts, slot.GetEquipped, slot.Equip);
        }

        public static bool Contains(string id)
        {
            return id != null && Entries.ContainsKey(id);
        }

        public static bool Accepts(string id, ItemDrop.ItemData item)
        {
            // The null check comes first because a Dictionary lookup with a null key throws.
            if (id == null || !Entries.TryGetValue(id, out Entry entry)) return false;
            try { return entry.Accepts(item); }
            catch (Exception ex) { LogThrowOnce(id, "Accepts", ex); return false; }
        }

        public static ItemDrop.ItemData GetEquipped(string id, Player player)
        {
            if (id == null || !Entries.TryGetValue(id, out Entry entry)) return null;
            try { return entry.GetEquipped(player); }
            catch (Exception ex) { LogThrowOnce(id, "GetEquipped", ex); return null; }
        }

        public static bool Equip(string id, Player player, ItemDrop.ItemData item)
        {
            if (id == null || !Entries.TryGetValue(id, out Entry entry)) return false;
            try { return entry.Equip(player, item); }
            catch (Exception ex) { LogThrowOnce(id, "Equip", ex); return false; }
        }

        // "id|callback" keeps a callback that throws every time from printing every attempt.
        private static void LogThrowOnce(string id, string callbackName, Exception ex)
        {
            // HashSet.Add returns false when the key is already present, so only the first throw
            // of each pair is logged. Later throws still return false or null, but silently.
            if (LoggedThrows.Add(id + "|" + callbackName))
                Log.Warning("API slot " + id + ": " + callbackName + " threw: " + ex.Message);
        }
    }
}
