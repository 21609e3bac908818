/*
 * Holds one set's name and its slot-to-item map. Only code in this assembly can create or edit it,
 * through the internal members used by SetStore and SetSerializer. Outside code reads it through
 * Entries, Get and HasEntryIn. Names pass through SetNameRules both at creation and on rename.
 */
using System;
using System.Collections.Generic;

namespace GearShift.Core {
    /// <summary>
    /// A named set: a display name plus a map of remembered items keyed by slot ID. An empty set is valid; a set with no
    /// entry for any active slot is skipped by cycling, see <see cref="SetCycle.Next"/>.
    /// </summary>
    public sealed class LoadoutSet {
        /// <summary>
        /// Ordinal keys match the case-sensitive slot comparisons used everywhere else. Entries
        /// exposes this same dictionary as a read-only view, so later edits show through it.
        /// </summary>
        private readonly Dictionary<string, ItemRef> _entries = new Dictionary<string, ItemRef>(StringComparer.Ordinal);

        internal LoadoutSet(string name) {
            Name = SetNameRules.Normalize(name);
        }

        public string Name { get; private set; }
        public IReadOnlyDictionary<string, ItemRef> Entries => _entries;

        /// <summary>
        /// True when at least one of this set's slot entries is keyed by one of <paramref name="slotIds"/>. Empty <paramref name="slotIds"/>
        /// or a null arg ⇒ false. O(set entries × slotIds count) worst case.
        /// </summary>
        public bool HasEntryIn(IReadOnlyCollection<string> slotIds) {
            // Loops over entries and then slot IDs instead of doing dictionary lookups, so the
            // comparison is always ordinal whatever comparer slotIds carries.
            if (slotIds == null || slotIds.Count == 0) return false;
            if (_entries.Count == 0) return false;
            foreach (KeyValuePair<string, ItemRef> entry in _entries) {
                foreach (string slotId in slotIds) {
                    if (string.Equals(entry.Key, slotId, StringComparison.Ordinal)) return true;
                }
            }
            return false;
        }

        /// <summary>The item stored for <paramref name="slotId"/>, or <c>null</c> if this set has no entry for it (or slotId is null).</summary>
        public ItemRef Get(string slotId) {
            if (slotId == null) return null;
            return _entries.TryGetValue(slotId, out ItemRef item) ? item : null;
        }

        internal void SetName(string name) {
            Name = SetNameRules.Normalize(name);
        }

        /// <summary>
        /// Overwrites any existing entry for the slot. Slot-ID syntax is left to callers:
        /// SetStore.SetEntry and SetSerializer.Read both validate before calling.
        /// </summary>
        internal void SetEntry(string slotId, ItemRef item) {
            if (slotId == null) throw new ArgumentNullException("slotId");
            if (item == null) throw new ArgumentNullException("item");
            _entries[slotId] = item;
        }

        internal bool RemoveEntry(string slotId) {
            if (slotId == null) return false;
            return _entries.Remove(slotId);
        }
    }
}
